using System;
using UnityEngine;

/// <summary>
/// マスターデータ: バトルのエフェクト
/// StaticTextLoader が ab_game_data/text_datas/s_battle_eff_param から読む
/// </summary>
public class s_battle_eff_param : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// エフェクトID (s_item_text・スキルの effect_id)
		/// </summary>
		public int id;

		/// <summary>
		/// 種類 (StageEffectManager.eEffType)
		/// </summary>
		public int battle_eff_type;

		/// <summary>
		/// エフェクトのプレハブ名
		/// </summary>
		public string eff_name;
	}
}
