using System;
using UnityEngine;

/// <summary>
/// マスターデータ: BGM (イントロ付き)
/// StaticTextLoader が ab_game_data/text_datas/s_intro_bgm から読む
/// </summary>
public class s_intro_bgm : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// BGM ID (SoundManager.BGM_IDS)
		/// </summary>
		public int id;

		/// <summary>
		/// ループ部のパス (sound/ の下)
		/// </summary>
		public string res_bgm;

		/// <summary>
		/// イントロのパス (空ならイントロなし)
		/// </summary>
		public string res_intro;

		/// <summary>
		/// イントロからループへのつなぎ (ミリ秒)
		/// </summary>
		public int delay_ms;

		/// <summary>
		/// 音量 (100 が最大)
		/// </summary>
		public int vol;

		/// <summary>
		/// 1 ならループしない
		/// </summary>
		public int no_loop;
	}
}
