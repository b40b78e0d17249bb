using System;

public class GameData
{
	public GameData()
	{
	}
	////////////////////
	// GameData

	/// <summary>
	/// M : Job Unit Master Data
	/// </summary>
	[Serializable]
	public class JobUnitData
	{
		/// <summary>
		/// TABLE - job_unit_id : MediumInt
		/// </summary>
		public int jobUnitId;

		/// <summary>
		/// TABLE - type : Enum
		/// </summary>
		public GameClass.eJobType jobType = GameClass.eJobType.Normal;

		/// <summary>
		/// TABLE - rarity : Int
		/// </summary>
		public int rarity;

		/// <summary>
		/// TABLE - add_drop_chance : ArrayBinary
		/// </summary>
		public BattleItemDropTableCell[] addDropChance;
	}

	/// <summary>
	/// M : Unit Master Data
	/// </summary>
	[Serializable]
	public class UnitData
	{
		/// <summary>
		/// TABLE - unit_id : MediumInt
		/// </summary>
		public int unitId;

		/// <summary>
		/// TABLE - hp : MediumInt
		/// </summary>
		public int hp;

		/// <summary>
		/// TABLE - attack : MediumInt
		/// </summary>
		public int attack;

		/// <summary>
		/// TABLE - defence : MediumInt
		/// </summary>
		public int defence;

		/// <summary>
		/// TABLE - skill_id : MediumInt
		/// </summary>
		public int skillId;

		/// <summary>
		/// TABLE - book_number : MediumInt
		/// </summary>
		public int bookNumber;
	}

	/// <summary>
	/// Unit - UnitSkill
	/// </summary>
	[Serializable]
	public class UnitSkill
	{
		/// <summary>
		/// TABLE - skill_id
		/// </summary>
		public int id;

		/// <summary>
		/// TABLE - name : Varchar
		/// </summary>
		public string name = string.Empty;

		/// <summary>
		/// TABLE - description : Varchar
		/// </summary>
		public string description = string.Empty;

		/// <summary>
		/// TABLE - skill_type : Enum
		/// </summary>
		public GameClass.eSkillType skillType;

		/// <summary>
		/// TABLE - skill_effect_type : Enum
		/// </summary>
		public GameClass.eSkillEffectType skillEffectType;

		/// <summary>
		/// TABLE - target_type : Enum
		/// </summary>
		public GameClass.eTarget target;

		/// <summary>
		/// TABLE - skill_buff_type : Enum
		/// </summary>
		public GameClass.eBuffType buffType;

		/// <summary>
		/// TABLE - skill_damage : MediumInt
		/// </summary>
		public int damage;

		/// <summary>
		/// TABLE - skill_buff_value : Int
		/// </summary>
		public int buffValue;

		/// <summary>
		/// TABLE - skill_buff_sec : Int
		/// </summary>
		public int buffSec;

		/// <summary>
		/// TABLE - effect_id : MediumInt
		/// </summary>
		public int effectId;

		/// <summary>
		/// TABLE - skill_cost : ArrayInt
		/// </summary>
		public int[] skillCost;

		/// <summary>
		/// TABLE - adaptation_start_m_s : ArrayInt
		/// </summary>
		public int[] adaptationStartMs;

		/// <summary>
		/// TABLE - start_voice_path : Varchar
		/// </summary>
		public string startVoicePath = string.Empty;

		/// <summary>
		/// TABLE - start_voice_path_2 : Varchar
		/// </summary>
		public string startVoicePath2 = string.Empty;

		/// <summary>
		/// TABLE - type_category : Enum
		/// </summary>
		public GameClass.eTypeSkillCategory typeCategory;
	}

	/// <summary>
	/// M : Item Master Data
	/// </summary>
	[Serializable]
	public class ItemData
	{
		/// <summary>
		/// TABLE - item_id : MediumInt
		/// </summary>
		public int itemId;

		/// <summary>
		/// TABLE - category : Enum
		/// </summary>
		public GameClass.eItemCategory category;

		/// <summary>
		/// TABLE - use_category : Enum
		/// </summary>
		public GameClass.eItemUseCategory useCategory;

		/// <summary>
		/// TABLE - effect_value : Int
		/// </summary>
		public int effectValue;

		/// <summary>
		/// TABLE - effect_value2 : Int
		/// </summary>
		public int effectValue2;

		/// <summary>
		/// TABLE - using_value : Int
		/// </summary>
		public int maxUsing;
	}

	/// <summary>
	/// M : Stage Master Data
	/// </summary>
	[Serializable]
	public class StageData
	{
		public int worldId;

		public int areaId;

		public int chapterId;

		/// <summary>
		/// TABLE - stage_id : MediumInt
		/// </summary>
		public int stageId;

		public int needLevel;

		/// <summary>
		/// TABLE - clear_open_stage_id : MediumInt
		/// </summary>
		public int clearOpenStageId;

		public int eventId;

		public int itemId;

		public int openUnixSec;
		
		/// <summary>
		/// TABLE - enemy_id : ArrayMediumInt
		/// </summary>
		public int[] enemyIds;

		public override string ToString()
		{
			return $"WorldId: {worldId}, AreaId: {areaId}, ChapterId: {chapterId}, StageId: {stageId}, ClearOpenStageId: {clearOpenStageId}, EventId: {eventId}, ItemId: {itemId}, OpenUnixSec: {openUnixSec}, EnemyIds: {enemyIds}";
		}
	}
	
	/// <summary>
	/// M : Enemy Master Data
	/// </summary>
	[Serializable]
	public class EnemyData
	{
		/// <summary>
		/// TABLE - enemy_id : Int
		/// </summary>
		public int enemyId;

		/// <summary>
		/// TABLE - unit_id : Int
		/// </summary>
		public int unitId;

		/// <summary>
		/// TABLE - level : Int
		/// </summary>
		public int level;

		/// <summary>
		/// TABLE - rarity : MediumInt
		/// </summary>
		public int rarity;
		
		/// <summary>
		/// TABLE - hp : MediumInt
		/// </summary>
		public int hp;
		
		/// <summary>
		/// TABLE - attack : MediumInt
		/// </summary>
		public int atk;
		
		/// <summary>
		/// TABLE - defence : MediumInt
		/// </summary>
		public int def;

		/// <summary>
		/// TABLE - drop_gp : MediumInt
		/// </summary>
		public int dropGp;
		
		/// <summary>
		/// TABLE - is_hide : MediumInt
		/// </summary>
		public bool isHide;
	}
}
