using System;
using UnityEngine;

/// <summary>
/// マスターデータ: チャプターのテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_chapter_text から読む
/// </summary>
public class s_chapter_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// チャプターID
		/// </summary>
		public int id;

		/// <summary>
		/// チャプター名
		/// </summary>
		public string name;

		/// <summary>
		/// チャプター番号の表示 (例 "1-1")
		/// </summary>
		public string id_name;

		/// <summary>
		/// チャプター番号 (例 "1")
		/// </summary>
		public string id_num;
	}
}
