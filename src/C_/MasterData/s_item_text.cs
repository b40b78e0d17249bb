using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アイテムのテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_item_text から読む
/// </summary>
public class s_item_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// アイテムID (9001〜9003 はお金・金のたまご・銀のたまご)
		/// </summary>
		public int id;

		/// <summary>
		/// 名前 (システムアイテムは個数の書式)
		/// </summary>
		public string name;

		/// <summary>
		/// 説明 ({0} は個数)
		/// </summary>
		public string description;

		/// <summary>
		/// 画像ID
		/// </summary>
		public int image_id;

		/// <summary>
		/// エフェクトID (s_battle_eff_param・s_field_eff_param。0 はなし)
		/// </summary>
		public int effect_id;

		/// <summary>
		/// ガチャのたまごの色 (GachaEggColor.eEggColor)
		/// </summary>
		public int egg_color;
	}
}
