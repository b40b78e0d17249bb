using System;
using UnityEngine;

/// <summary>
/// マスターデータ: バトル中に落ちるアイテム
/// StaticTextLoader が ab_game_data/text_datas/s_battle_drop から読む
/// </summary>
public class s_battle_drop : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// バトルドロップID
		/// </summary>
		public int id;

		/// <summary>
		/// 名前
		/// </summary>
		public string name;

		/// <summary>
		/// 種類 (eBattleItemType)
		/// </summary>
		public int item_type;

		/// <summary>
		/// 画像ID
		/// </summary>
		public int texture_id;

		/// <summary>
		/// 軌跡の画像ID
		/// </summary>
		public int tail_effect_id;

		/// <summary>
		/// 値 (シールド回復量・オーブの量)
		/// </summary>
		public int value;

		/// <summary>
		/// オーブのエネルギー (GameClass.eSkillCostKey)
		/// </summary>
		public int orb_type;

		/// <summary>
		/// 表示倍率 (100 で等倍)
		/// </summary>
		public int scale;
	}
}
