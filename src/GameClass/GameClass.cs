/*
 * Holds the enums shared across the game. Several are stored as plain int fields in the master
 * data records, so a member without an explicit value gets its number from its position. Inserting
 * or reordering members therefore changes what stored numbers mean.
 */
namespace GameClass
{
	// 職業タイプ (卵の画像リストと係数リストの並び)
	public enum eJobType
	{
		None = 0,
		Normal = 1,
		Attack = 2,
		Speed = 3,
		Defence = 4,
		Magic = 5,
	}

	// 敗北時の復活プラン (LoseSelect は 0 を撤退として送る)
	public enum eRevivalPlan
	{
		None = 0,
		A = 1,
		B = 2,
		C = 3,
		Quit = 4,
	}

	// アイテムの使用カテゴリ
	public enum eItemUseCategory
	{
		/// <summary>
		/// No explicit values, so PassiveHp is 0, Field is 11 and PonTicketSpare is 19. Adding a
		/// member in the middle shifts every later number.
		/// </summary>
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

	// 報酬などの資産の種類
	public enum eAssetType
	{
		/// <summary>
		/// Money is 0 and SilverEgg is 5, because SilverEgg comes after Unit rather than next to
		/// GoldEgg.
		/// </summary>
		Money,
		GoldEgg,
		Item,
		Job,
		Unit,
		SilverEgg,
	}

	// ユニットの並び替え (選択リストの行番号がそのまま値)
	public enum eUnitSortType
	{
		Num = 0,
		StatusValue = 1,
		SkillType = 2,
	}

	// ユニットの補正値の種類
	public enum eUnitCorrectionType
	{
		None = 0,
		/// <summary>
		/// Implicit values continue from None = 0, so Hp is 1, Atk is 2 and Def is 3.
		/// </summary>
		Hp,
		Atk,
		Def,
		/// <summary>
		/// Alias with the same value 0 as None, so the two names compare equal.
		/// </summary>
		NONE = None,
	}

	// スキルの種類カテゴリ (スキルなしは 0)
	public enum eTypeSkillCategory
	{
		None = 0,
		/// <summary>
		/// Damage is 1, so a skill whose category field is 0 falls under None.
		/// </summary>
		Damage,
		Heal,
		Buff,
		Other,
		SUPPORT,
	}

	// ステージ上の敵の状態 (None は未決着)
	public enum eEnemyStateType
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

	// スキルコストのキー (値の数がコスト配列の長さ)
	public enum eSkillCostKey
	{
		Damage = 0,
	}

	// 時間で回復するボーナスの種類
	public enum eTimeType
	{
		LoginBonus,
		Share,
		HomeShare,
	}

	// スカウトのルーレット結果
	public enum eRouletteResult
	{
		None = 0,
		Success,
		Happening,
		Failed,
	}

	// ボスイベントのレベル
	public enum eBossEventType
	{
		Level_1,
		Level_2,
		Level_3,
		Level_4,
	}

	// ステージのクリア状態
	public enum eStageClearState
	{
		Unknown,
		New,
		NotCleared,
		Cleared,
	}

	// アイテムのカテゴリ
	public enum eItemCategory
	{
		Use,
		Material,
		Map,
	}

	// イベントのカテゴリ
	public enum eEventCategory
	{
		Boss,
	}

	// ボスイベント報酬の種類 (Popup_BossEventsRemuneration.eRewardType と同じ並び)
	public enum eBossEventRewardType
	{
		None = 0,
		Point = 1,
		Ranking = 2,
	}

	// 広告の種類
	public enum eAdType
	{
	}

	// スキルの対象
	public enum eTarget
	{
		/// <summary>
		/// Enemy is 0, so an int target field left at 0 means Enemy.
		/// </summary>
		Enemy,
		Player,
	}

	// フィールドの宝箱の種類
	public enum eStageBoxType
	{
		None = 0,
		WoodBox,
		BlueBox,
		RedBox,
	}

	// スキルの種類
	public enum eSkillType
	{
	}

	// スキルの効果
	public enum eSkillEffectType
	{
		Damage,
		Heal,
		Buff,
		ShieldHeal,
	}

	// ホームのバナーを押した時の動作
	public enum eHomeBannerType
	{
		MoveScene,
		NoticeOpen,
		OpenURL,
		WebView,
	}

	// ガチャの種類
	public enum eGatchaType
	{
		GOLD_EGG_ONLY,
		GP_ONLY,
	}

	// 条件達成プレゼントの条件
	public enum eConditionPresentType
	{
		UnitGet,
	}

	// スキルのバフの種類
	public enum eBuffType
	{
		Atk,
		Def,
		Speed,
	}

	// ステージの終了結果
	public enum eStageResult
	{
		Clear,
		Lose,
		Out,
	}
}
