using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アプリ全体で使う短いテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_common_text から読む
/// </summary>
public class s_common_text : ScriptableObject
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

		/// <summary>
		/// 複製を返す (書き換えても元のデータは変わらない)
		/// </summary>
		public Record Clone()
		{
			return (Record)this.MemberwiseClone();
		}
	}
}
