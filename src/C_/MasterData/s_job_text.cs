using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 職業のテキスト
/// StaticTextLoader が ab_game_data/text_datas/s_job_text から読む
/// </summary>
public class s_job_text : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 職業ID
		/// </summary>
		public int id;

		/// <summary>
		/// 名前
		/// </summary>
		public string name;

		/// <summary>
		/// 説明
		/// </summary>
		public string description;

		/// <summary>
		/// ガチャのたまごの色 (GachaEggColor.eEggColor)
		/// </summary>
		public int egg_color;
	}
}
