using System;
using UnityEngine;

/// <summary>
/// マスターデータ: i-mobile 広告の設定 (1 が Android、2 が iOS)
/// StaticTextLoader が ab_game_data/text_datas/s_imobile_setting から読む
/// </summary>
public class s_imobile_setting : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// 設定ID
		/// </summary>
		public int id;

		/// <summary>
		/// パートナーID
		/// </summary>
		public int publisher_id;

		/// <summary>
		/// メディアID
		/// </summary>
		public int media_id;

		/// <summary>
		/// バナーのスポットID
		/// </summary>
		public int banner_spot_key;

		/// <summary>
		/// インタースティシャルのスポットID
		/// </summary>
		public int interstitial_spot_key;
	}
}
