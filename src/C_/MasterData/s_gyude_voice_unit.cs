using System;
using UnityEngine;

/// <summary>
/// マスターデータ: ぐでたまの声で話すユニット
/// StaticTextLoader が ab_game_data/text_datas/s_gyude_voice_unit から読む
/// </summary>
public class s_gyude_voice_unit : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// ユニットID
		/// </summary>
		public int unit_id;
	}
}
