using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ: 名前に使えない言葉
/// StaticTextLoader が ab_game_data/text_datas/s_ng_word から読む
/// </summary>
public class s_ng_word : ScriptableObject
{
	public List<Record> records = new List<Record>();

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 言葉
		/// </summary>
		public string text;
	}
}
