using System;
using UnityEngine;

/// <summary>
/// マスターデータ: SE
/// StaticTextLoader が ab_game_data/text_datas/s_se_info から読む
/// </summary>
public class s_se_info : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// SE ID (SoundManager.SE_IDS)
		/// </summary>
		public int id;

		/// <summary>
		/// 種類 (SoundManager.SE_TYPE。まとめて読み込む単位)
		/// </summary>
		public int se_type;

		/// <summary>
		/// パス (sound/ の下)
		/// </summary>
		public string path;

		/// <summary>
		/// 音量 (100 が最大)
		/// </summary>
		public int vol;

		/// <summary>
		/// 1 ならループ
		/// </summary>
		public int is_loop;
	}
}
