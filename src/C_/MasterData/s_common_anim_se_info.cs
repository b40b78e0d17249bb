using System;
using UnityEngine;

/// <summary>
/// マスターデータ: アニメーションのイベントで鳴らすSE
/// StaticTextLoader が ab_game_data/text_datas/s_common_anim_se_info から読む
/// </summary>
public class s_common_anim_se_info : ScriptableObject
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
		/// アニメーションイベントの文字列
		/// </summary>
		public string anim_name;

		/// <summary>
		/// アニメーションイベントの数値
		/// </summary>
		public int index;

		/// <summary>
		/// 鳴らすSE (SoundManager.SE_IDS)
		/// </summary>
		public int sound_id;
	}
}
