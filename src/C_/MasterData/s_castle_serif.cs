using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ: 本陣 (図鑑の城) のセリフ
/// StaticTextLoader が ab_game_data/text_datas/s_castle_serif から読む
/// </summary>
public class s_castle_serif : ScriptableObject
{
	public List<Record> records = new List<Record>();

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 種類 (BookCastle.eSerifType)
		/// </summary>
		public int type;

		/// <summary>
		/// 話し手の名前
		/// </summary>
		public string name;

		/// <summary>
		/// セリフ (nickname・have_count・reward_count・next_count は置き換わる)
		/// </summary>
		public string serif;

		/// <summary>
		/// 報酬を受け取るセリフか (0 より大きければ受け取る)
		/// </summary>
		public int is_reward_request;

		/// <summary>
		/// 複製を返す (書き換えても元のデータは変わらない)
		/// </summary>
		public Record Clone()
		{
			return (Record)this.MemberwiseClone();
		}
	}
}
