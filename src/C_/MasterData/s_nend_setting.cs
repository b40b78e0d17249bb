using System;
using UnityEngine;

/// <summary>
/// マスターデータ: nend 広告の設定 (id は NendAdHelper.eAdNendId)
/// StaticTextLoader が ab_game_data/text_datas/s_nend_setting から読む
/// </summary>
public class s_nend_setting : ScriptableObject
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
		/// APIキー
		/// </summary>
		public string api_key;

		/// <summary>
		/// スポットID
		/// </summary>
		public int spot_id;
	}
}
