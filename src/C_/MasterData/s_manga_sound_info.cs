using System;
using UnityEngine;

/// <summary>
/// マスターデータ: マンガのページで鳴らす音
/// StaticTextLoader が ab_game_data/text_datas/s_manga_sound_info から読む
/// </summary>
public class s_manga_sound_info : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// マンガID (0 はオープニング)
		/// </summary>
		public int manga_id;

		/// <summary>
		/// ページ番号
		/// </summary>
		public int page_index;

		/// <summary>
		/// 流すBGM (SoundManager.BGM_IDS。0 はなし)
		/// </summary>
		public int playing_bgm;

		/// <summary>
		/// 鳴らすSE (SoundManager.SE_IDS。0 はなし)
		/// </summary>
		public int playing_se;

		/// <summary>
		/// 次のページへ進む時のSE (0 はなし)
		/// </summary>
		public int playing_se_on_next;

		/// <summary>
		/// 流すボイス
		/// </summary>
		public string playing_voice;

		/// <summary>
		/// 1 なら次のページで BGM をフェードしなおす
		/// </summary>
		public int fade_out_and_fade_in_on_next;
	}
}
