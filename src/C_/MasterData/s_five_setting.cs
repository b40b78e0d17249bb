using System;
using UnityEngine;

/// <summary>
/// マスターデータ: Five 広告動画の設定
/// StaticTextLoader が ab_game_data/text_datas/s_five_setting から読む
/// </summary>
public class s_five_setting : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 設定ID
		/// </summary>
		public int id;
	}
}
