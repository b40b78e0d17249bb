using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 職業のレベルごとの能力値
/// StaticTextLoader が ab_game_data/text_datas/s_job_param から読む
/// </summary>
public class s_job_param : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 職業ID
		/// </summary>
		public int job_id;

		/// <summary>
		/// プレイヤーレベル
		/// </summary>
		public int level;

		/// <summary>
		/// HP
		/// </summary>
		public int hp;

		/// <summary>
		/// 攻撃
		/// </summary>
		public int atk;

		/// <summary>
		/// 防御
		/// </summary>
		public int def;
	}
}
