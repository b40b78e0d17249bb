using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ユニットごとのボイスのセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_unit_voice から読む
/// </summary>
public class s_unit_voice : ScriptableObject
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
		/// セリフ
		/// </summary>
		public string message;
	}
}
