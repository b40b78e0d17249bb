using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アイテムを使った時のボイス
/// StaticTextLoader が ab_game_data/text_datas/s_item_voice から読む
/// </summary>
public class s_item_voice : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		public int item_id;

		/// <summary>
		/// ボイス1
		/// </summary>
		public string voice1;

		/// <summary>
		/// ボイス2
		/// </summary>
		public string voice2;

		/// <summary>
		/// ボイス3
		/// </summary>
		public string voice3;

		/// <summary>
		/// 1 ならフィールドでエフェクトを出さない
		/// </summary>
		public int no_eff_on_field;
	}
}
