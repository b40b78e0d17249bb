using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ: ステージのテキストと設定
/// StaticTextLoader が ab_game_data/text_datas/s_stage_text から読む
/// </summary>
public class s_stage_text : ScriptableObject
{
	public List<Record> records = new List<Record>();

	[Serializable]
	public class Record
	{
		/// <summary>
		/// ステージID
		/// </summary>
		public int id;

		/// <summary>
		/// ステージ名
		/// </summary>
		public string name;

		/// <summary>
		/// 説明
		/// </summary>
		public string description;

		/// <summary>
		/// ステージ番号の表示 (例 "1-1-1")
		/// </summary>
		public string id_name;

		/// <summary>
		/// ステージ番号 (例 "1")
		/// </summary>
		public string id_num;

		/// <summary>
		/// チャプター内の並び
		/// </summary>
		public int stage_order;

		/// <summary>
		/// 進行ルートのシリーズID
		/// </summary>
		public int root_series_id;

		/// <summary>
		/// シリーズ内の順番 (次のステージは +1)
		/// </summary>
		public int root_id;

		/// <summary>
		/// バトル背景ID
		/// </summary>
		public int background_id;

		/// <summary>
		/// 町か (0 より大きければ町)
		/// </summary>
		public int is_town;

		/// <summary>
		/// フィールドのBGM (SoundManager.BGM_IDS)
		/// </summary>
		public int field_bgm_id;

		/// <summary>
		/// ボス戦のBGM (SoundManager.BGM_IDS)
		/// </summary>
		public int boss_bgm_id;

		/// <summary>
		/// つながるマップのID
		/// </summary>
		public int bonded_id;

		/// <summary>
		/// 初クリアで見せるマンガ (s_manga。0 はなし)
		/// </summary>
		public int first_clear_manga_id;
	}
}
