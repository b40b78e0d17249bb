using System;
using UnityEngine;

public class SystemData
{
	public SystemData()
	{
	}
	////////////////////
	// SystemData

	public class GameVersion
	{
		public SaveData.eServerDataType dataType;
		public int dataVersion;
	}

	/// <summary>
	/// S : Ad Setting, for Vison, Five
	/// </summary>
	[Serializable]
	public class AdSetting
	{
		public int bannerList;
		public int bannerPure;
		public int bannerNend;
		public int bannerImobile;
		public int bannerFive;
		public int pureBannerRotation;
		public int tvDayLimit;
		public int movieRateNend;
		public int movieRateMaio;
		public int movieRateTapjoy;
		public int movieRateFive;
		public int pureInterstitialRate;
		public int pureInterstitialCount;
		public int interstitialInterval;
		public int interstitialNend;
		public int interstitialImobile;
		public int interstitialFive;
		public bool isOfferWallTapjoy;
	}

	/// <summary>
	/// S : system constant parameter
	/// </summary>
	public class ConstantParam
	{
		/// <summary>
		/// TABLE - value : Int
		/// Key - silver_egg_exchange_num
		/// </summary>
		public int silverEggExchangeNum;

		/// <summary>
		/// TABLE - value : MediumInt
		/// Key - pon_ticket_item
		/// </summary>
		public int ponTicketItem;

		/// <summary>
		/// TABLE - value : Int
		/// Key - pon_ticket_spare_exchange_num
		/// </summary>
		public int ponTicketSpareExchangeNum;

		/// <summary>
		/// TABLE - value : Int
		/// Key - job_max_exchange_item_id
		/// </summary>
		public int jobMaxExchangeItemId;
		
		/// <summary>
		/// TABLE - value : Int
		/// Key - red_box_open_item_id
		/// </summary>
		public int redBoxOpenItemId;

		/// <summary>
		/// TABLE - value : Int
		/// Key - revivalNeedGoldEgg_A
		/// </summary>
		public int revivalNeedGoldEgg_A;

		/// <summary>
		/// TABLE - value : Int
		/// Key - revivalNeedGoldEgg_B
		/// </summary>
		public int revivalNeedGoldEgg_B;

		/// <summary>
		/// TABLE - value : Int
		/// Key - revivalNeedGoldEgg_C
		/// </summary>
		public int revivalNeedGoldEgg_C;

		/// <summary>
		/// TABLE - value : Int
		/// Key - brave_item_id_1
		/// </summary>
		public int brave_item_id_1;

		/// <summary>
		/// TABLE - value : Int
		/// Key - brave_item_id_2
		/// </summary>
		public int brave_item_id_2;

		/// <summary>
		/// TABLE - value : Int
		/// Key - brave_item_id_3
		/// </summary>
		public int brave_item_id_3;

		/// <summary>
		/// TABLE - value : Int
		/// Key - brave_item_id_4
		/// </summary>
		public int brave_item_id_4;
	}

	/// <summary>
	/// M:    Time Bonus Data
	/// </summary>
	public class TimeBonusData
	{
		/// <summary>
		/// TABLE - time_type : Enum
		/// </summary>
		public GameClass.eTimeType type;

		/// <summary>
		/// TABLE - content_type : Enum
		/// </summary>
		public GameClass.eAssetType contentType;

		/// <summary>
		/// TABLE - content_id : MediumInt
		/// </summary>
		public int contentId;

		/// <summary>
		/// TABLE - content_num : Int
		/// </summary>
		public int contentNum;

		/// <summary>
		/// TABLE - update_time : Int
		/// </summary>
		public int updateTime;
	}

	public class EncounterUnit
	{
		public int unitId;
	}

	/// <summary>
	/// S:    UserTv (use ad video play time management)
	/// </summary>
	public class UserTvData
	{
		/// <summary>
		/// TABLE - updateSec : Int
		/// </summary>
		public int updateSec;
		
		/// <summary>
		/// TABLE - play_count : Int
		/// </summary>
		public int playCount = -1;
	}

	/// <summary>
	/// M:    Event Master Data
	/// </summary>
	public class EventData
	{
		/// <summary>
		/// TABLE - event_id : MediumInt
		/// </summary>
		public int eventId = 0;

		/// <summary>
		/// TABLE - category : Enum
		/// </summary>
		public GameClass.eEventCategory category;

		/// <summary>
		/// TABLE - start_date : Int
		/// </summary>
		public int startDate;

		/// <summary>
		/// TABLE - end_date : Int
		/// </summary>
		public int endDate;

		/// <summary>
		/// TABLE - time_table : ArrayInt
		/// </summary>
		public int[] timeTable;

		/// <summary>
		/// TABLE - banner_type : Enum
		/// </summary>
		public GameClass.eHomeBannerType bannerType;

		/// <summary>
		/// TABLE - banner_path : Varchar
		/// </summary>
		public string bannerPath = string.Empty;

		/// <summary>
		/// TABLE - banner_open : Varchar
		/// </summary>
		public string bannerOpen = string.Empty;
	}

	/// <summary>
	/// M:    Gacha Master Data
	/// </summary>
	public class GachaData
	{
		/// <summary>
		/// TABLE - gacha_id : MediumInt
		/// </summary>
		public int gachaId;

		/// <summary>
		/// TABLE - gacha_type : Enum
		/// </summary>
		public GameClass.eGatchaType gachaType;

		/// <summary>
		/// TABLE - event_id : MediumInt
		/// </summary>
		public int eventId;

		/// <summary>
		/// TABLE - gacha_name : Varchar
		/// </summary>
		public string gachaName = string.Empty;

		/// <summary>
		/// TABLE - single_price : MediumInt
		/// </summary>
		public int singlePrice;

		/// <summary>
		/// TABLE - multiple_price : MediumInt
		/// </summary>
		public int multiplePrice;

		/// <summary>
		/// TABLE - multiple_draw_num : MediumInt
		/// </summary>
		public int multipleDrawNum;

		/// <summary>
		/// TABLE - next_movie_time : Int
		/// </summary>
		public int nextMovieTime;

		/// <summary>
		/// TABLE - last_gp_draw_date : Int
		/// </summary>
		public int lastGpDrawDate;

		/// <summary>
		/// TABLE - today_gp_draw_count : MediumInt
		/// </summary>
		public int toDayGpDrawCount;

		/// <summary>
		/// TABLE - one_day_gp_draw_max : MediumInt
		/// </summary>
		public int oneDayGpDrawMax;
	}

	/// <summary>
	/// S:    Present Data
	/// </summary>
	public class PresentData
	{
		/// <summary>
		/// TABLE - userPresentId : MediumInt
		/// </summary>
		public int userPresentId;

		/// <summary>
		/// TABLE - content_type : Enum
		/// </summary>
		public GameClass.eAssetType contentType;

		/// <summary>
		/// TABLE - content_id : MediumInt
		/// </summary>
		public int contentId;

		/// <summary>
		/// TABLE - content_num : Int
		/// </summary>
		public int contentNum;

		/// <summary>
		/// TABLE - delete_date : Varchar
		/// </summary>
		public string delete_date = string.Empty;

		/// <summary>
		/// TABLE - description : Varchar
		/// </summary>
		public string description = string.Empty;
	}

	/// <summary>
	/// S:    Present Condition
	/// </summary>
	public class PresentCondition
	{
		/// <summary>
		/// TABLE - id : Int
		/// </summary>
		public int id;

		/// <summary>
		/// TABLE - type : Enum
		/// </summary>
		public GameClass.eConditionPresentType type;

		/// <summary>
		/// TABLE - amount : Int
		/// </summary>
		public int amount;

		/// <summary>
		/// TABLE - content_type : Enum
		/// </summary>
		public GameClass.eAssetType contentType;

		/// <summary>
		/// TABLE - content_id : MediumInt
		/// </summary>
		public int contentId;

		/// <summary>
		/// TABLE - content_num : Int
		/// </summary>
		public int contentNum;
		
		public bool isReceived = false;

		/// <summary>
		/// TABLE - description : Varchar
		/// </summary>
		public string description = string.Empty;
	}

	/// <summary>
	/// S:    Notice
	/// </summary>
	[Serializable]
	public class Notice
	{
		/// <summary>
		/// Key - (int)noticeId
		/// TABLE - (int)noticeId
		/// </summary>
		public int noticeId;

		/// <summary>
		/// TABLE - (string)view_date
		/// </summary>
		public string viewDate = string.Empty;
		
		/// <summary>
		/// TABLE - (int)start_time
		/// </summary>
		public int startTime;

		/// <summary>
		/// TABLE - (int)end_time
		/// </summary>
		public int endTime;
		
		/// <summary>
		/// TABLE - (string)title
		/// </summary>
		public string title = string.Empty;

		/// <summary>
		/// TABLE - (string)desc
		/// </summary>
		public string desc = string.Empty;
		
		/// <summary>
		/// TABLE - (int)priority
		/// </summary>
		public int priority = 0;
		
		/// <summary>
		/// TABLE - (bool)is_read
		/// </summary>
		public bool isRead = false;
	}

	/// <summary>
	/// S:    Shop
	/// </summary>
	[Serializable]
	public class ShopData
	{
		/// <summary>
		/// Key - (int)id
		/// TABLE - (int)id
		/// </summary>
		public int id;

		/// <summary>
		/// TABLE - (Enum)payment_content_type
		/// </summary>
		public GameClass.eAssetType paymentType;

		/// <summary>
		/// TABLE - (MediumInt)payment_content_id
		/// </summary>
		public int paymentId;
		
		/// <summary>
		/// TABLE - (string)title
		/// </summary>
		public string title = string.Empty;

		/// <summary>
		/// TABLE - (string)desc
		/// </summary>
		public string desc = string.Empty;

		/// <summary>
		/// TABLE - (int)price
		/// </summary>
		public int price;

		/// <summary>
		/// TABLE - (ArrayBinary)content
		/// </summary>
		public ShopContentData[] content;
		
		/// <summary>
		/// TABLE - (int)limit
		/// </summary>
		public int limit;
		
		/// <summary>
		/// TABLE - (bool)purchase_only
		/// </summary>
		public bool purchaseOnly;
		
		/// <summary>
		/// TABLE - (int)event_id
		/// </summary>
		public int eventId;
		
		/// <summary>
		/// TABLE - set_item_id
		/// </summary>
		public int setItemId;
	}
	
	/// <summary>
	/// Contain Type, Id, Num
	/// </summary>
	[Serializable]
	public class ShopContentData
	{
		/// <summary>
		/// ShopData::Content - (Enum)content_type
		/// </summary>
		public GameClass.eAssetType contentType;

		/// <summary>
		/// ShopData::Content - (MediumInt)content_id
		/// </summary>
		public int contentId;
		
		/// <summary>
		/// ShopData::Content - (Int)content_num
		/// </summary>
		public int contentNum;
	}

	public class PaymentShopData
	{
		public string productId = string.Empty;

		public string name = string.Empty;

		public string description = string.Empty;

		public int price;

		public int gold_egg_num;
		
		public int bonus_gold_egg_num;
	}

	/// <summary>
	/// S : Pure Ad
	/// </summary>
	public class PureAd
	{
		/// <summary>
		/// TABLE - ad_id : Int
		/// </summary>
		public int adId;

		/// <summary>
		/// TABLE - type: Enum
		/// </summary>
		public GameClass.eAdType type;

		/// <summary>
		/// TABLE - title : Varchar
		/// </summary>
		public string title;

		/// <summary>
		/// TABLE - image_path : Varchar
		/// </summary>
		public string imagePath;

		/// <summary>
		/// TABLE - redirect_url : Varchar
		/// </summary>
		public string redirectUrl;
	}
}
