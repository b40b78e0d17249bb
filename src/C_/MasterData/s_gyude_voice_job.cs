using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ぐでたまの声で話す職業
/// StaticTextLoader が ab_game_data/text_datas/s_gyude_voice_job から読む
/// </summary>
public class s_gyude_voice_job : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 職業ID
		/// </summary>
		public int job_id;
	}
}
