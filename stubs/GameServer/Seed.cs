// Stand-in for the game's server: the shape of seed.json, the data file the server's state starts from.
// Names are snake_case in the file, enums are written by name. Times in the file are offsets in days
// from the moment the server starts, so that events, notices and presents are live whenever it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServerStandIn
{
	public sealed class Seed
	{
		public int app_version = 100;
		public int ab_version;
		public int ab_size_mb;
		public string app_store_url = string.Empty;
		public string ab_dl_url = string.Empty;
		// version of every master table (get_all sends a table when the client's version differs)
		public int data_version = 1;
		// user level = sum of the job levels, capped here; a job stops at job_max_level
		public int job_max_level = 5;
		public SeedConstantParam constant_param = new SeedConstantParam();
		public SeedAdSetting ad_setting = new SeedAdSetting();
		public SeedPlayer player = new SeedPlayer();
		public List<SeedJob> jobs = new List<SeedJob>();
		public List<SeedUnit> units = new List<SeedUnit>();
		public List<SeedItem> items = new List<SeedItem>();
		public List<SeedStage> stages = new List<SeedStage>();
		public List<SeedEnemy> enemies = new List<SeedEnemy>();
		public List<SeedEvent> events = new List<SeedEvent>();
		public SeedBossEvent boss_event = new SeedBossEvent();
		public List<SeedPresentCondition> present_conditions = new List<SeedPresentCondition>();
		public List<SeedShop> shop = new List<SeedShop>();
		public List<SeedPaymentShop> payment_shop = new List<SeedPaymentShop>();
		public List<SeedGacha> gachas = new List<SeedGacha>();
		public List<SeedNotice> notices = new List<SeedNotice>();
		public List<SeedPresent> presents = new List<SeedPresent>();
		public List<SeedTimeBonus> time_bonus = new List<SeedTimeBonus>();
		public List<SeedWeightedAsset> tv_rewards = new List<SeedWeightedAsset>();
		// what a roulette happening ("？") gives
		public List<SeedWeightedAsset> happening_rewards = new List<SeedWeightedAsset>();
		public List<SeedPureAd> ad_banners = new List<SeedPureAd>();
		public SeedPureAd ad_interstitial;
		public SeedRevival revival = new SeedRevival();

		public static readonly JsonSerializerOptions JsonOptions = CreateJsonOptions();

		private static JsonSerializerOptions CreateJsonOptions()
		{
			JsonSerializerOptions options = new JsonSerializerOptions();
			options.IncludeFields = true;
			options.ReadCommentHandling = JsonCommentHandling.Skip;
			options.AllowTrailingCommas = true;
			options.Converters.Add(new JsonStringEnumConverter());
			return options;
		}

		public static Seed Load(string _path)
		{
			string json = File.ReadAllText(_path);
			Seed seed = JsonSerializer.Deserialize<Seed>(json, JsonOptions);
			if (seed == null)
			{
				throw new InvalidDataException("empty seed: " + _path);
			}
			return seed;
		}
	}

	public sealed class SeedConstantParam
	{
		public int silver_egg_exchange_num;
		public int pon_ticket_item;
		public int pon_ticket_spare_exchange_num;
		public int job_max_exchange_item_id;
		public int red_box_open_item_id;
		public int revival_need_gold_egg_a;
		public int revival_need_gold_egg_b;
		public int revival_need_gold_egg_c;
		public int brave_item_id_1;
		public int brave_item_id_2;
		public int brave_item_id_3;
		public int brave_item_id_4;
	}

	public sealed class SeedAdSetting
	{
		public int banner_list;
		public int banner_pure;
		public int banner_nend;
		public int banner_imobile;
		public int banner_five;
		public int pure_banner_rotation;
		public int tv_day_limit;
		public int movie_rate_nend;
		public int movie_rate_maio;
		public int movie_rate_tapjoy;
		public int movie_rate_five;
		public int pure_interstitial_rate;
		public int pure_interstitial_count;
		public int interstitial_interval;
		public int interstitial_nend;
		public int interstitial_imobile;
		public int interstitial_five;
		public bool is_offer_wall_tapjoy;
	}

	public sealed class SeedPlayer
	{
		public string uid = string.Empty;
		public string user_code = string.Empty;
		public string nick_name = string.Empty;
		public string password = string.Empty;
		public int gp;
		public int gold_egg;
		public int free_gold_egg;
		public int silver_egg;
		public List<SeedUserJob> jobs = new List<SeedUserJob>();
		public List<int> units = new List<int>();
		public List<SeedUserItem> items = new List<SeedUserItem>();
		public List<SeedUserStage> stages = new List<SeedUserStage>();
		public List<int> encounter_units = new List<int>();
		public SeedDeck deck = new SeedDeck();
		public int event_point;
	}

	public sealed class SeedUserJob
	{
		public int id;
		public int level = 1;
	}

	public sealed class SeedUserItem
	{
		public int id;
		public int amount;
	}

	public sealed class SeedUserStage
	{
		public int id;
		public StageClearState state = StageClearState.New;
	}

	public sealed class SeedDeck
	{
		public int job_id;
		public List<int> unit_ids = new List<int>();
	}

	public sealed class SeedJob
	{
		public int id;
		public int rarity;
		public JobType type = JobType.Normal;
	}

	public sealed class SeedUnit
	{
		public int id;
		public int hp;
		public int attack;
		public int defence;
		public int skill_id;
		public int book_number;
	}

	public sealed class SeedItem
	{
		public int id;
		public ItemCategory category;
		public ItemUseCategory use_category;
		public int effect_value;
		public int effect_value2;
		public int max_using;
	}

	public sealed class SeedStage
	{
		public int world_id;
		public int area_id;
		public int chapter_id;
		public int id;
		public int need_level;
		public int clear_open_stage_id;
		public int event_id;
		// a stage with an item id is entered by spending one of that item (a map)
		public int item_id;
		public int open_days_offset;
		public List<int> enemy_ids = new List<int>();
		// enemy ids among enemy_ids that are bosses (none given: the last one)
		public List<int> boss_enemy_ids;
		public List<SeedBox> boxes = new List<SeedBox>();
		// granted on the first clear; items, as finish_stage answers with the user's stages and items alone
		public List<SeedAsset> first_clear_rewards = new List<SeedAsset>();
		// granted on every clear
		public List<SeedAsset> clear_rewards = new List<SeedAsset>();
		// event points for clearing the stage (stages with an event id)
		public int event_point;
	}

	public sealed class SeedBox
	{
		public int id;
		public StageBoxType type = StageBoxType.WoodBox;
		public List<SeedAsset> contents = new List<SeedAsset>();
	}

	public sealed class SeedEnemy
	{
		public int id;
		public int unit_id;
		public int level;
		public int rarity;
		public int hp;
		public int atk;
		public int def;
		public int drop_gp;
		public bool is_hide;
		public bool can_scout = true;
	}

	public class SeedAsset
	{
		public AssetType type;
		public int id;
		public int num = 1;
	}

	public sealed class SeedWeightedAsset : SeedAsset
	{
		public int weight = 1;
	}

	public sealed class SeedEvent
	{
		public int id;
		public EventCategory category;
		public double start_days = -1;
		public double end_days = 30;
		public List<int> time_table = new List<int>();
		public string banner_path = string.Empty;
		public HomeBannerType banner_type;
		public string banner_open = string.Empty;
	}

	public sealed class SeedBossEvent
	{
		public int event_id;
		public List<SeedBossStage> stages = new List<SeedBossStage>();
		public List<SeedBossReward> rewards = new List<SeedBossReward>();
		// the other players on the ranking
		public List<SeedRanker> ranking = new List<SeedRanker>();
	}

	public sealed class SeedBossStage
	{
		public int id;
		public BossEventType boss_type;
		public string stage_name = string.Empty;
		public int point;
		public int recommend_level;
		public int enemy_id;
	}

	public sealed class SeedBossReward
	{
		public BossEventRewardType reward_type = BossEventRewardType.Point;
		public int need_min;
		public int need_max;
		public AssetType type;
		public int id;
		public int num = 1;
	}

	public sealed class SeedRanker
	{
		public string user_name = string.Empty;
		public int main_job_id;
		public int point;
	}

	public sealed class SeedPresentCondition
	{
		public int id;
		public ConditionPresentType type;
		public int amount;
		public SeedAsset content = new SeedAsset();
		public string description = string.Empty;
	}

	public sealed class SeedShop
	{
		public int id;
		public string title = string.Empty;
		public string desc = string.Empty;
		public AssetType payment_type = AssetType.GoldEgg;
		public int payment_id;
		public int price;
		public int limit;
		public bool purchase_only;
		public int event_id;
		public int set_item_id;
		public List<SeedAsset> content = new List<SeedAsset>();
	}

	public sealed class SeedPaymentShop
	{
		public string product_id = string.Empty;
		public int price;
		public int gold_egg_num;
		public int bonus_gold_egg_num;
		public string name = string.Empty;
		public string description = string.Empty;
	}

	public sealed class SeedGacha
	{
		public int id;
		public string name = string.Empty;
		public GachaType type;
		public int event_id;
		public int single_price;
		public int multiple_price;
		public int multiple_draw_num = 10;
		// GP gachas: draws a day
		public int one_day_gp_draw_max;
		// a free draw after a movie ad, once per this many seconds (0: no movie draw)
		public int movie_interval_sec;
		public List<SeedWeightedAsset> pool = new List<SeedWeightedAsset>();
	}

	public sealed class SeedNotice
	{
		public int id;
		public double start_days = -1;
		public double end_days = 30;
		public int priority;
		public string view_date = string.Empty;
		public string title = string.Empty;
		public string desc = string.Empty;
	}

	public sealed class SeedPresent
	{
		public int id;
		public AssetType type;
		public int content_id;
		public int num = 1;
		public double delete_days = 30;
		public string description = string.Empty;
	}

	public sealed class SeedTimeBonus
	{
		public TimeType type;
		public AssetType content_type;
		public int content_id;
		public int num = 1;
		// after a bonus is taken it comes back this many seconds later
		public int interval_sec = 86400;
	}

	public sealed class SeedPureAd
	{
		public int id;
		public int type;
		public string title = string.Empty;
		public string image_path = string.Empty;
		public string redirect_url = string.Empty;
	}

	// HP (in 1/10000) that each revival plan gives back: the game revives to half with plan A, to full with B and C
	public sealed class SeedRevival
	{
		public int plan_a_hp = 5000;
		public int plan_b_hp = StageProgress.FULL;
		public int plan_c_hp = StageProgress.FULL;
	}
}
