/*
 * Turns server response bytes into plain structs by walking one shared static cursor, pointer,
 * through a byte array. Each get_ method reads a 2-byte leading short and then its fields in a
 * fixed order, moving pointer by the width of each value: 1 byte for enums and flags, 2 for shorts
 * and counts, 4 for ints, and a length-prefixed span for strings. The readers never rewind the
 * cursor. When one buffer holds several sections, the matching methods must be called in the exact
 * order the sections were written, and Clean must reset pointer to 0 before a new buffer is
 * parsed. SkipBom can be called at the current position to step past UTF-8 byte-order marks.
 */
using UnityEngine;

public class BinaryLoader
{
	//チェック用のstruct-----------------------------
	#region handle sruct

	// 広告バナー
	public struct ad_pure_ad_banner_data
	{
		/// <summary>
		/// Filled by get_ad_pure_ad_banner with one element per banner record; a count of zero
		/// gives a zero-length array rather than null.
		/// </summary>
		public SystemData.PureAd[] ad_banner_datas;
	}

	// ネイティブ広告
	public struct ad_pure_ad_interstitial_data
	{
		/// <summary>
		/// A single ad record read by get_ad_pure_ad_interstitial, with the same field layout as
		/// one banner entry but no leading count.
		/// </summary>
		public SystemData.PureAd ad_data;
	}

	// アセット獲得
	public struct app_asset_data
	{
		/// <summary>
		/// One element per asset record from get_app_asset; each element also carries its own
		/// nested item array, read right after the asset's fixed fields.
		/// </summary>
		public UserData.AssetData[] asset_result;
	}

	// ゲーム内データ一括取得
	public struct app_get_all_data
	{
		/// <summary>
		/// Read first in get_app_get_all, before the constant and ad blocks, as 3-byte records made
		/// of a 1-byte data type and a 2-byte version.
		/// </summary>
		public SystemData.GameVersion[] data_versinos;
		/// <summary>
		/// A fixed 44-byte block with no count: two shorts and ten ints, filled in the order
		/// get_app_get_all reads them.
		/// </summary>
		public SystemData.ConstantParam constant_param;
		/// <summary>
		/// A fixed 37-byte block with no count: sixteen shorts, one 4-byte interval and a 1-byte
		/// flag.
		/// </summary>
		public SystemData.AdSetting ad_setting;
		public GameData.JobUnitData[] job_unit_datas;
		public GameData.UnitData[] unit_datas;
		public GameData.ItemData[] item_datas;
		public SystemData.EventData[] event_datas;
		/// <summary>
		/// Each stage record carries its own counted list of enemy ids after a 30-byte fixed part.
		/// </summary>
		public GameData.StageData[] stage_datas;
		public GameData.EnemyData[] enemy_datas;
		public SystemData.PresentCondition[] presents_condition;
		public SystemData.EncounterUnit[] encounter_units;
		public SystemData.ShopData[] shop_datas;
		/// <summary>
		/// The last list in the bulk section; the cursor is left just past its final record.
		/// </summary>
		public SystemData.PaymentShopData[] payment_shop;
	}

	// 初回接続API
	public struct app_initialize_data
	{
		/// <summary>
		/// Read with a 1-byte length prefix, so the span after the prefix is at most 255 bytes.
		/// </summary>
		public string uid;		
		/// <summary>
		/// A 2-byte value that sits between uid and the two URL strings in the byte stream.
		/// </summary>
		public short server_app_ver;		
		public string app_store_url;		
		public string ab_dl_url;
	}

	// お知らせ一覧取得
	public struct app_notice_data
	{
		public SystemData.Notice[] notice_datas;
	}

	// サーバー時間取得
	public struct app_server_time_data
	{
		/// <summary>
		/// A 4-byte int and the only field of its section, so the section spans 6 bytes including
		/// the leading short.
		/// </summary>
		public int server_time;
	}

	// タイムボーナス取得
	public struct app_time_bonus_data
	{
		public SystemData.TimeBonusData[] time_bonus;
	}

	// ユーザー情報取得
	public struct app_user_data
	{
		public UserData.User user;
	}

	// デッキ情報取得
	public struct app_user_deck_data
	{
		public UserData.DeckData user_deck;
	}

	// ユーザーインベントリ取得
	public struct app_user_item_data
	{
		public UserData.UserItem[] user_items;
	}

	// 管理兵士取得
	public struct app_user_job_data
	{
		public UserData.UserJobUnit[] user_job_units;
	}

	// ショップ購入履歴取得
	public struct app_user_shop_data
	{
		public UserData.UserShop[] user_shops;
	}

	// ステージ攻略状態取得
	public struct app_user_stage_data
	{
		public UserData.UserStage[] user_stages;
	}

	// 動画再生情報
	public struct app_user_tv_data
	{
		/// <summary>
		/// Two 4-byte ints with no count in front, read by get_app_user_tv.
		/// </summary>
		public SystemData.UserTvData user_tv;
	}

	// 獲得兵士取得
	public struct app_user_unit_data
	{
		public UserData.UserUnit[] user_units;
	}

	// ボスイベントステージ一覧取得
	public struct event_get_boss_event_data
	{
		public EventData.BossEventStage[] boss_event_stages;
	}

	// 報酬一覧取得
	public struct event_get_boss_event_reward_data
	{
		public EventData.PointEventReward[] point_event_reward;
	}

	// 自分以外のイベントポイント
	public struct event_get_event_point_data
	{
		public EventData.PointEventRanking[] point_event_ranking;
	}

	// 自分のイベントポイント
	public struct event_get_my_event_point_data
	{
		/// <summary>
		/// A single ranking record with the same layout as one element of the other players'
		/// ranking list, but with no count before it.
		/// </summary>
		public EventData.PointEventRanking my_point_event_ranking;
	}

	// ガチャ情報一覧取得
	public struct gacha_get_gacha_data
	{
		public SystemData.GachaData[] gacha_datas;
	}

	// ヘッダー情報
	public struct header_data
	{
		/// <summary>
		/// The header fields are read in declaration order: 14 fixed bytes (4+4+2+2+1+1), then two
		/// Unicode strings.
		/// </summary>
		public int app_version;
		public int server_time;
		public short ab_version;
		public short ab_size_mb;
		/// <summary>
		/// True only when the source byte is exactly 1.
		/// </summary>
		public bool data_move;
		/// <summary>
		/// Kept as the raw byte; no enum conversion or check is done here.
		/// </summary>
		public byte error;
		public string error_title;
		public string error_message;
	}

	// プレゼントボックスリスト取得
	public struct present_user_presents_data
	{
		public SystemData.PresentData[] user_presents;
	}	

	// ステージ進行建て取得
	public struct stage_stage_progress_data
	{
		/// <summary>
		/// Built by get_stage_stage_progress from fixed fields, four counted lists (one of them
		/// nested) and a trailing 1-byte flag.
		/// </summary>
		public UserData.UserStageProgress stage_progress;
	}
	#endregion

	
	#region Command Do

	//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
	// Read Data
	//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

	private static int pointer = 0 ;

	// 一時データ廃棄
	public static void Clean(){pointer = 0;}

	// バイナリのBOM対策(UTF-8 BOMわざわざ吐き出すとか勘弁してほしい)
	public static void SkipBom( byte[] buffer )
	{		
		// Each pass consumes one EF BB BF triple, so repeated marks are all skipped. The
		// short-circuit order stops at the first mismatching byte. Indexing is unchecked, so it
		// throws IndexOutOfRangeException when pointer is already at the end, or when a partial
		// mark (EF, or EF BB) runs to the end of the buffer.
		while(0xEF == buffer[pointer] && 0xBB == buffer[pointer+1] && 0xBF == buffer[pointer+2])
		{
			// Moving by exactly three leaves the cursor on the first byte after the mark, e.g.
			// from 0 to 3 for one BOM or to 6 for two.
			pointer+=3;
		}
	}

	// 広告バナー
	public static ad_pure_ad_banner_data get_ad_pure_ad_banner( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		// The struct starts with a null array field; the next statements read the count and
		// allocate it.
		ad_pure_ad_banner_data ret_data = new ad_pure_ad_banner_data();

		//バナー広告数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// The count is a 2-byte short widened to int; zero allocates an empty array and skips the
		// loop.
		ret_data.ad_banner_datas = new SystemData.PureAd[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.ad_banner_datas[i] = new SystemData.PureAd();
			// Each banner record is a 4-byte id, a 1-byte type, a Unicode title, then two strings
			// with 1-byte length prefixes.
			ret_data.ad_banner_datas[i].adId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			// The raw byte is cast straight to the enum; C# accepts values with no named member,
			// so no range check happens here.
			ret_data.ad_banner_datas[i].type = (GameClass.eAdType)buffer[pointer++];
			// ReadUnicode and the advance both read the same 2-byte prefix at the not-yet-moved
			// pointer. The prefix is a character count, so the span is count*2 bytes plus the
			// prefix; e.g. a 5-character title moves pointer by 12.
			ret_data.ad_banner_datas[i].title = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			// A 1-byte-length string advances by the prefix value plus the prefix byte itself;
			// e.g. a 20-byte path moves pointer by 21.
			ret_data.ad_banner_datas[i].imagePath = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);
			ret_data.ad_banner_datas[i].redirectUrl = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);
		}

		// pointer is left on the first byte after the last banner, ready for whatever section the
		// caller reads next.
		return ret_data;
	}

	// 広告ネイティブ（インタースティシャル）
	public static ad_pure_ad_interstitial_data get_ad_pure_ad_interstitial( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		ad_pure_ad_interstitial_data ret_data = new ad_pure_ad_interstitial_data();

		// No count comes before this record, so exactly one ad is read per call.
		ret_data.ad_data = new SystemData.PureAd();
		ret_data.ad_data.adId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.ad_data.type = (GameClass.eAdType)buffer[pointer++];
		// Same 2-byte character-count prefix rule as the banner titles: the cursor moves count*2+2
		// bytes.
		ret_data.ad_data.title = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		ret_data.ad_data.imagePath = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);
		// After this string the cursor is past the whole single-record section; the method returns
		// without reading more.
		ret_data.ad_data.redirectUrl = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);

		return ret_data;

	}

	// アセット獲得
	public static app_asset_data get_app_asset( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_asset_data ret_data = new app_asset_data();

		//取得数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// One element per asset; the nested item arrays are allocated inside the loop.
		ret_data.asset_result = new UserData.AssetData[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.asset_result[i] = new UserData.AssetData();
			// The fixed part of each asset record is 15 bytes: a 1-byte type, two 4-byte ints,
			// then three 2-byte shorts.
			ret_data.asset_result[i].type = (GameClass.eAssetType)buffer[pointer++];
			ret_data.asset_result[i].id = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.asset_result[i].num = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.asset_result[i].level = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.asset_result[i].newLevel = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.asset_result[i].addUserLevel = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

			// A nested count of 8-byte item pairs for this asset only. For one asset with two
			// items, the section spans 2+2+15+2+16 = 37 bytes, including the leading short.
			int count2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.asset_result[i].item = new UserData.UserItem[count2];
			for( int j = 0 ; j < count2 ; j++ ){
				ret_data.asset_result[i].item[j] = new UserData.UserItem();
				// Item id and amount are each 4 bytes, in that order, the same pair layout that
				// get_app_user_item uses.
				ret_data.asset_result[i].item[j].itemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
				ret_data.asset_result[i].item[j].amount = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			}

		}

		return ret_data;
	}	

	// ゲーム内データ一括取得
	public static app_get_all_data get_app_get_all( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_get_all_data ret_data = new app_get_all_data();
		
		//バージョン情報数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// The data_versinos list comes first; each element takes 3 bytes, so 4 entries cover 12
		// bytes after the count.
		ret_data.data_versinos = new SystemData.GameVersion[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.data_versinos[i] = new SystemData.GameVersion();
			// A single byte cast to SaveData.eServerDataType with no check that a named member
			// exists.
			ret_data.data_versinos[i].dataType = (SaveData.eServerDataType)buffer[pointer++];
			ret_data.data_versinos[i].dataVersion = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		}

		// The constant block follows the version list directly, with no count or marker, so any
		// change in layout on either side shifts every later field.
		ret_data.constant_param = new SystemData.ConstantParam();
		ret_data.constant_param.silverEggExchangeNum = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.constant_param.ponTicketItem = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.ponTicketSpareExchangeNum = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.constant_param.jobMaxExchangeItemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.redBoxOpenItemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.revivalNeedGoldEgg_A = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.revivalNeedGoldEgg_B = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.revivalNeedGoldEgg_C = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.brave_item_id_1 = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.brave_item_id_2 = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.brave_item_id_3 = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.constant_param.brave_item_id_4 = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		
		ret_data.ad_setting = new SystemData.AdSetting();
		// The ad settings follow the constant block with no separator; the first thirteen values
		// are 2-byte shorts.
		ret_data.ad_setting.bannerList = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.bannerPure = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.bannerNend = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.bannerImobile = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.bannerFive = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.pureBannerRotation = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.tvDayLimit = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.movieRateNend = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.movieRateMaio = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.movieRateTapjoy = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.movieRateFive = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.pureInterstitialRate = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.pureInterstitialCount = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// interstitialInterval is the only 4-byte field among the ad settings, so the cursor moves
		// 4 here rather than 2.
		ret_data.ad_setting.interstitialInterval = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.ad_setting.interstitialNend = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.interstitialImobile = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.ad_setting.interstitialFive = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Any byte other than 1, such as 0, 2 or 255, becomes false.
		ret_data.ad_setting.isOfferWallTapjoy = ((int)buffer[pointer++] == 1 ? true : false);

		//兵士base情報数
		int count2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Job unit records are 7 bytes each: a 4-byte id, a 2-byte rarity and a 1-byte job type.
		ret_data.job_unit_datas = new GameData.JobUnitData[count2];
		for( int i = 0 ; i < count2 ; i++ ){
			ret_data.job_unit_datas[i] = new GameData.JobUnitData();
			ret_data.job_unit_datas[i].jobUnitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.job_unit_datas[i].rarity = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.job_unit_datas[i].jobType = (GameClass.eJobType)buffer[pointer++];
		}

		//兵士base情報数
		int count3 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Unit records are 18 bytes each: a 4-byte id, three shorts for hp, attack and defence,
		// then 4-byte skill id and book number.
		ret_data.unit_datas = new GameData.UnitData[count3];
		for( int i = 0 ; i < count3 ; i++ ){
			ret_data.unit_datas[i] = new GameData.UnitData();
			ret_data.unit_datas[i].unitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.unit_datas[i].hp = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.unit_datas[i].attack = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.unit_datas[i].defence = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.unit_datas[i].skillId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.unit_datas[i].bookNumber = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}

		//アイテム情報数
		int count4 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Item records are 18 bytes each: a 4-byte id, two 1-byte category enums and three 4-byte
		// ints.
		ret_data.item_datas = new GameData.ItemData[count4];
		for( int i = 0 ; i < count4 ; i++ ){
			ret_data.item_datas[i] = new GameData.ItemData();
			ret_data.item_datas[i].itemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.item_datas[i].category = (GameClass.eItemCategory)buffer[pointer++];
			ret_data.item_datas[i].useCategory = (GameClass.eItemUseCategory)buffer[pointer++];
			ret_data.item_datas[i].effectValue = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.item_datas[i].effectValue2 = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.item_datas[i].maxUsing = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}

		//イベント情報数
		int count5 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Event records vary in length because each embeds a counted time table and two
		// 1-byte-length strings.
		ret_data.event_datas = new SystemData.EventData[count5];
		for( int i = 0 ; i < count5 ; i++ ){
			ret_data.event_datas[i] = new SystemData.EventData();
			ret_data.event_datas[i].eventId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.event_datas[i].category = (GameClass.eEventCategory)buffer[pointer++];
			// The start and end values are plain 4-byte ints, stored without conversion.
			ret_data.event_datas[i].startDate = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.event_datas[i].endDate = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;

			// Each event's own time table count comes after its fixed 13 bytes and before its
			// banner strings; zero gives an empty timeTable array.
			int count5_2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.event_datas[i].timeTable = new int[count5_2];
			for( int j = 0 ; j < count5_2 ; j++ ){
				ret_data.event_datas[i].timeTable[j] = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;	
			}

			ret_data.event_datas[i].bannerPath = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);
			// The banner type is a single byte that sits between the two banner strings, so the
			// two string reads are not adjacent.
			ret_data.event_datas[i].bannerType = (GameClass.eHomeBannerType)buffer[pointer++];
			ret_data.event_datas[i].bannerOpen = BinUtils.ReadString( buffer , pointer , false );pointer += (buffer[pointer] + 1);
		}

		//ステージデータ数
		int count6 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// The fixed part of each stage record is 30 bytes (shorts for world, area and needLevel,
		// ints for the rest), followed by its enemy id list.
		ret_data.stage_datas = new GameData.StageData[count6];
		for( int i = 0 ; i < count6 ; i++ ){
			ret_data.stage_datas[i] = new GameData.StageData();
			ret_data.stage_datas[i].worldId = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.stage_datas[i].areaId = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.stage_datas[i].chapterId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.stage_datas[i].stageId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.stage_datas[i].needLevel = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.stage_datas[i].clearOpenStageId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.stage_datas[i].eventId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.stage_datas[i].itemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.stage_datas[i].openUnixSec = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;

			// A per-stage count of 4-byte enemy ids; e.g. 3 ids consume 2+12 = 14 bytes.
			int count6_2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.stage_datas[i].enemyIds = new int[count6_2];
			for( int j = 0 ; j < count6_2 ; j++ ){
				ret_data.stage_datas[i].enemyIds[j] = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;	
			}
		}

		//敵データ数
		int count7 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Enemy records are 29 bytes each: two ints, two shorts, four ints, then the 1-byte isHide
		// flag.
		ret_data.enemy_datas = new GameData.EnemyData[count7];
		for( int i = 0 ; i < count7 ; i++ ){
			ret_data.enemy_datas[i] = new GameData.EnemyData();
			ret_data.enemy_datas[i].enemyId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.enemy_datas[i].unitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.enemy_datas[i].level = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.enemy_datas[i].rarity = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.enemy_datas[i].hp = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.enemy_datas[i].atk = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.enemy_datas[i].def = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.enemy_datas[i].dropGp = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			// isHide is true only for the byte value 1.
			ret_data.enemy_datas[i].isHide = ((int)buffer[pointer++] == 1 ? true : false);
		}

		//プレゼント達成条件一覧
		int count8 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Present condition records are a 2-byte id, a 1-byte type, a 2-byte amount, a 1-byte
		// content type, two 4-byte ints, a Unicode description and a 1-byte received flag.
		ret_data.presents_condition = new SystemData.PresentCondition[count8];
		for( int i = 0 ; i < count8 ; i++ ){
			ret_data.presents_condition[i] = new SystemData.PresentCondition();
			ret_data.presents_condition[i].id = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.presents_condition[i].type = (GameClass.eConditionPresentType)buffer[pointer++];
			ret_data.presents_condition[i].amount = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.presents_condition[i].contentType = (GameClass.eAssetType)buffer[pointer++];
			ret_data.presents_condition[i].contentId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.presents_condition[i].contentNum = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			// The description length varies, so the received flag's position depends on the 2-byte
			// character count read here.
			ret_data.presents_condition[i].description = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.presents_condition[i].isReceived = ((int)buffer[pointer++] == 1 ? true : false);
		}

		//図鑑データ
		int count9 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Encounter records hold only a 4-byte unit id, so n units take 4n bytes after the count.
		ret_data.encounter_units = new SystemData.EncounterUnit[count9];
		for( int i = 0 ; i < count9 ; i++ ){
			ret_data.encounter_units[i] = new SystemData.EncounterUnit();
			ret_data.encounter_units[i].unitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}

		//ショップ情報
		int count10 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Shop records mix two Unicode strings with fixed fields and end with a nested content
		// list.
		ret_data.shop_datas = new SystemData.ShopData[count10];
		for( int i = 0 ; i < count10 ; i++ ){
			ret_data.shop_datas[i] = new SystemData.ShopData();
			ret_data.shop_datas[i].id = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			// Title and description are consecutive Unicode strings, each prefixed by its own
			// 2-byte character count.
			ret_data.shop_datas[i].title = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.shop_datas[i].desc = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.shop_datas[i].paymentType = (GameClass.eAssetType)buffer[pointer++];
			ret_data.shop_datas[i].paymentId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.shop_datas[i].price = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.shop_datas[i].limit = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			// purchaseOnly is true only for the byte value 1.
			ret_data.shop_datas[i].purchaseOnly = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.shop_datas[i].eventId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.shop_datas[i].setItemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;

			// count2, last set for the job unit list, is reused here for each shop's content
			// count; the job loop has already finished, so overwriting it changes nothing already
			// read.
			count2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.shop_datas[i].content = new SystemData.ShopContentData[count2];
			for( int j = 0 ; j < count2 ; j++ ){
				ret_data.shop_datas[i].content[j] = new SystemData.ShopContentData();
				// Each content entry is 9 bytes: a 1-byte asset type and two 4-byte ints.
				ret_data.shop_datas[i].content[j].contentType = (GameClass.eAssetType)buffer[pointer++];
				ret_data.shop_datas[i].content[j].contentId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
				ret_data.shop_datas[i].content[j].contentNum = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;

			}
		}

		//ゴールド卵購入情報
		int count11 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Payment shop records start with a Unicode product id, then three 4-byte ints, then two
		// Unicode strings.
		ret_data.payment_shop = new SystemData.PaymentShopData[count11];
		for( int i = 0 ; i < count11 ; i++ ){
			ret_data.payment_shop[i] = new SystemData.PaymentShopData();
			ret_data.payment_shop[i].productId = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.payment_shop[i].price = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.payment_shop[i].gold_egg_num = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.payment_shop[i].bonus_gold_egg_num = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.payment_shop[i].name = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.payment_shop[i].description = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		}
		// The cursor now sits past the whole bulk section; the method reads nothing further.
		return ret_data;
	}

	// 初回接続API
	public static app_initialize_data get_app_initialize( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_initialize_data ret_data = new app_initialize_data();
		// uid uses a 1-byte length prefix, unlike the Unicode fields elsewhere, so it advances by
		// the prefix value plus one.
		ret_data.uid = BinUtils.ReadString( buffer , pointer , false );	pointer += (buffer[pointer] + 1);
		ret_data.server_app_ver = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Both URLs use the same 1-byte-prefixed form; e.g. a 40-byte URL moves pointer by 41.
		ret_data.app_store_url = BinUtils.ReadString( buffer , pointer , false );	pointer += (buffer[pointer] + 1);
		ret_data.ab_dl_url = BinUtils.ReadString( buffer , pointer , false );	pointer += (buffer[pointer] + 1);

		return ret_data;
	}

	// お知らせ一覧取得
	public static app_notice_data get_app_notice( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_notice_data ret_data = new app_notice_data();

		//お知らせ数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Notice records are three 4-byte ints and a 2-byte priority, then three Unicode strings
		// for view date, title and description.
		ret_data.notice_datas = new SystemData.Notice[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.notice_datas[i] = new SystemData.Notice();
			ret_data.notice_datas[i].noticeId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.notice_datas[i].startTime = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.notice_datas[i].endTime = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.notice_datas[i].priority = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			// viewDate is read as a Unicode string, not as a number, so it keeps whatever text the
			// server sent.
			ret_data.notice_datas[i].viewDate = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.notice_datas[i].title = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.notice_datas[i].desc = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		}
		
		return ret_data;
	}

	// サーバー時間取得
	public static app_server_time_data get_app_server_time( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_server_time_data ret_data = new app_server_time_data();
		// The value is taken as-is from 4 bytes; no conversion to a date type is done here.
		ret_data.server_time  = (int)BinUtils.ReadInt( buffer , pointer );	pointer += 4;
		return ret_data;
	}

	// タイムボーナス取得
	public static app_time_bonus_data get_app_time_bonus( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_time_bonus_data ret_data = new app_time_bonus_data();

		//タイムボーナス数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Time bonus records are 14 bytes each: two 1-byte enums followed by three 4-byte ints.
		ret_data.time_bonus = new SystemData.TimeBonusData[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.time_bonus[i] = new SystemData.TimeBonusData();
			ret_data.time_bonus[i].type = (GameClass.eTimeType)buffer[pointer++];
			ret_data.time_bonus[i].contentType = (GameClass.eAssetType)buffer[pointer++];
			ret_data.time_bonus[i].contentId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.time_bonus[i].contentNum = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.time_bonus[i].updateTime = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}
		return ret_data;
	}

	// ユーザー情報取得
	public static app_user_data get_app_user( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_data ret_data = new app_user_data();
		// User data has no count: exactly one user record follows the leading short.
		ret_data.user = new UserData.User();
		// The nickname comes first, so every later user field's offset depends on its 2-byte
		// character count.
		ret_data.user.nickName = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		// Level is a single byte, so only 0 to 255 can arrive here, while levels elsewhere in this
		// reader are 2-byte shorts.
		ret_data.user.level = (int)buffer[pointer++];
		ret_data.user.gp = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		// The three egg counts are 2-byte values narrowed back to short after ReadShort.
		ret_data.user.goldEgg = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.user.freeGoldEgg = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.user.silverEgg = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Stored as a Unicode string with the same count*2+2 advance as the other Unicode fields.
		ret_data.user.password = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		// userCode switches to the 1-byte length prefix form, unlike the Unicode password just
		// before it.
		ret_data.user.userCode = BinUtils.ReadString( buffer , pointer , false );	pointer += (buffer[pointer] + 1);

		return ret_data;
	}

	// デッキ情報取得
	public static app_user_deck_data get_app_user_deck( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_deck_data ret_data = new app_user_deck_data();
		ret_data.user_deck = new UserData.DeckData();

		// The job id comes first, then a counted list of 4-byte unit ids; an empty list still
		// yields a zero-length array.
		ret_data.user_deck.jobId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;

		int count4 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		ret_data.user_deck.unitIds = new int[count4];
		for( int i = 0 ; i < count4 ; i++ ){					
			ret_data.user_deck.unitIds[i] = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		}
		return ret_data;
	}	

	// ユーザーインベントリ取得
	public static app_user_item_data get_app_user_item( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_item_data ret_data = new app_user_item_data();
		
		//アイテム数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Inventory records are 8 bytes each: item id and amount as 4-byte ints.
		ret_data.user_items = new UserData.UserItem[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.user_items[i] = new UserData.UserItem();
			ret_data.user_items[i].itemId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.user_items[i].amount = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}
		
		return ret_data;
	}

	// 管理兵士取得
	public static app_user_job_data get_app_user_job( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_job_data ret_data = new app_user_job_data();

		//管理兵士数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Job unit records are 6 bytes each: a 4-byte id and a 2-byte level.
		ret_data.user_job_units = new UserData.UserJobUnit[count];
		for( int i = 0 ; i < count ; i++ ){		
			ret_data.user_job_units[i] = new UserData.UserJobUnit();
			ret_data.user_job_units[i].jobUnitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.user_job_units[i].level = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		}
		
		return ret_data;
	}

	// ショップ購入履歴取得
	public static app_user_shop_data get_app_user_shop( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_shop_data ret_data = new app_user_shop_data();

		//ショップ購入履歴数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Purchase history records are 8 bytes each: shop id and purchase count as 4-byte ints.
		ret_data.user_shops = new UserData.UserShop[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.user_shops[i] = new UserData.UserShop();
			ret_data.user_shops[i].shopId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.user_shops[i].purchaseCount = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}
		
		return ret_data;
	}

	// ステージ攻略状態取得
	public static app_user_stage_data get_app_user_stage( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_stage_data ret_data = new app_user_stage_data();

		//攻略済みステージ数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Stage state records are 5 bytes each: a 4-byte stage id and a 1-byte clear-state enum.
		ret_data.user_stages = new UserData.UserStage[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.user_stages[i] = new UserData.UserStage();
			ret_data.user_stages[i].stageId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
			ret_data.user_stages[i].state = (GameClass.eStageClearState)buffer[pointer++];
		}
		
		return ret_data;
	}

	// 動画再生情報
	public static app_user_tv_data get_app_user_tv( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_tv_data ret_data = new app_user_tv_data();

		// Two 4-byte ints with no count, so this section spans exactly 10 bytes including the
		// leading short.
		ret_data.user_tv = new SystemData.UserTvData();
		ret_data.user_tv.playCount = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.user_tv.updateSec = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		
		return ret_data;
	}

	// 獲得兵士取得
	public static app_user_unit_data get_app_user_unit( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		app_user_unit_data ret_data = new app_user_unit_data();

		//獲得兵士数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Unit records hold only a 4-byte unit id.
		ret_data.user_units = new UserData.UserUnit[count];
		for( int i = 0 ; i < count ; i++ ){		
			ret_data.user_units[i] = new UserData.UserUnit();
			ret_data.user_units[i].unitId = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		}
		
		return ret_data;
	}

	// ガチャ情報一覧取得
	public static gacha_get_gacha_data get_gacha_get_gacha( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		gacha_get_gacha_data ret_data = new gacha_get_gacha_data();

		//ガチャ情報数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Gacha records are a 4-byte id, a Unicode name, a 1-byte type, a 4-byte event id, three
		// shorts for prices and draw count, two 4-byte ints, then two shorts for today's draw
		// count and the daily maximum.
		ret_data.gacha_datas = new SystemData.GachaData[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.gacha_datas[i] = new SystemData.GachaData();
			ret_data.gacha_datas[i].gachaId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			// Because the name comes before the type byte, every later gacha field's offset
			// depends on this string's length.
			ret_data.gacha_datas[i].gachaName = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.gacha_datas[i].gachaType = (GameClass.eGatchaType)buffer[pointer++];
			ret_data.gacha_datas[i].eventId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.gacha_datas[i].singlePrice = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.gacha_datas[i].multiplePrice = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.gacha_datas[i].multipleDrawNum = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.gacha_datas[i].nextMovieTime = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.gacha_datas[i].lastGpDrawDate = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.gacha_datas[i].toDayGpDrawCount = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.gacha_datas[i].oneDayGpDrawMax = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		}
		
		return ret_data;
	}

	// プレゼントボックスリスト取得
	public static present_user_presents_data get_present_user_presents( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		present_user_presents_data ret_data = new present_user_presents_data();

		//プレゼント数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Present records are a 4-byte id, a 1-byte content type, two 4-byte ints, then two
		// Unicode strings.
		ret_data.user_presents = new SystemData.PresentData[count];
		for( int i = 0 ; i < count ; i++ ){
			ret_data.user_presents[i] = new SystemData.PresentData();
			ret_data.user_presents[i].userPresentId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.user_presents[i].contentType = (GameClass.eAssetType)buffer[pointer++];
			ret_data.user_presents[i].contentId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.user_presents[i].contentNum = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			// delete_date is read as Unicode text rather than as an int, unlike the time fields in
			// other sections.
			ret_data.user_presents[i].delete_date = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.user_presents[i].description = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		}
		
		return ret_data;
	}

	// ステージ進行建て取得
	public static stage_stage_progress_data get_stage_stage_progress( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		stage_stage_progress_data ret_data = new stage_stage_progress_data();
		// Five fixed fields come first: four 4-byte ints and a 2-byte shield value, 18 bytes in
		// total.
		ret_data.stage_progress = new UserData.UserStageProgress();
		ret_data.stage_progress.numberOfStep = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.stage_progress.stageId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.stage_progress.playerHp = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.stage_progress.enemyHp = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.stage_progress.shieldHp = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		int count4 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Skill point entries each hold a 4-byte unit id and a nested counted list of 4-byte
		// points.
		ret_data.stage_progress.skillPoints = new UserData.UnitSkillPoints[count4];
		for( int i = 0 ; i < count4 ; i++ ){					
			ret_data.stage_progress.skillPoints[i] = new UserData.UnitSkillPoints();
			ret_data.stage_progress.skillPoints[i].unit_id = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;

			// The inner count belongs to the current unit only; e.g. 3 points consume 2+12 = 14
			// bytes before the next unit id.
			int count4_2 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
			ret_data.stage_progress.skillPoints[i].points = new int[count4_2];
			for( int j = 0 ; j < count4_2 ; j++ ){					
				ret_data.stage_progress.skillPoints[i].points[j] = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			}
		}

		int count5 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Enemy entries are 9 bytes each: a 4-byte id, two 1-byte flags, a 2-byte drop value and a
		// 1-byte state.
		ret_data.stage_progress.enemyData = new UserData.StageEnemy[count5];
		for( int i = 0 ; i < count5 ; i++ ){					
			ret_data.stage_progress.enemyData[i] = new UserData.StageEnemy();
			ret_data.stage_progress.enemyData[i].enemyId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.stage_progress.enemyData[i].isBoss = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.stage_progress.enemyData[i].isScout = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.stage_progress.enemyData[i].dropGp = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.stage_progress.enemyData[i].enemyState = (GameClass.eEnemyStateType)buffer[pointer++];
		}

		int count6 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// addEnemyData uses the same 9-byte layout as enemyData but has its own count, read right
		// after the first enemy list.
		ret_data.stage_progress.addEnemyData = new UserData.StageEnemy[count6];
		for( int i = 0 ; i < count6 ; i++ ){					
			ret_data.stage_progress.addEnemyData[i] = new UserData.StageEnemy();
			ret_data.stage_progress.addEnemyData[i].enemyId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.stage_progress.addEnemyData[i].isBoss = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.stage_progress.addEnemyData[i].isScout = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.stage_progress.addEnemyData[i].dropGp = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.stage_progress.addEnemyData[i].enemyState = (GameClass.eEnemyStateType)buffer[pointer++];
		}

		int count7 = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Field box entries are 6 bytes each: a 4-byte id, a 1-byte type and a 1-byte openable
		// flag.
		ret_data.stage_progress.fieldBox = new UserData.StageBox[count7];
		for( int i = 0 ; i < count7 ; i++ ){					
			ret_data.stage_progress.fieldBox[i] = new UserData.StageBox();
			ret_data.stage_progress.fieldBox[i].boxId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.stage_progress.fieldBox[i].type = (GameClass.eStageBoxType)buffer[pointer++];
			ret_data.stage_progress.fieldBox[i].isCanOpen = ((int)buffer[pointer++] == 1 ? true : false);
		}
		
		// A single trailing flag after all four lists, true only for the byte value 1.
		ret_data.stage_progress.isFirstStage = ((int)buffer[pointer++] == 1 ? true : false);
		
		return ret_data;
	}

	// ボスイベントステージ一覧取得
	public static event_get_boss_event_data get_event_get_boss_event( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		event_get_boss_event_data ret_data = new event_get_boss_event_data();

		//ボスイベント数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Boss event records embed one enemy in the same 9-byte StageEnemy layout that the stage
		// progress lists use.
		ret_data.boss_event_stages = new EventData.BossEventStage[count];
		for( int i = 0 ; i < count ; i++ ){					
			ret_data.boss_event_stages[i] = new EventData.BossEventStage();
			ret_data.boss_event_stages[i].bossEventId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.boss_event_stages[i].bossType = (GameClass.eBossEventType)buffer[pointer++];
			// The stage name sits between the type byte and the event id, so its length shifts
			// every field after it.
			ret_data.boss_event_stages[i].stageName = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.boss_event_stages[i].eventId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.boss_event_stages[i].point = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.boss_event_stages[i].recommendLevel = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			// The embedded enemy has no count in front: exactly one follows each boss stage's
			// fixed fields.
			ret_data.boss_event_stages[i].enemy = new UserData.StageEnemy();
			ret_data.boss_event_stages[i].enemy.enemyId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.boss_event_stages[i].enemy.isBoss = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.boss_event_stages[i].enemy.isScout = ((int)buffer[pointer++] == 1 ? true : false);
			ret_data.boss_event_stages[i].enemy.dropGp = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
			ret_data.boss_event_stages[i].enemy.enemyState = (GameClass.eEnemyStateType)buffer[pointer++];
		}
		
		return ret_data;
	}

	// 報酬一覧取得
	public static event_get_boss_event_reward_data get_event_get_boss_event_reward( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		event_get_boss_event_reward_data ret_data = new event_get_boss_event_reward_data();

		//報酬データ数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Reward records are 18 bytes each: a 1-byte reward type, two 4-byte bounds, a 1-byte
		// asset type, then 4-byte id and amount.
		ret_data.point_event_reward = new EventData.PointEventReward[count];
		for( int i = 0 ; i < count ; i++ ){					
			ret_data.point_event_reward[i] = new EventData.PointEventReward();
			ret_data.point_event_reward[i].rewardTtype = (GameClass.eBossEventRewardType)buffer[pointer++];
			ret_data.point_event_reward[i].needParamMin = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.point_event_reward[i].needParamMax = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.point_event_reward[i].type = (GameClass.eAssetType)buffer[pointer++];
			ret_data.point_event_reward[i].id = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.point_event_reward[i].num = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		}
		
		return ret_data;
	}

	// 自分以外のイベントポイント
	public static event_get_event_point_data get_event_get_event_point( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		event_get_event_point_data ret_data = new event_get_event_point_data();

		//ランキングデータ数
		int count = (int)BinUtils.ReadShort( buffer , pointer );pointer += 2;
		// Ranking records are a Unicode user name followed by three 4-byte ints: main job id, rank
		// and points.
		ret_data.point_event_ranking = new EventData.PointEventRanking[count];
		for( int i = 0 ; i < count ; i++ ){					
			ret_data.point_event_ranking[i] = new EventData.PointEventRanking();
			ret_data.point_event_ranking[i].userName = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
			ret_data.point_event_ranking[i].mainJobId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.point_event_ranking[i].ranking = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
			ret_data.point_event_ranking[i].point = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		}
		
		return ret_data;
	}	

	// 自分のイベントポイント
	public static event_get_my_event_point_data get_event_get_my_event_point( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		event_get_my_event_point_data ret_data = new event_get_my_event_point_data();

		// The same layout as one ranking list element, with no count, so exactly one record is
		// read.
		ret_data.my_point_event_ranking = new EventData.PointEventRanking();
		ret_data.my_point_event_ranking.userName = BinUtils.ReadUnicode( buffer , pointer );pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		ret_data.my_point_event_ranking.mainJobId = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.my_point_event_ranking.ranking = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		ret_data.my_point_event_ranking.point = (int)BinUtils.ReadInt( buffer , pointer ); pointer += 4;
		
		return ret_data;
	}	
	
	// ヘッダー情報
	public static header_data get_header( byte[] buffer )
	{
		//コマンド数
		short command_length = (short)BinUtils.ReadShort( buffer , pointer );pointer += 2;

		header_data ret_data = new header_data();
		// app_version is read as a 4-byte int here, while app_initialize_data carries its server
		// version as a 2-byte short.
		ret_data.app_version = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.server_time = (int)BinUtils.ReadInt( buffer , pointer );pointer += 4;
		ret_data.ab_version = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
		ret_data.ab_size_mb = (short)BinUtils.ReadShort( buffer , pointer ); pointer += 2;
		// data_move is true only for the byte value 1.
		ret_data.data_move = ((int)buffer[pointer++] == 1 ? true : false);
		// The error byte is stored raw; the two strings after it are always read, whatever its
		// value.
		ret_data.error = buffer[pointer++];
		// The title and message are consecutive Unicode strings, each moving the cursor by its
		// character count*2+2.
		ret_data.error_title = BinUtils.ReadUnicode( buffer , pointer ); pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		ret_data.error_message = BinUtils.ReadUnicode( buffer , pointer ); pointer += ( BinUtils.ReadShort( buffer , pointer ) * 2 + 2);
		return ret_data;
	}
	#endregion
}
