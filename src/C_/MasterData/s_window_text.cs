using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ポップアップのタイトルと本文
/// StaticTextLoader が ab_game_data/text_datas/s_window_text から読む
/// </summary>
public class s_window_text : ScriptableObject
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
		/// タイトル
		/// </summary>
		public string title;

		/// <summary>
		/// 本文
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
