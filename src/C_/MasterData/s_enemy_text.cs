using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 敵のテキストと見た目
/// StaticTextLoader が ab_game_data/text_datas/s_enemy_text から読む
/// </summary>
public class s_enemy_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 敵ID
		/// </summary>
		public int id;

		/// <summary>
		/// 名前
		/// </summary>
		public string name;

		/// <summary>
		/// 説明
		/// </summary>
		public string description;

		/// <summary>
		/// 画像ID
		/// </summary>
		public int image_id;

		/// <summary>
		/// アニメーションID
		/// </summary>
		public int anim_id;

		/// <summary>
		/// バトル背景ID (0 はステージのまま)
		/// </summary>
		public int background_id;

		/// <summary>
		/// ドロップテーブルID (0 はドロップなし)
		/// </summary>
		public int drop_table_id;

		/// <summary>
		/// 遠距離攻撃エフェクトID
		/// </summary>
		public int long_range_eff_id;
	}
}
