using System;
using UnityEngine;

/// <summary>
/// マスターデータ: 他のユニットと同じ音を使うボス
/// StaticTextLoader が ab_game_data/text_datas/s_use_same_sound_boss_info から読む
/// </summary>
public class s_use_same_sound_boss_info : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// ユニット・敵のID
		/// </summary>
		public int unit_id;

		/// <summary>
		/// 音を借りるユニットのID
		/// </summary>
		public int base_unit_id;
	}
}
