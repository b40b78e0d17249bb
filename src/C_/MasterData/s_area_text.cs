using System;
using UnityEngine;

/// <summary>
/// マスターデータ: エリアのテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_area_text から読む
/// </summary>
public class s_area_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// エリアID
		/// </summary>
		public int id;

		/// <summary>
		/// エリア名
		/// </summary>
		public string name;

		/// <summary>
		/// エリア番号の表示 (例 "1")
		/// </summary>
		public string id_name;

		/// <summary>
		/// エリア選択の背景ID
		/// </summary>
		public int background_id;
	}
}
