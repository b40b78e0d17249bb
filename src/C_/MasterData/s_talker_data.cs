using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 話し手 (アドベンチャー・オープニング)
/// StaticTextLoader が ab_game_data/text_datas/s_talker_data から読む
/// </summary>
public class s_talker_data : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 話し手ID
		/// </summary>
		public int talker_id;

		/// <summary>
		/// 表示名
		/// </summary>
		public string talker_name;

		/// <summary>
		/// 立ち絵のパス
		/// </summary>
		public string path;

		/// <summary>
		/// 立ち絵のアセット名
		/// </summary>
		public string name;
	}
}
