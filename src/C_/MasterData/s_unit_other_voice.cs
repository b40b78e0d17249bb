using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ユニットの追加ボイスのセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_unit_other_voice から読む
/// </summary>
public class s_unit_other_voice : ScriptableObject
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
		/// ボイス番号
		/// </summary>
		public int index;

		/// <summary>
		/// セリフ
		/// </summary>
		public string message;
	}
}
