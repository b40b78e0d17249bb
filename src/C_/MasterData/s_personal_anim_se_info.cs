using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ボスごとに読み込むSE
/// StaticTextLoader が ab_game_data/text_datas/s_personal_anim_se_info から読む
/// </summary>
public class s_personal_anim_se_info : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 敵のID
		/// </summary>
		public int unit_id;

		/// <summary>
		/// SE (SoundManager.SE_IDS)
		/// </summary>
		public int sound_id;
	}
}
