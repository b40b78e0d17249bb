using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 雑魚敵の仮ボイスのセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_temp_voice から読む
/// </summary>
public class s_temp_voice : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// ボイス番号
		/// </summary>
		public int id;

		/// <summary>
		/// セリフ
		/// </summary>
		public string message;
	}
}
