using System;
using UnityEngine;

/// <summary>
/// マスターデータ: スキル (GameData.UnitSkill に変換する)
/// StaticTextLoader が ab_game_data/text_datas/s_skill_param から読む
/// </summary>
public class s_skill_param : ScriptableObject
{
	public Record[] records = new Record[0];

	[Serializable]
	public class Record
	{
		/// <summary>
		/// スキルID
		/// </summary>
		public int id;

		/// <summary>
		/// 名前
		/// </summary>
		public string name;

		/// <summary>
		/// 説明
		/// </summary>
		public string description;

		/// <summary>
		/// 種類 (GameClass.eSkillType)
		/// </summary>
		public int skill_type;

		/// <summary>
		/// 効果 (GameClass.eSkillEffectType)
		/// </summary>
		public int effect_type;

		/// <summary>
		/// 対象 (GameClass.eTarget)
		/// </summary>
		public int target;

		/// <summary>
		/// バフの種類 (GameClass.eBuffType)
		/// </summary>
		public int buff_type;

		/// <summary>
		/// 種類カテゴリ (GameClass.eTypeSkillCategory)
		/// </summary>
		public int type_category;

		/// <summary>
		/// ダメージ・回復量
		/// </summary>
		public int damage;

		/// <summary>
		/// バフの値
		/// </summary>
		public int buff_value;

		/// <summary>
		/// バフの秒数
		/// </summary>
		public int buff_sec;

		/// <summary>
		/// コスト (GameClass.eSkillCostKey の並びのカンマ区切り)
		/// </summary>
		public string skill_cost;

		/// <summary>
		/// 発動開始時間 (ミリ秒のカンマ区切り)
		/// </summary>
		public string adaptation_start_ms;

		/// <summary>
		/// エフェクトID (s_battle_eff_param)
		/// </summary>
		public int effect_id;

		/// <summary>
		/// 発動ボイス
		/// </summary>
		public string start_voice_path;

		/// <summary>
		/// 発動ボイス2
		/// </summary>
		public string start_voice_path2;
	}
}
