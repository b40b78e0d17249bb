using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アプリに同梱するテキスト (通信前から使う)
/// StaticTextLoader が LocalTextData/s_local_text から読む
/// </summary>
public class s_local_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// キー
		/// </summary>
		public string key;

		/// <summary>
		/// テキスト
		/// </summary>
		public string content;
	}
}
