/// <summary>
/// バトルのアイテムドロップ情報を保持する構造体
/// </summary>
public struct BattleDrop
{
    /// <summary>
    /// アイテムID
    /// </summary>
    public int id;

    /// <summary>
    /// アイテム名
    /// </summary>
    public string name;

    /// <summary>
    /// アイテムタイプ
    /// </summary>
    public eBattleItemType item_type;

    /// <summary>
    /// アイテムのテクスチャID ※ドロップ関係だと少し複雑になって見辛いので今回はSet側のイメージ資料でIDを指定して貰います
    /// </summary>
    public int texture_id;

    /// <summary>
    /// オーブの 戦闘中のドロップ した 正規化 された 軌跡 に残す 画像ID
    /// オーブタイプ別ではなく、個々のオーブで基本は指定され
    /// 画像のみ編集すればどのオーブでも同じ画像が表示されるようにする
    /// </summary>
    public int tail_effect_id;

    /// <summary>
    /// 値
    /// </summary>
    public int value;

    /// <summary>
    /// オーブのエネルギータイプ
    /// </summary>
    public GameClass.eSkillCostKey orb_type;

    /// <summary>
    /// 表示倍率
    /// </summary>
    public int raw_scale;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BattleDrop(s_battle_drop.Record _record = null)
    {
        if (_record == null)
        {
            id = 0;
            name = string.Empty;
            item_type = eBattleItemType.None;
            texture_id = 0;
            tail_effect_id = 0;
            value = 0;
            orb_type = GameClass.eSkillCostKey.Damage;
            raw_scale = 0;
        }
        else
        {
            id = _record.id;
            name = _record.name;
            item_type = (eBattleItemType)_record.item_type;
            texture_id = _record.texture_id;
            tail_effect_id = _record.tail_effect_id;
            value = _record.value;
            orb_type = (GameClass.eSkillCostKey)_record.orb_type;
            raw_scale = _record.scale;
        }
    }

    /// <summary>
    /// 表示倍率プロパティ
    /// </summary>
    public float scale
    {
        get
        {
            return raw_scale / 100.0f;
        }
    }
}
