// Stand-in for the game's server: the values that travel as numbers on the wire.
// They mirror the game's own enums (src/GameClass/GameClass.cs, SaveData.eServerDataType,
// NETWORK_ERROR_CODE) value for value; the server does not reference the game, so they are
// repeated here and must follow those files.
namespace GameServerStandIn
{
	// NETWORK_ERROR_CODE: the header's error byte (0 = no error)
	public enum ErrorCode
	{
		NONE = 0,
		RETRY,
		YES_RETRY,
		APP_RESTART,
		APP_QUIT,
		CLOSE,
	}

	// GameClass.eAssetType
	public enum AssetType
	{
		Money,
		GoldEgg,
		Item,
		Job,
		Unit,
		SilverEgg,
	}

	// GameClass.eJobType
	public enum JobType
	{
		None = 0,
		Normal = 1,
		Attack = 2,
		Speed = 3,
		Defence = 4,
		Magic = 5,
	}

	// GameClass.eItemCategory
	public enum ItemCategory
	{
		Use,
		Material,
		Map,
	}

	// GameClass.eItemUseCategory
	public enum ItemUseCategory
	{
		PassiveHp,
		PassiveAtk,
		PassiveDef,
		BattleAndFieldHeal,
		BattleAndFieldShieldHeal,
		BattleAtkChange,
		BattleDefChange,
		BattleSpeedChange,
		BattleEnemyAtkChange,
		BattleEnemyDefChange,
		BattleEnemySpeedChange,
		Field,
		AddEnemy,
		EncounterUp,
		RedBoxOpen,
		RouletteSecret,
		RouletteStrange,
		RouletteEducationFree,
		GachaTicket,
		PonTicketSpare,
	}

	// GameClass.eEnemyStateType
	public enum EnemyState
	{
		None = 0,
		Dead,
		EnemyEscape,
		PlayerEscape,
		ScoutSuccess,
		ScoutItem,
		ScoutFail,
		ScoutCancel,
	}

	// GameClass.eTimeType
	public enum TimeType
	{
		LoginBonus,
		Share,
		HomeShare,
	}

	// GameClass.eBossEventType
	public enum BossEventType
	{
		Level_1,
		Level_2,
		Level_3,
		Level_4,
	}

	// GameClass.eStageClearState
	public enum StageClearState
	{
		Unknown,
		New,
		NotCleared,
		Cleared,
	}

	// GameClass.eEventCategory
	public enum EventCategory
	{
		Boss,
	}

	// GameClass.eBossEventRewardType
	public enum BossEventRewardType
	{
		None = 0,
		Point = 1,
		Ranking = 2,
	}

	// GameClass.eStageBoxType
	public enum StageBoxType
	{
		None = 0,
		WoodBox,
		BlueBox,
		RedBox,
	}

	// GameClass.eHomeBannerType
	public enum HomeBannerType
	{
		MoveScene,
		NoticeOpen,
		OpenURL,
		WebView,
	}

	// GameClass.eGatchaType
	public enum GachaType
	{
		GOLD_EGG_ONLY,
		GP_ONLY,
	}

	// GameClass.eConditionPresentType
	public enum ConditionPresentType
	{
		UnitGet,
	}

	// GameClass.eRouletteResult (update_stage's roulette_result)
	public enum RouletteResult
	{
		None = 0,
		Success,
		Happening,
		Failed,
	}

	// GameClass.eRevivalPlan (revival_stage's plan)
	public enum RevivalPlan
	{
		None = 0,
		A = 1,
		B = 2,
		C = 3,
		Quit = 4,
	}

	// GameClass.eStageResult (finish_stage's stage_result)
	public enum StageResult
	{
		Clear,
		Lose,
		Out,
	}

	// SaveData.eServerDataType (get_all's data versions)
	public enum ServerDataType
	{
		None = 0,
		ConstantParams,
		AdSetting,
		Job,
		Unit,
		Item,
		Stage,
		Enemy,
		Shop,
		PresentCondition,
	}
}
