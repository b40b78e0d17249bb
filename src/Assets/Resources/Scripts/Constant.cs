/*
 * Holds the game's shared constants: HP colours and ratios, resource folders with sprite and
 * prefab name templates, text lookup keys, and the tables that set up the scout circle animation.
 * The helper methods fill those templates with numeric IDs. Most IDs are zero-padded to nine
 * digits, and rarity and job-type values below 1 are raised to 1. ScoutCircleData splits a total
 * of 10000 into success, item and fail shares. GetDefaultScoutData and GetTutorialScoutData read
 * the shared static entries but return copies, so callers can adjust them without changing the
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameDataWarehouse
{
	/// <summary>
	/// Share values for one scout circle, in parts of 10000. Success and item shares are stored,
	/// and the fail share is whatever remains after both.
	/// </summary>
	public class ScoutCircleData
	{
		/// <summary>
		/// Seconds for one loop of the circle. The default tables use shorter loops for higher
		/// level-difference keys, from 0.36 at keys 10 and 9 to 0.90 at key 0 and below.
		/// </summary>
		public float onceLoopSec = 1.0f;
		public int successSplit = 1;
		public int sumSuccess = 0;
		public int itemSplit = 1;
		public int sumItem = 0;
		public int failSplit = 1;

		/// <summary>
		/// Extra shares added on top of sumSuccess and sumItem in resultSuccess and resultItem. No
		/// table entry sets them, so they start at 0 until a caller changes them.
		/// </summary>
		public int addSuccess = 0;
		public int addItem = 0;

		public ScoutCircleData ()
		{}

		/// <summary>
		/// Copies every field. A null source returns early and leaves the defaults: 1.0-second
		/// loop, splits of 1 and all sums at 0.
		/// </summary>
		public ScoutCircleData (ScoutCircleData _data)
		{
			if( _data == null ) { return; }

			onceLoopSec = _data.onceLoopSec;
			successSplit = _data.successSplit;
			sumSuccess = _data.sumSuccess;
			itemSplit = _data.itemSplit;
			sumItem = _data.sumItem;
			failSplit = _data.failSplit;
			addSuccess = _data.addSuccess;
			addItem = _data.addItem;
		}

		public int resultSuccess{
			get{ return sumSuccess + addSuccess; }
		}

		public int resultItem{
			get{ return sumItem + addItem; }
		}

		public int fail{
			// The fail share from the base sums only, clamped to 0..10000. For key 10 it is 10000
			// - 1389 - 1389 = 7222. For the tutorial data it is 10000 - 2000 - 8000 = 0, and sums
			// above 10000 also clamp to 0.
			get{ return Mathf.Clamp (10000 - sumItem - sumSuccess, 0, 10000); }
		}

		public int resultFail{
			// Same as fail but uses the sums plus the add values. For example, addItem = 500 on
			// key 10 gives 10000 - 1889 - 1389 = 6722.
			get{ return Mathf.Clamp (10000 - resultItem - resultSuccess, 0, 10000); }
		}

		public override string ToString ()
		{
			return string.Format ("OnceLoopSec: {0}, SuccessSplit: {1}, SumSuccess: {2}, ItemSplit: {3}, SumItem: {4}, FailSplit: {5}" +
								", AddSuccess: {6}, AddItem: {7}, resultSuccess: {8}, resultItem: {9}, fail: {10}, resultFail: {11}",
				onceLoopSec, successSplit, sumSuccess, itemSplit, sumItem, failSplit,
				addSuccess, addItem, resultSuccess, resultItem, fail, resultFail );
		}
	}
		
	// パーティーHPのHPが大きいとみなされるしきい値
	public static readonly Color PARTY_HP_BIG = new Color32( 63, 251, 223, 255 );
	// パーティーHPのHPが中くらいとみなされるしきい値
	public static readonly Color PARTY_HP_HALF = new Color32( 255, 248, 0, 255 );
	// パーティーHPのHPが少ないとみなされるしきい値
	public static readonly Color PARTY_HP_MIN = new Color32( 248, 24, 24, 255 );
	public static readonly float PARTY_BIG_HP_LINE = 0.6f;
	public static readonly float PARTY_WARNING_HP_LINE = 0.1f;

	// レベルテキスト
	public static readonly string LEVEL_TEMPLATE = "Lv : {0}";

	// 敵のスプライト格納パス
	public static readonly string ENEMY_SPRITE_PATH = "image/enemy/enemy_{0:000000000}";
	// 敵のオーバーライトアニメーションパス
	public static readonly string ENEMY_ANIMATION_OVERRIDE_PATH = "Animations/Enemy";
	// フィールドのTipのスプライト格納パス
	public static readonly string MAP_TIP_IMAGE_PATH = "image/tip";
	// フィールドのNPCオブジェクトのパス
	public static readonly string MAP_NPC_OBJECT_PATH = "Prefabs/FieldObject/Npc";

	// ゲーム内のタッチパネルフリック感度
	public static readonly float MENU_FLICK_LENGTH = 80.0f;

	// ボイスパス
	public static readonly string VOICE_PATH = "voice";

	// アイテムのアイコンパス
	public static readonly string ITEM_SPRITE_PATH = "image/item";
	/// <summary>
	/// The {0:000000000} format pads to nine digits, so ID 42 becomes item_000000042; the other
	/// nine-digit templates behave the same way.
	/// </summary>
	public static readonly string ITEM_SPRITE_NAME_TEMPLATE = "item_{0:000000000}";
	// ユニットのパス
	public static readonly string UNIT_SPRITE_PATH_TEMPLATE = "image/unit/unit_{0:000000000}";
	public static readonly string UNIT_SPRITE_NAME_TEMPLATE = "unit_{0:000000000}";
	// ユニットアイコンのパス
	public static readonly string UNIT_ICON_SPRITE_PATH = "image/icon/unit";
	public static readonly string UNIT_ICON_SPRITE_NAME_TEMPLATE = "icon_unit_{0:000000000}";
	// 職業のアイコンのパス
	public static readonly string JOB_ICON_SPRITE_PATH = "image/icon/job";
	public static readonly string JOB_ICON_SPRITE_NAME_TEMPLATE = "icon_job_{0:000000000}";
	// 敵のアイコンのパス
	public static readonly string ENEMY_ICON_SPRITE_PATH = "image/icon/enemy";
	public static readonly string ENEMY_ICON_SPRITE_NAME_TEMPLATE = "icon_enemy_{0:000000000}";
	
	//ICONオブジェのパス
	public static readonly string ICON_OBJECT_PATH = "Prefabs/icon";

	// 常駐アイテムのオブジェクトプーリング識別名
	public static readonly string STATIC_RESOURCE_OBJECT_POOL_NAME = "StaticResourceObjects";

	// 職業のパス
	public static readonly string JOB_SPRITE_PATH_TEMPLATE = "image/job/job_{0:000000000}";
	public static readonly string JOB_SPRITE_NAME_TEMPLATE = "job_{0:000000000}";

	//UIのパス
	public static readonly string FONT_SPRITE_PATH = "image/ui/font";
	// レアリティ画像のアトラス名
	public static readonly string RARITY_FONT_SPRITE_TEMPLATE = "Font_Rarity_{0}";

	public static readonly string RARITY_SPRITE_PATH = "image/Gacha";
	/// <summary>
	/// D2 pads to two digits, so 3 becomes Font_Rarity_03, while RARITY_FONT_SPRITE_TEMPLATE has no
	/// padding and gives Font_Rarity_3.
	/// </summary>
	public static readonly string RARITY_SPRITE_TEMPLATE = "Font_Rarity_{0:D2}";

	//背景のプレハブのパス
	public static readonly string BACKGROUND_PATH = "Prefabs/BackGround";
	/// <summary>
	/// The {0:00} format gives two digits, so background 5 becomes BackGround_05.
	/// </summary>
	public static readonly string BACKGROUND_NAME_TEMPLATE = "BackGround_{0:00}";

	//ボタンエリアのパス
	public static readonly string BUTTN_AREA_SPRITE_PATH = "image/ui/button_area";
	public static readonly string BUTTN_AREA_SPRITE_TEMPLATE = "Button_Area_{0:00}";

	//ユニット_タイプパネルのパス
	public static readonly string UNIT_TYPE_BACK_SPRITE_PATH = "image/ui/unit_back_frame";
	public static readonly string UNIT_TYPE_BACK_SPRITE_TEMPLATE = "Frame_Unit_{0:00}";
	public static readonly string UNIT_TYPE_BACK_EMPTY_SPRITE_TEMPLATE = "Frame_Unit_Empty_{0:00}";

	public static readonly string JOB_TYPE_SPRITE_PATH = "image/UICommon";
	public static readonly string JOB_TYPE_SPRITE_TEMPLATE = "Icon_Job_{0:D2}";
	public static readonly string JOB_ICON_FRAME_SPRITE_PATH = "image/UICommon";
	public static readonly string JOB_ICON_FRAME_SPRITE_TEMPLATE = "Frame_Rarity_{0}";


	// 広告画像
	public static readonly string PURE_AD_SPRITE_TEMPLATE = "ad_{0}";

	// ホーム画面バナー
	public static readonly string HOME_BANNER_SPRITE_TEMPLATE = "Banner_{0:000000000}";
	// イベントバナー
	public static readonly string BOSS_EVENT_BANNER_SPRITE_PATH = "image/ui/event";
	public static readonly string BOSS_EVENT_BANNER_SPRITE_TEMPLATE = "BosseventBanner_{0:000000000}";

	// ショップ
	public static readonly string SHOP_SET_ITEM_SPRITE_PATH = "image/ui/shop";
	public static readonly string SHOP_SET_ITEM_SPRITE_TEMPLATE = "shop_item_set_{0}";

	// 文言
	public static readonly string[] ASSET_NAME_WITH_ADD_COUNT_KEY = new string[]{ "AssetNameWithCount", "AddCount" };
	/// <summary>
	/// Each array is a key pair passed to StaticTextLoader.GetBranchText. Both pairs share the
	/// first key and differ only in the branch chosen by GetAssetNameWithNumTemplate.
	/// </summary>
	public static readonly string[] ASSET_NAME_WITH_NO_COUNT_KEY = new string[]{ "AssetNameWithCount", "NoCount" };
	public static readonly string COMMON_ITEM_NOT_ENOUGH = "CommonNotEnoughItem";
	public static readonly string[] POPUP_FIELD_OUT_WARING_TEXT_KEY = new string[]{ "StageOutWarningWindow", "Warning" };
	public static readonly string POPUP_FIELD_OUT_WARING_CONTENT_KEY = "StageOutWarningWindow";


	// 「探索」挑戦者演出のCircleアニメーション
	public static ScoutCircleData SCOUT_CIRCLE_TUTORIAL_DATA
		= new ScoutCircleData (){ onceLoopSec = 0.9f, successSplit = 1, sumSuccess = 8000, itemSplit = 1, sumItem = 2000, failSplit = 6 };
	/// <summary>
	/// Keyed by level difference, with every integer from 10 down to -15 present. Keys come in
	/// pairs with equal values. Success and item shares grow as the key falls, from 1389 each at 10
	/// to 3333 each at -15, which leaves a fail share of 3334.
	/// </summary>
	public static readonly Dictionary<int, ScoutCircleData> SCOUT_CIRCLE_DEFAULT_DATA
		= new Dictionary<int, ScoutCircleData> ()
			{
				{ 10, new ScoutCircleData (){ onceLoopSec = 0.36f, successSplit = 2, sumSuccess = 1389, itemSplit = 2, sumItem = 1389, failSplit = 4 } },
				{ 9, new ScoutCircleData (){ onceLoopSec = 0.36f, successSplit = 2, sumSuccess = 1389, itemSplit = 2, sumItem = 1389, failSplit = 4 } },
				{ 8, new ScoutCircleData (){ onceLoopSec = 0.45f, successSplit = 2, sumSuccess = 1667, itemSplit = 2, sumItem = 1667, failSplit = 4 } },
				{ 7, new ScoutCircleData (){ onceLoopSec = 0.45f, successSplit = 2, sumSuccess = 1667, itemSplit = 2, sumItem = 1667, failSplit = 4 } },
				{ 6, new ScoutCircleData (){ onceLoopSec = 0.51f, successSplit = 2, sumSuccess = 1944, itemSplit = 2, sumItem = 1944, failSplit = 4 } },
				{ 5, new ScoutCircleData (){ onceLoopSec = 0.51f, successSplit = 2, sumSuccess = 1944, itemSplit = 2, sumItem = 1944, failSplit = 4 } },
				{ 4, new ScoutCircleData (){ onceLoopSec = 0.60f, successSplit = 1, sumSuccess = 1111, itemSplit = 1, sumItem = 1111, failSplit = 2 } },
				{ 3, new ScoutCircleData (){ onceLoopSec = 0.60f, successSplit = 1, sumSuccess = 1111, itemSplit = 1, sumItem = 1111, failSplit = 2 } },
				{ 2, new ScoutCircleData (){ onceLoopSec = 0.72f, successSplit = 1, sumSuccess = 1250, itemSplit = 1, sumItem = 1250, failSplit = 2 } },
				{ 1, new ScoutCircleData (){ onceLoopSec = 0.72f, successSplit = 1, sumSuccess = 1250, itemSplit = 1, sumItem = 1250, failSplit = 2 } },
				{ 0, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 1389, itemSplit = 1, sumItem = 1389, failSplit = 2 } },
				{ -1, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 1667, itemSplit = 1, sumItem = 1667, failSplit = 2 } },
				{ -2, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 1667, itemSplit = 1, sumItem = 1667, failSplit = 2 } },
				{ -3, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 1944, itemSplit = 1, sumItem = 1944, failSplit = 2 } },
				{ -4, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 1944, itemSplit = 1, sumItem = 1944, failSplit = 2 } },
				{ -5, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2083, itemSplit = 1, sumItem = 2083, failSplit = 2 } },
				{ -6, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2083, itemSplit = 1, sumItem = 2083, failSplit = 2 } },
				{ -7, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2222, itemSplit = 1, sumItem = 2222, failSplit = 2 } },
				{ -8, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2222, itemSplit = 1, sumItem = 2222, failSplit = 2 } },
				{ -9, new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2500, itemSplit = 1, sumItem = 2500, failSplit = 2 } },
				{ -10,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2500, itemSplit = 1, sumItem = 2500, failSplit = 2 } },
				{ -11,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2778, itemSplit = 1, sumItem = 2778, failSplit = 2 } },
				{ -12,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 2778, itemSplit = 1, sumItem = 2778, failSplit = 2 } },
				{ -13,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 3056, itemSplit = 1, sumItem = 3056, failSplit = 2 } },
				{ -14,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 3056, itemSplit = 1, sumItem = 3056, failSplit = 2 } },
				{ -15,new ScoutCircleData (){ onceLoopSec = 0.90f, successSplit = 1, sumSuccess = 3333, itemSplit = 1, sumItem = 3333, failSplit = 2 } },
			};

	public static string GetEnemySpritePath ( int _bread_id )
	{
		// Fills the nine-digit enemy path, so breed 7 gives image/enemy/enemy_000000007.
		return string.Format (ENEMY_SPRITE_PATH, _bread_id );
	}

	public static string GetEnemySpriteName ( int _bread_id )
	{
		// Builds the name from GetDataBreadID, so breed 7 gives Enemy_000000007.
		return "Enemy_" + GetDataBreadID ( _bread_id );
	}

	public static string GetEnemyAnimationOverrideName ( int _bread_id )
	{
		return "EnemyOverride_" + GetDataBreadID ( _bread_id );
	}

	public static string GetDataBreadID (int _bread_id )
	{
		return _bread_id.ToString ( "000000000" );
	}

	public static string GetDataEffID (int _eff_id )
	{
		return _eff_id.ToString ( "000000000" );
	}

	public static string GetMapTipSpriteName ( int _id )
	{
		return "Tip_" + GetMapTipImageID ( _id );
	}
	public static string GetMapTipImageID ( int _id )
	{
		return _id.ToString ("000000000");
	}

	public static string GetMapNpcObjectName ( int _id )
	{
		// Uses GetMapTipImageID. It has the same nine-digit format as GetMapNpcObjectID, so NPC 12
		// gives Npc_000000012 either way.
		return "Npc_" + GetMapTipImageID ( _id );
	}
	public static string GetMapNpcObjectID ( int _id )
	{
		return _id.ToString ("000000000");
	}

	public static string GetVoiceFileName ( int _id )
	{
		return "voice_" + _id.ToString ("000000000");
	}

	// アイテムプレハブ内にアイコン表示用画像付きのスプライトがあるので、こっちは非推奨だけど一応残しておく
	public static string GetItemIconSpriteName ( int _id )
	{
		return string.Format ( ITEM_SPRITE_NAME_TEMPLATE, _id );
	}		
	public static string GetItemSpriteName ( int _id )
	{
		// Uses the same template as GetItemIconSpriteName, so both return identical names for the
		// same ID.
		return string.Format ( ITEM_SPRITE_NAME_TEMPLATE, _id );
	}

	public static string GetUnitSpritePath ( int _id )
	{
		return string.Format ( UNIT_SPRITE_PATH_TEMPLATE, _id );
	}
	public static string GetUnitSpriteName ( int _id )
	{
		return string.Format ( UNIT_SPRITE_NAME_TEMPLATE, _id );
	}

	// ユニットプレハブ内にアイコン表示用画像付きのスプライトがあるので、こっちは非推奨だけど一応残しておく
	public static string GetUnitIconSpriteName ( int _id )
	{
		return string.Format ( UNIT_ICON_SPRITE_NAME_TEMPLATE, _id );
	}

	// 職業プレハブ内にアイコン表示用画像付きのスプライトがあるので、こっちは非推奨だけど一応残しておく
	public static string GetJobIconSpriteName ( int _id )
	{
		return string.Format ( JOB_ICON_SPRITE_NAME_TEMPLATE, _id );
	}

	public static string GetJobSpritePath ( int _id )
	{
		return string.Format ( JOB_SPRITE_PATH_TEMPLATE, _id );
	}
	public static string GetJobSpriteName ( int _id )
	{
		return string.Format ( JOB_SPRITE_NAME_TEMPLATE, _id );
	}

	// 敵プレハブ内にアイコン表示用画像付きのスプライトがあるので、こっちは非推奨だけど一応残しておく
	public static string GetEnemyIconSpriteName ( int _id )
	{
		return string.Format ( ENEMY_ICON_SPRITE_NAME_TEMPLATE, _id );
	}

	public static string GetRaritySpriteName ( int _rarity )
	{
		// Rarity 0 or below is raised to 1, so 0 and 1 both give Font_Rarity_01.
		return string.Format ( RARITY_SPRITE_TEMPLATE, _rarity <= 0 ? 1 : _rarity );
	}

	public static string GetRarityFontSpriteName ( int _rarity )
	{
		return string.Format ( RARITY_FONT_SPRITE_TEMPLATE, _rarity <= 0 ? 1 : _rarity );
	}

	public static string GetJobTypeSpriteName ( int jobType )
	{
		// Job types 0 or below are raised to 1 before formatting, so 0 gives Icon_Job_01. The next
		// method raises rarity the same way and fills an unpadded template.
		return string.Format ( JOB_TYPE_SPRITE_TEMPLATE, jobType <= 0 ? 1 : jobType );
	}		public static string GetJobIconFrameSpriteName ( int _rarity )
	{
		return string.Format ( JOB_ICON_FRAME_SPRITE_TEMPLATE, _rarity <= 0 ? 1 : _rarity );
	}

	public static string GetBackGroundObjectName ( int _backgroundId )
	{
		return string.Format ( BACKGROUND_NAME_TEMPLATE, _backgroundId );
	}

	public static string GetBackGroundButtonSpriteName ( int _backgroundId )
	{
		return string.Format ( BUTTN_AREA_SPRITE_TEMPLATE, _backgroundId );
	}

	public static string GetUnitTypeBackSpriteName ( GameClass.eTypeSkillCategory _type )
	{
		// Uses the enum's integer value, so a category whose value is 2 gives Frame_Unit_02.
		return string.Format ( UNIT_TYPE_BACK_SPRITE_TEMPLATE, (int)_type );
	}

	/// <summary>
	/// None is 0, Add is 1 and Normal is 2. FOR_LOBBY and OTHER are aliases of Add and Normal, so
	/// they produce the same sprite names.
	/// </summary>
	public enum eUnitEmptyType
	{
		None,
		Add,
		Normal,
		FOR_LOBBY = Add,
		OTHER = Normal
	}
	public static string GetUnitTypeBackEmptySpriteName ( eUnitEmptyType _type )
	{
		// Add or FOR_LOBBY gives Frame_Unit_Empty_01, and None gives Frame_Unit_Empty_00.
		return string.Format ( UNIT_TYPE_BACK_EMPTY_SPRITE_TEMPLATE, (int)_type );
	}

	public static string GetAdSpriteName ( int _ad_id )
	{
		return string.Format ( PURE_AD_SPRITE_TEMPLATE, _ad_id );
	}

	public static string GetHomeBannerSpriteName ( int _id )
	{
		return string.Format ( HOME_BANNER_SPRITE_TEMPLATE, _id );
	}

	public static string GetBossEventBannerSpriteName ( int _id )
	{
		return string.Format ( BOSS_EVENT_BANNER_SPRITE_TEMPLATE, _id );
	}

	public static string GetShopSpriteName ( int _shop_set_item_id )
	{
		return string.Format ( SHOP_SET_ITEM_SPRITE_TEMPLATE, _shop_set_item_id );
	}

	// タイルのデータパス
	public static readonly string TILE_DATA_PATH_TEMPLATE = "tiles/{0}";
	public static readonly string TILE_DATA_NAME_TEMPLATE = "{0}_{1}";
	public static string GetTileDataPath ( string _stageName )
	{
		// The data and bond path templates are identical, so both kinds of file are loaded from
		// tiles/<stage>.
		return string.Format ( TILE_DATA_PATH_TEMPLATE, _stageName );
	}
	public static string GetTileDataName ( string _stageName, string _subKey )
	{
		// Joins the stage name and sub key with an underscore, so stage1 and a give stage1_a.
		return string.Format ( TILE_DATA_NAME_TEMPLATE, _stageName,_subKey );
	}

	public static readonly string TILE_BOND_PATH_TEMPLATE = "tiles/{0}";
	public static readonly string TILE_BOND_NAME_TEMPLATE = "{0}_bond_sp";
	public static string GetTileBondPath ( string _stageName )
	{
		return string.Format ( TILE_BOND_PATH_TEMPLATE, _stageName );
	}
	public static string GetTileBondName ( string _stageName )
	{
		// The bond file name takes only the stage, so stage1 gives stage1_bond_sp.
		return string.Format ( TILE_BOND_NAME_TEMPLATE, _stageName );
	}

	public static ScoutCircleData GetTutorialScoutData ( bool _isHaving )
	{
		// Copies the shared tutorial entry, which is not readonly, so the edits below do not
		// change it for later calls.
		ScoutCircleData data = new ScoutCircleData ( SCOUT_CIRCLE_TUTORIAL_DATA );
		// When _isHaving is set, the success share and split are cleared. With the tutorial
		// values, success 0 and item 2000 leave a fail share of 8000.
		if ( _isHaving )
		{
			data.sumSuccess = 0;
			data.successSplit = 0;
		}
		return data;
	}

	public static ScoutCircleData GetDefaultScoutData ( int _levelDiff, bool _isHaving )
	{
		// FindDefaultScoutData returns the shared table instance, so it is copied before any
		// change.
		ScoutCircleData found = FindDefaultScoutData ( _levelDiff );
		ScoutCircleData data = new ScoutCircleData ( found );
		// Same clearing as the tutorial case. For key 10, success 0 and item 1389 give a fail
		// share of 8611.
		if ( _isHaving )
		{
			data.sumSuccess = 0;
			data.successSplit = 0;
		}
		return data;
	}

	/// <summary>
	/// Picks the table entry for a level difference. It uses an exact key first, then the lowest
	/// key for values at or below it, then the highest key for values at or above it. The result is
	/// the shared instance, not a copy.
	/// </summary>
	private static ScoutCircleData FindDefaultScoutData ( int _levelDiff )
	{
		if ( NullCheckUtil.IsNullOrEmpty_Collection<KeyValuePair<int, ScoutCircleData>> ( SCOUT_CIRCLE_DEFAULT_DATA ) )
		{
			// An empty table yields a fresh default instance instead of throwing on Min or Max.
			return new ScoutCircleData ();
		}

		if ( SCOUT_CIRCLE_DEFAULT_DATA.ContainsKey ( _levelDiff ) )
		{
			return SCOUT_CIRCLE_DEFAULT_DATA[_levelDiff];
		}

		int minKey = SCOUT_CIRCLE_DEFAULT_DATA.Min ( _item => _item.Key );
		// Differences below the table clamp to the lowest key, so -20 uses the -15 entry.
		if ( minKey >= _levelDiff )
		{
			return SCOUT_CIRCLE_DEFAULT_DATA[minKey];
		}

		int maxKey = SCOUT_CIRCLE_DEFAULT_DATA.Max ( _item => _item.Key );
		// Differences above the table clamp to the highest key, so 12 uses the 10 entry.
		if ( maxKey <= _levelDiff )
		{
			return SCOUT_CIRCLE_DEFAULT_DATA[maxKey];
		}

		// With the current contiguous keys, every value between the lowest and highest key matches
		// exactly, so this step is reached only if the table has gaps.
		int nearKey = SCOUT_CIRCLE_DEFAULT_DATA.OrderBy ( _item => _item.Key - _levelDiff ).FirstOrDefault ().Key;
		return SCOUT_CIRCLE_DEFAULT_DATA[nearKey];
	}

	/// <summary>
	/// スキルタイプ別ユニット枠カラー生成（テキスト以外が対象になるので、アルファは255をセットしておこう）
	/// </summary>
	public static Color GetUnitTypeCategoryColor ( GameClass.eTypeSkillCategory _category )
	{
		// Dark brown is the fallback for any category not listed in the switch below.
		Color color = new Color32 ( 69, 45, 32, 255 );

		switch ( _category )
		{
		case GameClass.eTypeSkillCategory.Damage:
			{
				color = new Color32 ( 255, 109, 96, 255 );
				break;
			}
		case GameClass.eTypeSkillCategory.Heal:
			{
				color = new Color32 ( 101, 135, 247, 255 );
				break;
			}
		case GameClass.eTypeSkillCategory.Buff:
			{
				color = new Color32 ( 73, 211, 113, 255 );
				break;
			}
		case GameClass.eTypeSkillCategory.Other:
			{
				color = new Color32 ( 255, 216, 86, 255 );
				break;
			}
		default:
			{
				break;
			}
		}

		return color;
	}
	
	public static string GetAssetNameWithNumTemplate ( GameClass.eAssetType _type, int _num )
	{
		// Starts with the no-count text. Non-item assets always return it.
		string text = StaticTextLoader.GetBranchText ( ASSET_NAME_WITH_NO_COUNT_KEY );

		if ( GameClass.eAssetType.Item != _type )
		{
			return text;
		}
		else
		{
			// Only items with a count above 1 switch to the add-count text, so counts of 1, 0 or
			// below keep the no-count text.
			if ( 1 < _num )
			{
				text = StaticTextLoader.GetBranchText ( ASSET_NAME_WITH_ADD_COUNT_KEY );
			}
			return text;
		}
	}
}
