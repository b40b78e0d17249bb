using System;

public class UserData
{
	public UserData()
	{
	}
	////////////////////
	// UserData

	/// <summary>
	/// U : User Model
	/// </summary>
	public class User
	{
		/// <summary>
		/// TABLE - nickName : Varchar
		/// </summary>
		public string nickName = string.Empty;

		/// <summary>
		/// TABLE - user_code : Varchar
		/// </summary>
		public string userCode = string.Empty;

		/// <summary>
		/// TABLE - password : Varchar
		/// </summary>
		public string password = string.Empty;

		/// <summary>
		/// TABLE - level : Int
		/// </summary>
		public int level;

		/// <summary>
		/// TABLE - gp : Int
		/// </summary>
		public int gp;

		/// <summary>
		/// TABLE - paid_gold_egg : Int
		/// </summary>
		public int goldEgg;

		/// <summary>
		/// TABLE - free_gold_egg : Int
		/// </summary>
		public int freeGoldEgg;

		/// <summary>
		/// TABLE - silver_egg : Int
		/// </summary>
		public int silverEgg;

		public int gold_egg_sum { get { return goldEgg + freeGoldEgg; } }
	}

	/// <summary>
	/// U : User Job Unit
	/// </summary>
	public class UserJobUnit
	{
		/// <summary>
		/// TABLE - user_job_unit_id : MediumInt
		/// </summary>
		public int jobUnitId;

		/// <summary>
		/// TABLE - level : Int
		/// </summary>
		public int level;
	}

	/// <summary>
	/// U : User Unit
	/// </summary>
	public class UserUnit
	{
		/// <summary>
		/// TABLE - user_unit_id : MediumInt
		/// </summary>
		public int unitId;
	}

	/// <summary>
	/// U : User Item
	/// </summary>
	public class UserItem
	{
		/// <summary>
		/// TABLE - user_item_id : MediumInt
		/// </summary>
		public int itemId;

		/// <summary>
		/// TABLE - amount : MediumInt
		/// </summary>
		public int amount;
	}

	/// <summary>
	/// U : User Stage clear state
	/// </summary>
	public class UserStage
	{
		/// <summary>
		/// TABLE - stage_id : MediumInt
		/// </summary>
		public int stageId;

		/// <summary>
		/// TABLE - clear_state : Enum
		/// </summary>
		public GameClass.eStageClearState state = GameClass.eStageClearState.NotCleared;
	}

	/// <summary>
	/// U : User Shop
	/// </summary>
	public class UserShop
	{
		/// <summary>
		/// TABLE - user_shop_id : MediumInt
		/// </summary>
		public int shopId;

		/// <summary>
		/// TABLE - purchase_count : Int
		/// </summary>
		public int purchaseCount;
	}
	
	/// <summary>
	/// U : User Deck
	/// </summary>
	[Serializable]
	public class DeckData
	{
		/// <summary>
		/// TABLE - job_id : MediumInt
		/// </summary>
		public int jobId;

		/// <summary>
		/// TABLE - unit_id : ArrayInt
		/// </summary>
		public int[] unitIds;
	}
	
	/// <summary>
	/// User Asset
	/// PopupRewardAsset, Shop Purchased
	/// </summary>
	public class AssetData
	{
		/// <summary>
		/// TABLE - asset_type : Enum
		/// </summary>
		public GameClass.eAssetType type;
		
		/// <summary>
		/// TABLE - asset_id : MediumInt
		/// </summary>
		public int id;
		
		/// <summary>
		/// TABLE - asset_num : MediumInt
		/// </summary>
		public int num;

		/// <summary>
		/// TABLE - asset_level : Int
		/// </summary>
		public int level;

		/// <summary>
		/// TABLE - asset_newLevel : Int
		/// </summary>
		public int newLevel;

		/// <summary>
		/// TABLE - asset_add_user_level : Int
		/// </summary>
		public int addUserLevel;
		
		/// <summary>
		/// TABLE - asset_item : Array::UserItem
		/// </summary>
		public UserItem[] item;
	}

	/// <summary>
	/// Stage Progress 伏せ字部分以外の回復機能用
	/// </summary>
	[Serializable]
	public class UserStageProgress
	{
		/// <summary>
		/// TABLE - numberOfStep : MediumInt
		/// </summary>
		public int numberOfStep;
		
		/// <summary>
		///TABLE - stageId : Int
		/// </summary>
		public int stageId;
		
		/// <summary>
		/// TABLE - playerHp : Int
		/// </summary>
		public float playerHp;
		
		/// <summary>
		/// TABLE - enemyHp : Int
		/// </summary>
		public float enemyHp;
		
		/// <summary>
		/// TABLE - shieldHp : Int
		/// </summary>
		public int shieldHp;

		/// <summary>
		/// TABLE - skillPoints : Collection::UnitSkillPoints
		/// </summary>
		public UnitSkillPoints[] skillPoints;
		
		/// <summary>
		/// TABLE - isFirstStage : Bool
		/// </summary>
		public bool isFirstStage;

		/// <summary>
		/// TABLE - enemyData : Collection::StageEnemy
		/// </summary>
		public StageEnemy[] enemyData;
		
		/// <summary>
		/// TABLE - addEnemyData : Collection::StageEnemy
		/// </summary>
		public StageEnemy[] addEnemyData;
		
		/// <summary>
		/// TABLE - fieldBox : Collection::StageBox
		/// </summary>
		public StageBox[] fieldBox;

		public override string ToString()
		{
			return $"NumberOfStep: {this.numberOfStep}, StageId: {this.stageId}, PlayerHp: {this.playerHp}, EnemyHp: {this.enemyHp}, ShieldHp: {this.shieldHp}, SkillPoints: {StringUtil.CollectionsToString<UnitSkillPoints>(this.skillPoints)}, EnemyData: {StringUtil.CollectionsToString<StageEnemy>(this.enemyData)}, AddEnemyData: {StringUtil.CollectionsToString<StageEnemy>(this.addEnemyData)}, FieldBox: {StringUtil.CollectionsToString<StageBox>(this.fieldBox)}";
		}
	}
	/// <summary>
	/// UserStageProgress.SkillPoints
	/// </summary>
	[Serializable]
	public class UnitSkillPoints
	{
		/// <summary>
		/// UserStageProgress.SkillPoints - (int)unit_id
		/// </summary>
		public int unit_id;
		
		/// <summary>
		/// UserStageProgress.SkillPoints - (Array[int])points
		/// </summary>
		public int[] points;

		public override string ToString()
		{
			return $"UnitId: {this.unit_id}, Points: {StringUtil.CollectionsToString<int>(this.points)}";
		}
	}

	/// <summary>
	/// UserStageProgress.EnemyData
	/// </summary>
	[Serializable]
	public class StageEnemy
	{
		/// <summary>
		/// TABLE - enemyData - (int)enemyId
		/// </summary>
		public int enemyId;

		/// <summary>
		/// TABLE - enemyData - (bool)isBoss
		/// </summary>
		public bool isBoss;

		/// <summary>
		/// TABLE - enemyData - (bool)isScout
		/// </summary>
		public bool isScout;

		/// <summary>
		/// TABLE - enemyData - (int)dropGp
		/// </summary>
		public int dropGp;

		/// <summary>
		/// TABLE - addEnemyData - (Enum)enemyState
		/// </summary>
		public GameClass.eEnemyStateType enemyState;

		public override string ToString()
		{
			return $"EnemyId: {this.enemyId}, IsBoss: {this.isBoss}, IsScout: {this.isScout}, DropGp: {this.dropGp}, EnemyState: {this.enemyState}";
		}
	}
	
	/// <summary>
	/// UserStageProgress.FieldBox
	/// </summary>
	[Serializable]
	public class StageBox
	{
		/// <summary>
		/// TABLE - fieldBox - (int)boxId
		/// </summary>
		public int boxId;

		/// <summary>
		/// TABLE - fieldBox - (Enum)type
		/// </summary>
		public GameClass.eStageBoxType type;

		/// <summary>
		/// TABLE - fieldBox - (bool)isCanOpen
		/// </summary>
		public bool isCanOpen;

		public override string ToString()
		{
			return $"BoxId: {this.boxId}, Type: {this.type}, IsCanOpen: {this.isCanOpen}";
		}
	}
}
