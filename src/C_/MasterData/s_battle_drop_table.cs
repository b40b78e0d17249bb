using System;
using UnityEngine;

/// <summary>
/// マスターデータ: バトルドロップの抽選テーブル
/// StaticTextLoader が ab_game_data/text_datas/s_battle_drop_table から読む
/// </summary>
public class s_battle_drop_table : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// テーブルID (s_enemy_text の drop_table_id)
		/// </summary>
		public int table_id;

		/// <summary>
		/// 抽選対象 (s_battle_drop の id)
		/// </summary>
		public int battle_drop_id;

		/// <summary>
		/// 重み
		/// </summary>
		public int weight;
	}
}
