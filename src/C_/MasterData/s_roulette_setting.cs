using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ルーレットの確率設定 (レベル差とレアリティで引く)
/// StaticTextLoader が ab_game_data/text_datas/s_roulette_setting から読む
/// </summary>
public class s_roulette_setting : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// プレイヤーレベル - 敵レベル
		/// </summary>
		public int level;

		/// <summary>
		/// レアリティ
		/// </summary>
		public int rarity;
	}
}
