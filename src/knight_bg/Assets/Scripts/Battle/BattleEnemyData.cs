/// <summary>
/// Holds one enemy in battle. It binds a stage enemy record, looks up that enemy's parameters by
/// enemy id, and caches HP, attack and defence from them. Attack and defence are recomputed on
/// every read, scaled by the optional buff data. Call Set, or the constructor that takes a record,
/// before reading stats; the empty constructor leaves them at zero and Level at 0.
/// </summary>
public class BattleEnemyData
{
    private UserData.StageEnemy m_enemy_data;
    public UserData.StageEnemy EnemyData
    {
        get
        {
            return m_enemy_data;
        }
    }
    private GameData.EnemyData m_enemy_param;
    public GameData.EnemyData EnemyParam
    {
        get
        {
            return m_enemy_param;
        }
    }
    public int Level { get { return m_enemy_param == null ? 0 : m_enemy_param.level; } }

    private int m_maxHP;
    public int maxHP
    {
        get
        {
            return m_maxHP;
        }
    }

    private int m_atk = 0;
    public int attack
    {
        get
        {
            float resAtk = m_atk;
            // Buff percentages are on a 10000 scale. For example, changeAtkPercent 2500 on a base
            // of 200 gives 200 + 200 * 0.25 = 250. A null buff leaves the base value.
            resAtk += m_atk * ((this.buffData == null ? 0 : this.buffData.changeAtkPercent) / 10000f);
            return (int)UnityEngine.Mathf.RoundToInt(resAtk);
        }
    }
    
    private int m_def = 0;
    public int defence
    {
        get
        {
            float resDef = m_def;
            resDef += m_def * ((this.buffData == null ? 0 : this.buffData.changeDefPercent) / 10000f);
            return (int)UnityEngine.Mathf.RoundToInt(resDef);
        }
    }

    private bool m_escaped = false;
    public bool isEscaped
    {
        get
        {
            return m_escaped;
        }
        set
        {
            m_escaped = value;
        }
    }

    public BattleBuffModel.BuffChangeParam buffData { get; set; }

    public BattleEnemyData()
    {
    }

    public BattleEnemyData(UserData.StageEnemy _enemy_data)
    {
        Set(_enemy_data);
    }

    public void Set(UserData.StageEnemy _enemy_data)
    {
        m_enemy_data = _enemy_data;
        // Rebinding clears any earlier escape flag.
        this.isEscaped = false;
        SetParams();
    }

    private void SetParams()
    {
        // The early return skips the stat copy below, so HP, attack and defence keep whatever
        // values they held before.
        if (m_enemy_data == null)
        {
            m_enemy_param = new GameData.EnemyData();
            return;
        }
        m_enemy_param = DB.GetEnemyData(m_enemy_data.enemyId);
        // A failed lookup falls back to an empty parameter object, so the copies below and Level
        // never read null.
        if (m_enemy_param == null)
        {
            m_enemy_param = new GameData.EnemyData();
        }

        m_def = m_enemy_param.def;
        m_atk = m_enemy_param.atk;
        m_maxHP = m_enemy_param.hp;
    }
}
