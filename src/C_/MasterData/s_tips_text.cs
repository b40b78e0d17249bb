using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ: 読み込み中に出す TIPS
/// StaticTextLoader が ab_game_data/text_datas/s_tips_text から読む
/// </summary>
public class s_tips_text : ScriptableObject
{
	public List<Record> records = new List<Record>();

	[Serializable]
	public class Record
	{
		/// <summary>
		/// テキスト
		/// </summary>
		public string content;
	}
}
