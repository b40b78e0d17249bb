using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ: オープニングのセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_opening_serif から読む
/// </summary>
public class s_opening_serif : ScriptableObject
{
	public List<Record> records = new List<Record>();

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 話し手 (s_talker_data)
		/// </summary>
		public int talker_id;

		/// <summary>
		/// 話し手の名前
		/// </summary>
		public string name;

		/// <summary>
		/// セリフ (nickname はプレイヤー名に置き換わる)
		/// </summary>
		public string serif;

		/// <summary>
		/// 複製を返す (書き換えても元のデータは変わらない)
		/// </summary>
		public Record Clone()
		{
			return (Record)this.MemberwiseClone();
		}
	}
}
