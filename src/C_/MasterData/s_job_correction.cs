using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 職業の重ね (レアリティと重ねレベル) による補正値
/// StaticTextLoader が ab_game_data/text_datas/s_job_correction から読む
/// </summary>
public class s_job_correction : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// レアリティ
		/// </summary>
		public int rarity;

		/// <summary>
		/// 重ねレベル
		/// </summary>
		public int level;

		/// <summary>
		/// HP 補正
		/// </summary>
		public int hp;

		/// <summary>
		/// 攻撃 補正
		/// </summary>
		public int atk;

		/// <summary>
		/// 防御 補正
		/// </summary>
		public int def;
	}
}
