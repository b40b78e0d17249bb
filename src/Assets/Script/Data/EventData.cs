public class EventData
{
	public EventData()
	{
	}

	////////////////////
	// EventData

	/// <summary>
	/// E : Point Event Result
	/// </summary>
	public class PointEventRanking
	{
		/// <summary>
		/// TABLE - user_name : Varchar
		/// </summary>
		public string userName = string.Empty;

		/// <summary>
		/// TABLE - ranking : MediumInt
		/// </summary>
		public int ranking;

		/// <summary>
		/// TABLE - point : MediumInt
		/// </summary>
		public int point;

		/// <summary>
		/// TABLE - mainJobId : Int
		/// </summary>
		public int mainJobId;
	}

	/// <summary>
	/// E : Point Event Reward
	/// </summary>
	public class PointEventReward
	{
		/// <summary>
		/// TABLE - rewardType : Enum
		/// </summary>
		public GameClass.eBossEventRewardType rewardTtype;

		/// <summary>
		/// TABLE - need_param_min : Int
		/// </summary>
		public int needParamMin;

		/// <summary>
		/// TABLE - need_param_max : Int
		/// </summary>
		public int needParamMax;

		/// <summary>
		/// TABLE - content_type : Enum
		/// </summary>
		public GameClass.eAssetType type;

		/// <summary>
		/// TABLE - content_id : Int
		/// </summary>
		public int id;

		/// <summary>
		/// TABLE - content_num : Int
		/// </summary>
		public int num;
	}

	/// <summary>
	/// E : Boss Event MasterData
	/// </summary>
	public class BossEventStage
	{
		/// <summary>
		/// TABLE - stage_name : Varchar
		/// </summary>
		public string stageName = string.Empty;

		/// <summary>
		/// TABLE - stage_id : MediumInt
		/// </summary>
		public int bossEventId;

		/// <summary>
		/// TABLE - type : Enum
		/// </summary>
		public GameClass.eBossEventType bossType;

		/// <summary>
		/// TABLE - event_id : MediumInt
		/// </summary>
		public int eventId;

		/// <summary>
		/// TABLE - need_point : MediumInt
		/// </summary>
		public int point;

		/// <summary>
		/// TABLE - recommend_level : Int
		/// </summary>
		public int recommendLevel;

		public UserData.StageEnemy enemy;
	}
}
