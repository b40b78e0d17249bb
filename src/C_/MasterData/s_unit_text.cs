using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ユニットのテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_unit_text から読む
/// </summary>
public class s_unit_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// ユニットID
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
	}
}
