/*
 * Tracks which enemy on the current stage is active and routes reads and state changes to it. Both
 * update methods first look in DB.mUserStageProgress.addEnemyData for an entry whose state is
 * None; if one exists, it takes priority and IsSoonEncounterActiveData becomes true. Otherwise the
 * encounter index comes from EncounterModel, the next one after a change to ActiveIndex and the
 * current one from UpdateCurrentIndexData. GetActiveEnemy and SetActiveEnemyState then use either
 * the added-enemy index or the progress index mapped from the encounter, depending on that flag.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ステージ/エンカウント 進捗状況の更新を管理するモデル
/// </summary>
public class StageEnemyProgressModel
{
    public FieldEncounterModel EncounterModel { get; set; }

    public int ActiveProgressAddEnemyIndex { get; private set; }
    public int ActiveEncounterIndex { get; private set; }
    private int m_activeIndex = 0;
    /// <summary>
    /// Setting this recomputes the active data through UpdateNextIndexData; the stored number is
    /// not used by that computation.
    /// </summary>
    public int ActiveIndex
    {
        get { return m_activeIndex; }
        set
        { 
            m_activeIndex = value;
            UpdateNextIndexData();
        }
    }

    // 進捗観点のエンカウントしてる敵番号
    public int ActiveProgressDataEnemyIndex
    {
        get
        {
            // Gives -1 when no encounter model is set.
            if (EncounterModel == null) return -1;
            return EncounterModel.GetOriginalIndex(ActiveEncounterIndex);
        }
    }
    public bool IsSoonEncounterActiveData { get; private set; }

    public int EnemyIndexActiveData { get { return IsSoonEncounterActiveData ? ActiveProgressAddEnemyIndex : ActiveProgressDataEnemyIndex; } }

    private void UpdateNextIndexData()
    {
        // Without stage progress, both indexes reset to -1 and the encounter path is selected.
        if (DB.mUserStageProgress == null)
        {
            ActiveEncounterIndex = -1;
            ActiveProgressAddEnemyIndex = -1;
            IsSoonEncounterActiveData = false;

            return;
        }

        // A pending added enemy wins, and ActiveEncounterIndex keeps its previous value in that
        // case.
        var result = FindAndSetNotKilledAddedEnemy();
        if (result) return;

        if (EncounterModel == null) ActiveEncounterIndex = -1;
        else ActiveEncounterIndex = EncounterModel.GetNextIndex();

        IsSoonEncounterActiveData = false;
    }

    public void UpdateCurrentIndexData()
    {
        if (DB.mUserStageProgress == null)
        {
            ActiveEncounterIndex = -1;
            ActiveProgressAddEnemyIndex = -1;
            IsSoonEncounterActiveData = false;

            return;
        }

        var result = FindAndSetNotKilledAddedEnemy();
        if (result) return;

        if (EncounterModel == null) ActiveEncounterIndex = -1;
        else ActiveEncounterIndex = EncounterModel.GetCurrentIndex();

        IsSoonEncounterActiveData = false;
    }

    private bool FindAndSetNotKilledAddedEnemy()
    {
        if (NullCheckUtil.IsNullOrEmpty_Collection(DB.mUserStageProgress.addEnemyData)) return false;

        // Entries are scanned in array order, and the first non-null entry whose state is None
        // becomes active. If none qualifies, ActiveProgressAddEnemyIndex keeps its previous value.
        for (int i = 0; i < DB.mUserStageProgress.addEnemyData.Length; i++)
        {
            var progress = DB.mUserStageProgress.addEnemyData[i];
            if (progress == null) continue;

            // 状態がNoneのもののみ検索対象
            if (progress.enemyState != GameClass.eEnemyStateType.None) continue;

            ActiveProgressAddEnemyIndex = i;
            IsSoonEncounterActiveData = true;

            return true;
        }

        return false;
    }

    public void SetActiveEnemyState(GameClass.eEnemyStateType _state)
    {
        // The flag chooses between the added-enemy table and the regular stage enemies, matching
        // the index used by GetActiveEnemy.
        if (IsSoonEncounterActiveData)
            DB.SetStageAddEnemyState(ActiveProgressAddEnemyIndex, _state);
        else
            DB.SetStageEnemyState(ActiveProgressDataEnemyIndex, _state);
    }
    public UserData.StageEnemy GetActiveEnemy()
    {
        if (IsSoonEncounterActiveData)
            return DB.GetStageAddEnemy(ActiveProgressAddEnemyIndex);
        else
            return DB.GetStageEnemy(ActiveProgressDataEnemyIndex);
    }
    
    /// <summary>
    /// 最初のアクティブエンカウントインデックスの取得
    /// </summary>
    /// <returns></returns>
    public int GetDefaultActiveIndex()
    {
        int index = -1;
        if (EncounterModel != null) index = EncounterModel.GetCurrentIndex();

        int killCount = 0;
        if (DB.mUserStageProgress != null && DB.mUserStageProgress.addEnemyData != null)
        {
            // Counts added enemies whose state has left None. For example, a current index of 3
            // with two such entries returns 5, and with no model the result is -1 + 2 = 1.
            killCount = DB.mUserStageProgress.addEnemyData.Count(_item => _item.enemyState != GameClass.eEnemyStateType.None);
        }
        return index + killCount;
    }

    /// <summary>
    /// ステージに登場する敵リスト取得
    /// </summary>
    /// <returns></returns>
    public List<UserData.StageEnemy> GetAllEnemies()
    {
        var list = new List<UserData.StageEnemy>();

        // Regular stage enemies come first and added enemies follow them, each in stored order;
        // null entries are added as they are.
        if (DB.mUserStageProgress != null && DB.mUserStageProgress.enemyData != null)
        {
            foreach (var e in DB.mUserStageProgress.enemyData)
            {
                list.Add(e);
            }
        }

        if (DB.mUserStageProgress != null && DB.mUserStageProgress.addEnemyData != null)
        {
            foreach (var e in DB.mUserStageProgress.addEnemyData)
            {
                list.Add(e);
            }
        }

        return list;
    }
}
