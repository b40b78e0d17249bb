using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 職業ごとのボイスのセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_job_voice から読む
/// </summary>
public class s_job_voice : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 職業ID
		/// </summary>
		public int id;

		/// <summary>
		/// セリフ
		/// </summary>
		public string message;
	}
}
