using System;
using UnityEngine;

/// <summary>
/// マスターデータ: マンガ
/// StaticTextLoader が ab_game_data/text_datas/s_manga から読む
/// </summary>
public class s_manga : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// マンガID
		/// </summary>
		public int id;

		/// <summary>
		/// キー
		/// </summary>
		public string key;

		/// <summary>
		/// タイトル
		/// </summary>
		public string title;

		/// <summary>
		/// ページの画像名 (カンマ区切り)
		/// </summary>
		public string page_names;
	}
}
