/*
 * Plays, stops and fades background music, sound effects and voices through one singleton
 * component, and loads every clip into a shared ResourcePool keyed by a "sound/"-prefixed path.
 * Loading comes first: LoadBgm, LoadSe and LoadVoice register an AudioData per id or key, queue
 * its path, and fill in Clip when the pool's callback fires, while StaticTextLoader records supply
 * file names, volume percentages, loop flags and intro delays. On the first source request every
 * AudioSource is added to this GameObject. BGM alternates between two channels so a new track can
 * start while the old one fades, SE rotates through twenty channels, and voice has one source plus
 * five echo sources. Fades are queued as SoundTask objects and advanced each Update, and a
 * fade-out unloads its track when ReserveUnLoadBgm was called for that id beforehand.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// サウンド管理クラス
///  BGM、SE の再生、停止、音量調整を行う
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	#region Enums

	/// <summary>
	/// BGMのID列挙
	/// </summary>
	/// <remarks>
	/// sbmc_bgm_id に対応しています。
	/// </remarks>
	public enum BGM_IDS
	{
		/// <summary>
		/// NONE doubles as "nothing playing" in _GetCurrentBgmID and as "nothing to unload" in a
		/// fade task's bgm_id. The other members number on implicitly from 1, and each value is
		/// cast to int to fetch its StaticTextLoader record, so inserting a member in the middle
		/// shifts every later number.
		/// </summary>
		NONE = 0,			// なし


		MAIN_THEME,			// メインテーマ
		SCENARIO,			// シナリオ

		BOSS_1,				// ボス戦 初級 ステージ1
		BOSS_2,				// ボス戦 中級 ステージ2
		BOSS_3,				// ボス戦 上級 ステージ3

		CAVE,				// 洞窟
		CAVE_SERIOUS,		// 洞窟（真剣）

		TOWER,				// タワー
		FIELD,				// 平原
		ZAKO,				// 雑魚BGM

		CLEAR_STAGE,		// ステージ制覇
		WORLD_MAP,			// 世界地図
		GACHA,				// ガチャ

		PYRAMID,			// 迷宮
		CITY,				// 城下町
		CASTLE,				// 城
		LAST_BOSS_FIRST,	// 最終ボス1
		LAST_BOSS_SECOND,	// 最終ボス2
		FIELD_TO_LASTBOSS_CASTLE,	// 世界地図 ～ 最終ボス城
		LASTBOSS_CASTLE,	// 最終ボス城

		CLUB_DEVIL,			// クラブデビル
		ENDING,				// エンディング
		EVENT,				// イベント
		RESULT,				// リザルト
		LOSE,				// 倒される
		/// <summary>
		/// AB_DOWNLOAD below is the one id resolved without a StaticTextLoader record: _LoadBgm
		/// uses AB_DOWNLOAD_BGM_PATH for it, and _LoadBgmIntro skips it.
		/// </summary>
		MAP_STAGE,			// ミッション


		// 特殊
		AB_DOWNLOAD = 9999,	// AssetBundleのダウンロード中にながしておく
	}

	/// <summary>
	/// SEのID列挙
	/// </summary>
	/// <remarks>
	/// sbmc_se に対応しています。
	/// </remarks>
	public enum SE_IDS
	{
		// なし
		NONE = 0,


		// 汎用SE
		SE_GENERAL_OK = 1,				//  「はい」「決定」等
		/// <summary>
		/// SE values are explicit and grouped by thousands per category. Each is cast to int for
		/// StaticTextLoader.GetSeData, which supplies the file path, volume and loop flag, so the
		/// number, not the name, binds an entry to its record.
		/// </summary>
		SE_GENERAL_CANCEL = 2,			//  「いいえ」「戻る」等
		SE_GENERAL_KEY = 3,				//  決定後の仰々しい「カチッ」
		SE_GENERAL_LUCKY_CHANCE_JG = 4,	//  LUCKY CHANCEシグナル
		SE_GENERAL_GET_JG = 5,			//  汎用の入手音
		SE_GENERAL_TAP = 6,				//  クリック用 Vol MAX80%
		SE_GENERAL_OPEN = 7,				//  ウインドウなどが開く系に
		SE_GENERAL_LEVELUP = 8,			//  レベルが上がった時



		// バトル関連
		SE_BATTLE_CRITICAL_HIT = 1001,		//  クリティカル
		SE_BATTLE_FATAL_STRIKE = 1002,		//  会心
		SE_BATTLE_ENEMY_ESCAPE = 1003,		//  敵が逃走する時の音
		SE_BATTLE_EMERGENCY = 1004,			//  ピンチの時

		SE_BATTLE_SLOT_IN = 1005,				//  敵スロットイン
		SE_BATTLE_ATTACK = 1006,				//  攻撃
		SE_BATTLE_DAMAGE = 1007,				//  ダメージ
		SE_BATTLE_GUARD = 1008,				//  ガード時
		SE_BATTLE_BROKEN_SHIELD = 1009,		//  ガード破壊

		SE_BATTLE_LOSE_GUDE_DOWN = 1010,		//  ぐでたまが落ちてくる
		SE_BATTLE_LOSE_TEXT_DOWN = 1011,
		SE_BATTLE_LOSE_GUDE_GET_UP = 1012,		//  ぐでたまが立ち上がる
		SE_BATTLE_LOSE_GUDE_MOVE = 1013,		//  ぐでたまが機械の上に着地、移動
		SE_BATTLE_LOSE_TEXT_UP = 1014,



		// Scout関連
		SE_SCOUT_IN = 2001,					// スカウトイン
		SE_SCOUT_DRUM_IN = 2002,				// 太鼓イン
		SE_SCOUT_DRUM_LOOP = 2003,			// 太鼓ループ
		SE_SCOUT_DRUM_FINISH = 2004,			// 太鼓成功(演出前半)
		SE_SCOUT_SUCCEED = 2005,				// スカウト成功
		SE_SCOUT_FAILED = 2006,				// スカウト失敗
		SE_SCOUT_ESCAPE = 2007,				// スカウト逃走

		// たまごポン
		SE_TAMAGOPON_GET_UR = 3001,							// 生まれる		UR
		SE_TAMAGOPON_GET_SSR = 3002,						// 生まれる		SSR
		SE_TAMAGOPON_GET_SR = 3003,							// 生まれる		SR
		SE_TAMAGOPON_GET_R = 3004,							// 生まれる		R
		SE_TAMAGOPON_IDLE = 3005,							// Idle
		SE_TAMAGOPON_CHICKEN_VOICE = 3006,					// にわトリック「コケー」
		SE_TAMAGOPON_CHICKEN_AURA = 3007,					// にわトリック「コケー」オーラ
		SE_TAMAGOPON_LAY_EGG = 3008,						// 産卵
		SE_TAMAGOPON_ROLLING_EGG = 3009,					// 産卵ロール
		SE_TAMAGOPON_WHITE_OUT = 3010,						// PHASE-9,PHASE-10
		SE_TAMAGOPON_APPEAR_10_EGGS = 3011,
		SE_TAMAGOPON_EGG_BREAK = 3012,						// タマゴパカ
		SE_TAMAGOPON_EGG_EXPLOSION = 3013,					// タマゴ爆発
		SE_TAMAGOPON_APPEAR_ICON = 3014,					// アイコン出現
		SE_TAMAGOPON_START = 3015,							// ゲーム開始

		// スキルエフェクト
		SE_SKILL_BUFF = 4001,
		SE_SKILL_DEBUFF = 4002,
		SE_SKILL_FLASH = 4003,
		SE_SKILL_AURA = 4004,
		SE_SKILL_HOLY = 4005,
		SE_SKILL_POWER_UP = 4006,
		SE_SKILL_RECOVER = 4007,
		SE_SKILL_RECOVER_SHIELD = 4008,
		SE_SKILL_HEAL = 4009,
		SE_SKILL_HIGH_LEVEL_HEAL = 4010,
		SE_SKILL_SHOCK = 4011,
		SE_SKILL_SCARE = 4012,
		SE_SKILL_SMOKE = 4013,
		SE_SKILL_SOY_SAUCE = 4014,
		SE_SKILL_THROW_ITEM = 4015,
		SE_SKILL_WATCH = 4016,
		SE_SKILL_DANCE_MUSIC = 4017,
		SE_SKILL_DANCE = 4018,
		SE_SKILL_SMALL_THUNDER = 4019,
		SE_SKILL_THUNDER = 4020,
		SE_SKILL_BIG_THUNDER = 4021,
		SE_SKILL_GOKIGEN = 4022,

		// ボス演出
		SE_BOSS_BODY_ATTACK = 5001,
		SE_BOSS_JUMP = 5002,
		SE_BOSS_LEVITATION = 5003,
		SE_BOSS_POOL_STRENGTH = 5004,
		SE_BOSS_ROLLING = 5005,
		SE_BOSS_CUP_ATTACK = 5006,
		SE_BOSS_HIT_SOFT = 5007,
		SE_BOSS_CUP_MOVE = 5008,
		SE_BOSS_THROW = 5009,
		SE_BOSS_RETRACT = 5010,
		SE_BOSS_APPEAR = 5011,
		SE_BOSS_JET = 5012,
		SE_BOSS_BOAT1 = 5013,
		SE_BOSS_BOAT2 = 5014,
		SE_BOSS_HOLD_WEAPON = 5015,
		SE_BOSS_DIVE = 5016,
		SE_BOSS_WAVE = 5017,
		SE_BOSS_WATER_ATTACK = 5018,
		SE_BOSS_MOVE_SOFT = 5019,
		SE_BOSS_OCHE_HIT1 = 5020,
		SE_BOSS_OCHE_HIT2 = 5021,
		SE_BOSS_OCHE_HIT3 = 5022,
		SE_BOSS_METAL1 = 5023,
		SE_BOSS_METAL2 = 5024,
		SE_BOSS_METAL3 = 5025,
		SE_BOSS_FALL = 5026,
		SE_BOSS_CUTTER = 5027,
		SE_BOSS_PAPER1 = 5028,
		SE_BOSS_PAPER2 = 5029,
		SE_BOSS_SAMLL_BALL = 5030,
		SE_BOSS_DROP = 5031,
		SE_BOSS_SIZZLE = 5032,
		SE_BOSS_WIND = 5033,
		SE_BOSS_CLOTH = 5034,
		SE_BOSS_WEAK_WIND = 5035,
		SE_BOSS_MACHINE = 5036,
		SE_BOSS_FIRE = 5037,
		SE_BOSS_LEVITATION2 = 5038,
		SE_BOSS_LAUGH = 5039,
		SE_BOSS_TWINKLE1 = 5040,
		SE_BOSS_TWINKLE2 = 5041,
		SE_BOSS_STEAK_SONG = 5042,
		SE_BOSS_XMAS1 = 5043,
		SE_BOSS_XMAS2 = 5044,
		SE_BOSS_ROCK1 = 5045,
		SE_BOSS_ROCK2 = 5046,
		SE_BOSS_ROCK3 = 5047,
		SE_BOSS_HAWAII_SONG = 5048,
		SE_BOSS_CHICKEN = 5049,
		SE_BOSS_SHELL = 5050,
		SE_BOSS_WOOD = 5051,
		SE_BOSS_TWINKLE3 = 5052,
		SE_BOSS_TWINKLE4 = 5053,
		SE_BOSS_ENEMY_VOICE1 = 5054,
		SE_BOSS_ENEMY_VOICE2 = 5055,
		SE_BOSS_ENEMY_VOICE3 = 5056,
		SE_BOSS_ENEMY_CHEER = 5057,
		SE_BOSS_SPRING = 5058,
		SE_BOSS_HEART = 5059,
		SE_BOSS_KISS = 5060,
		SE_BOSS_BOX = 5061,

		// シナリオ演出
		SE_SCENARIO_SUBSPACE = 6001,

		// LAST_BOSS
		SE_LAST_BOSS_APPROACH = 7001,
		SE_LAST_BOSS_FLAME1 = 7002,
		SE_LAST_BOSS_FLAME2 = 7003,
		SE_LAST_BOSS_FLAME3 = 7004,
		SE_LAST_BOSS_SCARE = 7005,
		SE_LAST_BOSS_TELEPO = 7006,
	}

	public enum SE_TYPE
	{
		NONE,
		SE_TYPE_GENERAL,
		SE_TYPE_BATTLE,
		SE_TYPE_SCOUT,
		SE_TYPE_TAMAGOPON,
		SE_TYPE_SKILL,
		SE_TYPE_BOSS,
		SE_TYPE_SCENARIO,
		SE_TYPE_LAST_BOSS,
	}

	/// <summary>
	/// 音声のID列挙
	/// </summary>
	/// <remarks>
	/// sbmc_voice に対応しています。
	/// </remarks>
	public enum VOICE_IDS
	{
		// なし
		NONE = 0,


		// システム音声
		VOICE_SYSTEM_TITLE1 = 1,
		VOICE_SYSTEM_TITLE2 = 2,
		VOICE_SYSTEM_GAME_START1 = 3,
		VOICE_SYSTEM_GAME_START2 = 4,
		VOICE_SYSTEM_MENU = 5,				// 「メニュー」
		VOICE_SYSTEM_HOME1 = 6,				// 「ホームです」 女
		VOICE_SYSTEM_HOME2 = 7,				// 「ホーム」 男
		VOICE_SYSTEM_ADVENTURE1 = 8,		// 「ぼうけんですね」 女
		VOICE_SYSTEM_ADVENTURE2 = 9,		// 「ぼうけん」 男
		VOICE_SYSTEM_TAMAGOPON1 = 10,
		VOICE_SYSTEM_TAMAGOPON2 = 11,
		VOICE_SYSTEM_SHOP1 = 12,			// 「おみせ」 女
		VOICE_SYSTEM_SHOP2 = 13,			// 「おみせ」 男
		VOICE_SYSTEM_TOOL = 14,				// 「どうぐ」
		VOICE_SYSTEM_TREASURE_HUNT1 = 15,
		VOICE_SYSTEM_TREASURE_HUNT2 = 16,
		VOICE_SYSTEM_PARTY1 = 17,
		VOICE_SYSTEM_PARTY2 = 18,
		VOICE_SYSTEM_ILLUST1 = 19,			// 「いらすと」 女
		VOICE_SYSTEM_ILLUST2 = 20,			// 「いらすと」 男
		VOICE_SYSTEM_SETTING = 21,
		VOICE_SYSTEM_HELP = 22,
		VOICE_SYSTEM_BACK = 23,				// 「もどる」
		VOICE_SYSTEM_TV = 24,				// 「テレビショッピングです」
		VOICE_SYSTEM_INFO = 25,				// 「インフォメーション」
		VOICE_SYSTEM_PRESENT = 26,			// 「ギフト」
		VOICE_SYSTEM_EVENT = 27,
		VOICE_SYSTEM_STAGE_CLEAR1 = 28,		// 「クリアです」 女
		VOICE_SYSTEM_STAGE_CLEAR2 = 29,		// 「クリア」 男
		VOICE_SYSTEM_GACHA_DOUBLE1 = 30,	// 「ダブルチャンスですね」 女
		VOICE_SYSTEM_GACHA_DOUBLE2 = 31,	// 「ダブルチャンス」 男
		VOICE_SYSTEM_BATTLE_LOSE1	= 32,	// 「ざんねんです」 女
		VOICE_SYSTEM_BATTLE_LOSE2	= 33,
		VOICE_SYSTEM_BATTLE_CONTINUE1 = 34,	// 「つづけますね」 女
		VOICE_SYSTEM_BATTLE_CONTINUE2 = 35,	// 「つづける」 男
		VOICE_SYSTEM_APP_QUIT1 = 36,
		VOICE_SYSTEM_APP_QUIT2 = 37,
		VOICE_SYSTEM_COMMAND_SETTING1 = 38,
		VOICE_SYSTEM_WARNING1 = 39,
	}

	/// <summary>
	/// AudioSource選択時のType
	/// </summary>
	public enum eType
	{
		/// <summary>
		/// Selects which AudioSource array GetAudioSource reads and which per-channel volume array
		/// GetVolumeAmp and SetVolume use. Se ignores the channel argument in GetAudioSource and
		/// reads m_seCurrentCh instead.
		/// </summary>
		Bgm,
		Se,
		BgmIntro,
		Voice,
	}

	#endregion

	#region 定数

	// チャンネル数
	// 同時再生数
	const int SE_CHANNEL = 20;					// SE

	/// <summary>
	/// Two BGM channels let a new track start on one while the previous track fades out on the
	/// other. _PlayBgm advances m_bgmCurrentCh with Mathf.Repeat, so it goes -1→0→1→0→1.
	/// </summary>
	const int BGM_CHANNEL = 2;					// BGM

	/// <summary>
	/// Count of extra AudioSources that replay a voice clip as staggered echoes when PlayVoice is
	/// called with use_echo.
	/// </summary>
	const int VOICE_DELAY_CHANNEL = 5;			// Voiceの遅延用

	/// <summary>
	/// Seconds added to AudioSettings.dspTime for scheduled starts. Intros start this far ahead,
	/// PlayBgmWithIntro adds it to the record's delay_ms so the main track shares the same base,
	/// and echo voices use it too.
	/// </summary>
	const double BGM_BASE_DELAY = 0.1;			// スケジュール再生時の基本遅延時間

	/// <summary>
	/// Gap between echo starts: echo i starts at 0.1 + 0.17×i seconds, so the five echoes start
	/// 0.1, 0.27, 0.44, 0.61 and 0.78 s after the call.
	/// </summary>
	const float VOICE_DELAY_TIME = 0.17f;		// 音声の調整用遅延時間

	/// <summary>
	/// Each echo's volume is master × (1 − 0.16×(i+1)) × 0.5. With master 1.0 the five echoes get
	/// 0.42, 0.34, 0.26, 0.18 and 0.10.
	/// </summary>
	const float VOICE_DELAY_DECAY = 0.16f;		// 音声の調整用減衰用
	/// <summary>
	/// Also scales the main voice source when echo is on, so the dry voice plays at half the master
	/// voice volume.
	/// </summary>
	const float VOICE_DELAY_VOL = 0.5f;			// 音声の調整用ボリューム

	#endregion


	#region 定数(パス&パスの構文解析関係)

	// オーディオファイルの頭のパス
	private readonly string AUDIO_CLIP_HEAD_PATH = "sound/";

	// AssetBundleのダウンロード中にながしておくBGMのファイルパス
	const string AB_DOWNLOAD_BGM_PATH = "bgm/gudetamaQuest_scenario_loop";


	#endregion



	#region AudioClipリソース管理クラス

	/// <summary>
	/// Pool entry for one loaded id or key. ResPathName is the prefixed key into m_audioClip_pool,
	/// and Clip stays null until the pool's GetAsync callback delivers it, so play calls use
	/// whatever Clip holds at that moment.
	/// </summary>
	private class AudioData
	{
		public AudioData(string _resPath)
		{
			this.ResPathName = _resPath;
		}

		public AudioClip Clip { get; set; }
		public string ResPathName;
	}

	#endregion


	#region SoundTask

	/// <summary>
	/// One pending fade, advanced each frame by Exec_SoundTasks: active_sec accumulates
	/// Time.deltaTime and is divided by fade_sec to give progress. FadeOut starts from max_vol,
	/// while CrossFade and FadeIn scale by masterVolume.
	/// </summary>
	private class SoundTask
	{
		public enum eTaskType
		{
			CrossFade,
			FadeOut,
			FadeIn,
		}

		public eTaskType task_type { get; set; }
		public eType sound_type { get; set; }

		/// <summary>
		/// Incremented once per Update before the handler runs; IsFirstFrameTask treats a count of
		/// 1 or less as the first frame.
		/// </summary>
		public int active_frame_count { get; set; }
		public float active_sec { get; set; }
		public float fade_sec { get; set; }

		/// <summary>
		/// Channel the task acts on. For CrossFade it is the source faded out while next_chanel is
		/// faded in, and ForceRemoveTasks matches a CrossFade on either channel.
		/// </summary>
		public int active_chanel{ get; set;}

		public int next_chanel { get; set; }
		public string sound_key { get; set; }

		/// <summary>
		/// Not NONE only when _StopBgm found the stopped id on the unload reservation list;
		/// Task_FadeOut then passes it to _UnLoadBgm once the fade completes.
		/// </summary>
		public BGM_IDS bgm_id { get; set; }

		/// <summary>
		/// Source volume captured when the fade-out was queued; Task_FadeOut lowers it linearly to
		/// zero.
		/// </summary>
		public float max_vol { get; set; }

		/// <summary>
		/// Only Bgm maps to the BGM master volume; BgmIntro, Se and Voice tasks all read the SE
		/// master volume.
		/// </summary>
		public float masterVolume
		{
			get
			{
				if(sound_type == eType.Bgm)
				{
					return Singleton<SoundManager>.Instance.bgmMasterVolume;
				}
				else
				{
					return Singleton<SoundManager>.Instance.seMasterVolume;
				}
			}
		}


		public SoundTask()
		{
		}

	}

	#endregion




	#region UnloadしないBGMのID

	public static readonly List<BGM_IDS> NO_UNLOAD_BGM_IDS = new List<BGM_IDS>()
	{
		BGM_IDS.ZAKO,		// 雑魚敵
		BGM_IDS.RESULT,		// リザルト
		BGM_IDS.LOSE,		// 負けた
		BGM_IDS.CLEAR_STAGE,// ステージ制覇
		BGM_IDS.WORLD_MAP,	// ワールドマップ
		BGM_IDS.SCENARIO	// シナリオ。
	};

	#endregion



	////////////////////////////////


	#region メンバー変数


	// ボリュームセット(master_volume付き)
	private float m_bgm_master_volume = 1.0f;
	private float m_se_master_volume = 1.0f;
	private float m_voice_master_volume = 1.0f;


	// SEのAudioSourceリスト
	private AudioSource[] m_sourceSeArray = null;
	// Seの音量一覧
	private float[] m_volumeSeArray = null;
	// Seで再生中のID一覧
	private SE_IDS[] m_SeIdArray = null;


	// Voiceのソース
	private AudioSource m_sourceVoice = null;
	/// <summary>
	/// Echo sources created together with m_sourceVoice in GetAudioSource and indexed
	/// 0..VOICE_DELAY_CHANNEL-1 by _PlayVoice.
	/// </summary>
	private AudioSource[] m_sourceVoiceDelay = null;


	// BGMのAudioSourceリスト
	private AudioSource[] m_sourceBgm = null;
	// BGMのチャンネルと再生中のID
	private BGM_IDS[] m_playingBgmId = null;
	// Bgmの音量一覧
	private float[] m_volumeBgmArray = null;


	// BGMイントロ用のAudioSourceリスト
	private AudioSource[] m_sourceBgmIntro = null;
	// BGMイントロ用のチャンネルと再生中のID
	private BGM_IDS[] m_playingBgmIntroId = null;
	// BGMイントロ用の音量一覧
	private float[] m_volumeBgmIntroArray = null;




	// サウンド類のリソース
	private Dictionary<SE_IDS, AudioData> m_poolSe = new Dictionary<SE_IDS, AudioData>();
	/// <summary>
	/// -1 until the first SE call. _PlaySe increments before use, so the first SE takes channel 0,
	/// and the 21st wraps back to 0 and reuses that source. The seMasterVolume setter returns early
	/// while this is -1.
	/// </summary>
	private int m_seCurrentCh = -1;

	/// <summary>
	/// Keyed by a caller-chosen string rather than an enum. _LoadVoice stores an entry even for an
	/// empty resource name; its path is then just the prefix, and no load is queued.
	/// </summary>
	private Dictionary<string, AudioData> m_poolVoice = new Dictionary<string, AudioData>();


	// BGM用
	private Dictionary<BGM_IDS, AudioData> m_poolBgm = new Dictionary<BGM_IDS, AudioData>();
	/// <summary>
	/// Channel of the most recently started BGM, -1 before the first. Methods given channel -1 fall
	/// back to this value, and the bgmMasterVolume setter skips source updates while it is -1.
	/// </summary>
	private int m_bgmCurrentCh = -1;

	/// <summary>
	/// Filled by ReserveUnLoadBgm. _StopBgm checks the id it stops against this list, removes one
	/// matching entry, and either unloads at once (no fade) or hands the id to the fade task.
	/// Duplicates are kept, and each stop consumes only one.
	/// </summary>
	private List<BGM_IDS> m_bgm_unload_reservation_list = new List<BGM_IDS>();	// フェード終了時にUnloadするBGMのリスト。

	// BGMイントロ用
	private Dictionary<BGM_IDS, AudioData> m_poolBgmIntro = new Dictionary<BGM_IDS, AudioData>();


	// アクティブサウンドタスク
	List<SoundTask> m_active_sound_tasks = new List<SoundTask>();

	// AudioClipのリソースプール
	private ResourcePool<string, AudioClip> m_audioClip_pool = new ResourcePool<string, AudioClip>();




	#endregion


	#region 音量設定

	// BGM全体の音量値
	public float bgmMasterVolume
	{
		get
		{
			return this.m_bgm_master_volume;
		}
		// Stores the value, then reapplies it to the current channel's BGM and intro sources as
		// master × record vol / 100; master 0.8 with vol 70 gives 0.56. The per-play multiplier
		// given to _PlayBgm plays no part here, only the record's vol.
		set
		{
			this.m_bgm_master_volume = value;

			// No BGM has been started yet, so no channel exists to update.
			if (m_bgmCurrentCh == -1)
			{
				return;
			}

			AudioSource source = GetAudioSource(SoundManager.eType.Bgm, m_bgmCurrentCh);
			if (source != null)
			{
				// The id comes from the intro source if it is playing, otherwise from the main
				// source. When nothing plays the id is NONE and is looked up as 0, and a missing
				// record leaves both volumes unchanged.
				SoundManager.BGM_IDS bgm_id = this._GetCurrentBgmID();
				s_intro_bgm.Record bgm_data = StaticTextLoader.GetBgmData((int)bgm_id);
				if (bgm_data == null)
				{
					return;
				}

				source.volume = this.m_bgm_master_volume * bgm_data.vol / 100;

				// The intro source at the same channel index gets the same volume whether or not
				// it is playing. PlayBgmWithIntro places the intro and main track on that same
				// index.
				AudioSource source_intro = GetAudioSource(SoundManager.eType.BgmIntro, m_bgmCurrentCh);
				if (source_intro != null)
				{
					source_intro.volume = this.m_bgm_master_volume * bgm_data.vol / 100;
				}
			}
		}
	}

	// SE全体の音量値
	public float seMasterVolume
	{
		get
		{
			return this.m_se_master_volume;
		}
		// Updates only SE sources that are playing now, recomputing master × record vol / 100 from
		// the id last played on each channel. Idle sources pick up the new value at their next
		// _PlaySe.
		set
		{
			this.m_se_master_volume = value;

			if (m_seCurrentCh == -1)
			{
				return;
			}

			for (int i = 0; i < this.m_sourceSeArray.Length; i++)
			{
				if (this.m_sourceSeArray[i].isPlaying)
				{
					s_se_info.Record se_data = StaticTextLoader.GetSeData((int)this.m_SeIdArray[i]);
					if (se_data != null)
					{
						this.m_sourceSeArray[i].volume = this.m_se_master_volume * se_data.vol / 100;
					}
				}
			}
		}
	}

	// Voice全体の音量値
	public float voiceMasterVolume
	{
		get
		{
			return this.m_voice_master_volume;
		}
		// Nothing already playing changes; _PlayVoice reads voiceMasterVolume each time it starts
		// a voice.
		set
		{
			this.m_voice_master_volume = value;

			// 再生中の処理は無し。
		}
	}

	#endregion



	#region 初期化処理



	// 初回起動時に一括でVolume設定処理を行う。
	public void InitVolume(float bgmVolume, float seVolume, float voiceVolume)
	{
		// 先に、値を入れておく。
		this.m_bgm_master_volume = bgmVolume;
		// Like the line above, these write the fields rather than the properties, so sources
		// already playing keep their volumes until their next play call.
		this.m_se_master_volume = seVolume;
		this.m_voice_master_volume = voiceVolume;
	}

	#endregion





	#region 画面遷移整理用(ロード済みフラグ)

	// 全ファイルのロードが終了しているかどうか情報取得
	public static bool IsLoadedAll
	{
		// True only when the manager exists and m_audioClip_pool reports its queued loads done;
		// with no instance it reports false.
		get
		{
			if (Singleton<SoundManager>.Instance == null)
			{
				return false;
			}

			return Singleton<SoundManager>.Instance.m_audioClip_pool.IsLoaded();
		}
	}

	#endregion

	#region ロード状態情報取得API(pool)

	/// <summary>
	/// Resolves the id to the path LoadBgm registered and asks the pool about that path. An id
	/// never passed to LoadBgm has no entry and yields false.
	/// </summary>
	public static bool IsBgmLoaded(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		string resPathName = SoundManager.GetBgm_resPathName(id);
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPathName))
		{
			return false;
		}

		return Singleton<SoundManager>.Instance.m_audioClip_pool.IsLoaded(resPathName);
	}


	/// <summary>
	/// Same as IsBgmLoaded but against the intro pool. BGMs without an intro, and AB_DOWNLOAD,
	/// never get an intro entry, so this returns false for them even once loading is done.
	/// </summary>
	public static bool IsBgmIntroLoaded(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		string resPathName = SoundManager.GetBgmIntro_resPathName(id);
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPathName))
		{
			return false;
		}

		return Singleton<SoundManager>.Instance.m_audioClip_pool.IsLoaded(resPathName);
	}


	/// <summary>
	/// Asks the pool about the path LoadSe registered for this id; ids never loaded give false.
	/// </summary>
	public static bool IsSeLoaded(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		string resPathName = SoundManager.GetSe_resPathName(id);
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPathName))
		{
			return false;
		}

		return Singleton<SoundManager>.Instance.m_audioClip_pool.IsLoaded(resPathName);
	}


	/// <summary>
	/// Takes the string key given to LoadVoice, not the resource name.
	/// </summary>
	public static bool IsVoiceLoaded(string _key)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		string resPathName = SoundManager.GetVoice_resPathName(_key);
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPathName))
		{
			return false;
		}

		return Singleton<SoundManager>.Instance.m_audioClip_pool.IsLoaded(resPathName);
	}

	#endregion


	#region ロード状態情報取得API(リソース名取得)

	/// <summary>
	/// Strips the "sound/" prefix back off the registered path. An unregistered id gives null from
	/// GetSe_resPathName, which ToResName turns into an empty string.
	/// </summary>
	public static string GetSe_resName(SE_IDS id)
	{
		return Singleton<SoundManager>.Instance.ToResName(GetSe_resPathName(id));
	}

	public static string GetVoice_resName(string _key)
	{
		return Singleton<SoundManager>.Instance.ToResName(GetVoice_resPathName(_key));
	}

	public static string GetBgm_resName(BGM_IDS id)
	{
		return Singleton<SoundManager>.Instance.ToResName(GetBgm_resPathName(id));
	}

	#endregion


	#region ロード状態情報取得API(リソースパス名取得)

	/// <summary>
	/// Returns the prefixed path stored at load time, or null when there is no instance or the
	/// lookup yields no entry.
	/// </summary>
	public static string GetSe_resPathName(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return null;
		}

		AudioData data = NullCheckUtil.GetDataFromDictionary<SE_IDS, AudioData>(Singleton<SoundManager>.Instance.m_poolSe, id);
		if (data == null)
		{
			return null;
		}

		return data.ResPathName;
	}

	public static string GetVoice_resPathName(string _key)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return null;
		}

		AudioData data = NullCheckUtil.GetDataFromDictionary<string, AudioData>(Singleton<SoundManager>.Instance.m_poolVoice, _key);
		if (data == null)
		{
			return null;
		}

		return data.ResPathName;
	}

	public static string GetBgm_resPathName(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return null;
		}

		AudioData data = NullCheckUtil.GetDataFromDictionary<BGM_IDS, AudioData>(Singleton<SoundManager>.Instance.m_poolBgm, id);
		if (data == null)
		{
			return null;
		}

		return data.ResPathName;
	}

	/// <summary>
	/// Reads the intro pool, which has entries only for BGMs whose record names an intro file.
	/// </summary>
	public static string GetBgmIntro_resPathName(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return null;
		}

		AudioData data = NullCheckUtil.GetDataFromDictionary<BGM_IDS, AudioData>(Singleton<SoundManager>.Instance.m_poolBgmIntro, id);
		if (data == null)
		{
			return null;
		}

		return data.ResPathName;
	}

	#endregion



	#region BGMの読み込み・解放

	/// <summary>
	/// BGM再生用
	///  BGMを読み込む
	/// </summary>
	/// <param name="id"> 読み込むBGMのID </param>
	public static void LoadBgm(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		// The intro is queued before the main track, and both go into the shared pool;
		// _LoadBgmIntro returns without registering anything when the record has no intro.
		Singleton<SoundManager>.Instance._LoadBgmIntro(id);
		Singleton<SoundManager>.Instance._LoadBgm(id);
	}


	/// <summary>
	/// BGM用読込
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private void _LoadBgm(BGM_IDS id)
	{
		// An existing entry is replaced, so a second LoadBgm for the same id yields a fresh
		// AudioData whose Clip stays null until its own callback fires.
		if (this.m_poolBgm.ContainsKey(id))
		{
			this.m_poolBgm.Remove(id);
		}

		string resPathName = string.Empty;

		// 特殊BGMは個別ファイル名直接指定なので。
		if (id == BGM_IDS.AB_DOWNLOAD)
		{
			resPathName = SoundManager.AB_DOWNLOAD_BGM_PATH;
		}
		else
		{
			s_intro_bgm.Record bgm_data = StaticTextLoader.GetBgmData((int)id);
			if (bgm_data == null)
			{
				// An id with no record is not registered, so later PlayBgm calls for it return
				// false.
				return;
			}

			resPathName = bgm_data.res_bgm;
		}

		// A res_bgm of "bgm/x" becomes "sound/bgm/x", which SplitLoadPathName turns into folder
		// "sound/bgm" and file "x".
		string resPath = this.ToResPathName(resPathName);

		AudioData new_data = new AudioData(resPath);
		this.m_poolBgm.Add(id, new_data);

		string[] _load_path_array = SplitLoadPathName(resPath);
		// The full path is the pool key, and the folder and file name are passed separately for
		// the actual load.
		this.m_audioClip_pool.Load_Add(resPath, _load_path_array[0], _load_path_array[1]);

		// The callback captures this particular AudioData, so if the id is reloaded before it
		// fires, the clip lands in the replaced entry rather than the new one.
		this.m_audioClip_pool.GetAsync(resPath, (_clip) =>
		{
			if (new_data == null)
			{
				return;
			}
			new_data.Clip = _clip;
		});
	}


	/// <summary>
	/// BGMイントロ側読込
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private void _LoadBgmIntro(BGM_IDS id)
	{
		// 特殊BGMなので
		if (id == BGM_IDS.AB_DOWNLOAD)
		{
			return;
		}

		if (this.m_poolBgmIntro.ContainsKey(id))
		{
			this.m_poolBgmIntro.Remove(id);
		}

		s_intro_bgm.Record bgm_data = StaticTextLoader.GetBgmData((int)id);
		if (bgm_data == null)
		{
			return;
		}

		// A blank res_intro means the track has no intro. No entry is added, and PlayBgmWithIntro
		// checks the same field to choose its path.
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(bgm_data.res_intro))
		{
			return;
		}

		string resPath = this.ToResPathName(bgm_data.res_intro);

		AudioData new_data = new AudioData(resPath);
		this.m_poolBgmIntro.Add(id, new_data);

		string[] _load_path_array = SplitLoadPathName(resPath);
		this.m_audioClip_pool.Load_Add(resPath, _load_path_array[0], _load_path_array[1]);

		this.m_audioClip_pool.GetAsync(resPath, (_clip) =>
		{
			if (new_data == null)
			{
				return;
			}
			new_data.Clip = _clip;
		});
	}


	/// <summary>
	/// 読み込んだBGMをリソースプールから削除する
	/// </summary>
	/// <param name="id"> BGMのID </param>
	public static void UnLoadBgm(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		Singleton<SoundManager>.Instance._UnLoadBgm(id);
	}


	/// <summary>
	/// フェード処理終了時にBGMをUnLoadするよう予約する
	/// </summary>
	/// <param name="id"> BGMのID </param>
	public static void ReserveUnLoadBgm(BGM_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		// Only records the id; the unload happens when a later _StopBgm stops a track with that
		// id.
		Singleton<SoundManager>.Instance._ReserveUnLoadBgm(id);
	}


	/// <summary>
	/// SEの読み込み
	/// </summary>
	/// <param name="id"> 読み込むSEのID </param>
	public static void LoadSe(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance._LoadSe(id);
	}


	/// <summary>
	/// SE用読込
	/// </summary>
	/// <param name="id"> SEのID </param>
	private void _LoadSe(SE_IDS id)
	{
		if (this.m_poolSe.ContainsKey(id))
		{
			this.m_poolSe.Remove(id);
		}

		s_se_info.Record se_data = StaticTextLoader.GetSeData((int)id);
		if (se_data == null)
		{
			return;
		}

		string resPath = this.ToResPathName(se_data.path);

		AudioData new_data = new AudioData(resPath);
		// The entry is added before the empty-path check, so an SE whose record has no path still
		// has an entry that _PlaySe finds, but its Clip stays null.
		this.m_poolSe.Add(id, new_data);

		if (string.IsNullOrEmpty(se_data.path))
		{
			return;
		}

		string[] _load_path_array = SplitLoadPathName(resPath);
		this.m_audioClip_pool.Load_Add(resPath, _load_path_array[0], _load_path_array[1]);

		this.m_audioClip_pool.GetAsync(resPath, (_clip) =>
		{
			if (new_data == null)
			{
				return;
			}
			new_data.Clip = _clip;
		});
	}


	/// <summary>
	/// 読み込んだSEをリソースプールから削除する
	/// </summary>
	/// <param name="id"> SEのID </param>
	public static void UnLoadSe(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		Singleton<SoundManager>.Instance._UnLoadSe(id);
	}


	///<summary>
	///読み込んだVoiceをリソースプールから削除する
	///</summary>
	///<param name="key"> Key </param>
	public static void UnLoadVoice(string key)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance._UnLoadVoice(key);
	}



	/// <summary>
	/// Voiceの読み込み
	/// </summary>
	/// <param name="key"> Key </param>
	/// <param name="resName"> リソース名 </param>
	public static void LoadVoice(string key, string resName)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		Singleton<SoundManager>.Instance._LoadVoice(key, resName);
	}


	/// <summary>
	/// Voice用読込
	/// </summary>
	/// <param name="key"> Key </param>
	/// <param name="resName"> リソース名 </param>
	private void _LoadVoice(string key, string resName)
	{
		if (this.m_poolVoice.ContainsKey(key))
		{
			this.m_poolVoice.Remove(key);
		}

		// Unlike BGM and SE, no record is looked up: resName comes straight from the caller and is
		// prefixed as given.
		string resPath = this.ToResPathName(resName);

		AudioData new_data = new AudioData(resPath);
		this.m_poolVoice.Add(key, new_data);

		// The key stays registered even for an empty resName, as in _LoadSe, but nothing is queued
		// in that case.
		if (string.IsNullOrEmpty(resName))
		{
			return;
		}

		string[] _load_path_array = SplitLoadPathName(resPath);
		this.m_audioClip_pool.Load_Add(resPath, _load_path_array[0], _load_path_array[1]);


		this.m_audioClip_pool.GetAsync(resPath, (_clip) =>
		{
			if (new_data == null)
			{
				return;
			}
			new_data.Clip = _clip;
		});
	}




	/// <summary>
	/// BGM用解放
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private void _UnLoadBgm(BGM_IDS id)
	{
		// Removes the entry, unloads its path from the shared pool, and then unloads the intro for
		// the same id. An id without an entry returns here, so its intro is left in place.
		if (this.m_poolBgm.ContainsKey(id) == false)
		{
			return;
		}

		if (this.m_poolBgm[id] == null)
		{
			return;
		}

		string resPath = this.m_poolBgm[id].ResPathName;

		this.m_poolBgm[id] = null;
		this.m_poolBgm.Remove(id);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPath))
		{
			return;
		}

		this.m_audioClip_pool.UnLoad(resPath);


		// イントロ側もUnLoadしておく
		this._UnLoadBgmIntro(id);
	}


	/// <summary>
	/// BGMイントロ側解放
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private void _UnLoadBgmIntro(BGM_IDS id)
	{
		// Also called directly by _StopBgm on an immediate stop, so the intro can be released
		// apart from the main track.
		if (this.m_poolBgmIntro.ContainsKey(id) == false)
		{
			return;
		}

		if (this.m_poolBgmIntro[id] == null)
		{
			return;
		}

		string resPath = this.m_poolBgmIntro[id].ResPathName;

		this.m_poolBgmIntro[id] = null;
		this.m_poolBgmIntro.Remove(id);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPath))
		{
			return;
		}

		this.m_audioClip_pool.UnLoad(resPath);
	}




	/// <summary>
	/// フェード処理終了時にBGMをUnLoadする
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private void _ReserveUnLoadBgm(BGM_IDS id)
	{
		// No duplicate check: reserving the same id twice takes two stops to clear both entries.
		this.m_bgm_unload_reservation_list.Add(id);
	}


	/// <summary>
	/// SE用解放
	/// </summary>
	/// <param name="id"> SEのID </param>
	private void _UnLoadSe(SE_IDS id)
	{
		if (this.m_poolSe.ContainsKey(id) == false)
		{
			return;
		}

		if (this.m_poolSe[id] == null)
		{
			return;
		}

		string resPath = this.m_poolSe[id].ResPathName;

		this.m_poolSe[id] = null;
		this.m_poolSe.Remove(id);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPath))
		{
			return;
		}

		this.m_audioClip_pool.UnLoad(resPath);
	}


	/// <summary>
	///Voice解放
	/// </summary>
	/// <param name="key"> key </param>
	private void _UnLoadVoice(string key)
	{
		// Unlike the BGM and SE variants, a blank key is rejected first; Dictionary.ContainsKey
		// throws on a null key.
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(key))
		{
			return;
		}

		if (this.m_poolVoice.ContainsKey(key) == false)
		{
			return;
		}

		if (this.m_poolVoice[key] == null)
		{
			return;
		}

		string resPath = this.m_poolVoice[key].ResPathName;

		this.m_poolVoice[key] = null;
		this.m_poolVoice.Remove(key);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(resPath))
		{
			return;
		}

		this.m_audioClip_pool.UnLoad(resPath);
	}

	#endregion


	#region データ変換

	/// <summary>
	/// AudioSource取得
	/// </summary>
	/// <param name="type"> 取得するAudioSourceの種類 </param>
	/// <param name="channel"> チャンネル。範囲外の場合は現在のチャンネル </param>
	/// <returns>指定した種類・チャンネルのAudioSource</returns>
	private AudioSource GetAudioSource(eType type, int channel = -1)
	{
		// チャンネル数分のAudioSource作成
		// 初回のみ
		if (this.m_sourceSeArray == null)
		{
			// Every source array is built on the first call of any type, each entry a separate
			// AudioSource component on this GameObject: 20 SE, 2 BGM, 2 BGM intro, 1 voice and 5
			// echo, 30 in all.
			this.m_sourceSeArray = new AudioSource[SE_CHANNEL];
			// Every slot starts as SE_IDS.NONE, so passing NONE to _StopSe or IsSePlaying matches
			// channels that never played.
			this.m_SeIdArray = new SE_IDS[SE_CHANNEL];
			for (int i = 0; i < SE_CHANNEL; i++)
			{
				this.m_sourceSeArray[i] = this.gameObject.AddComponent<AudioSource>();
			}
		}

		if (this.m_sourceBgm == null)
		{
			// BGM作成
			this.m_sourceBgm = new AudioSource[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_sourceBgm[i] = this.gameObject.AddComponent<AudioSource>();
			}
			// Entries start as NONE and are set by _PlayBgm when a track starts on that channel.
			this.m_playingBgmId = new BGM_IDS[BGM_CHANNEL];
		}

		if (this.m_sourceBgmIntro == null)
		{
			// BGMイントロ作成
			this.m_sourceBgmIntro = new AudioSource[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_sourceBgmIntro[i] = this.gameObject.AddComponent<AudioSource>();
			}
			this.m_playingBgmIntroId = new BGM_IDS[BGM_CHANNEL];
		}

		// The single voice source and its echo sources are created together, so a non-null
		// m_sourceVoice implies the echo array exists.
		if (this.m_sourceVoice == null)
		{
			// Voice作成
			this.m_sourceVoice = this.gameObject.AddComponent<AudioSource>();

			// Voice_DelayAudio作成
			this.m_sourceVoiceDelay = new AudioSource[VOICE_DELAY_CHANNEL];
			for (int i = 0; i < VOICE_DELAY_CHANNEL; i++)
			{
				this.m_sourceVoiceDelay[i] = this.gameObject.AddComponent<AudioSource>();
			}
		}

		if (type == eType.Bgm)
		{
			// An out-of-range channel, including the default -1, falls back to m_bgmCurrentCh,
			// which is itself -1 before any BGM has started.
			if (channel < 0 || BGM_CHANNEL <= channel)
			{
				return NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgm, this.m_bgmCurrentCh);
			}
			else
			{
				return NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgm, channel);
			}
		}
		else if (type == eType.BgmIntro)
		{
			if (channel < 0 || BGM_CHANNEL <= channel)
			{
				return NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgmIntro, this.m_bgmCurrentCh);
			}
			else
			{
				return NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgmIntro, channel);
			}
		}
		else if (type == eType.Voice)
		{
			// There is one voice source, and the channel argument is ignored.
			return this.m_sourceVoice;
		}
		else
		{
			// Se returns the source at m_seCurrentCh and ignores the channel argument, so callers
			// advance m_seCurrentCh first, as _PlaySe does.
			return NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceSeArray, this.m_seCurrentCh);
		}
	}



	/// <summary>
	/// リソース名からパスに変換する
	/// </summary>
	/// <param name="_res"></param>
	/// <returns></returns>
	private string ToResPathName(string _res)
	{
		// No separator is inserted: "se/ok" becomes "sound/se/ok".
		return this.AUDIO_CLIP_HEAD_PATH + _res;
	}

	/// <summary>
	/// パスからリソース名に変換する
	/// </summary>
	/// <param name="_resPathName"></param>
	/// <returns></returns>
	private string ToResName(string _resPathName)
	{
		if (_resPathName == null)
		{
			return string.Empty;
		}

		// Drops as many leading characters as the prefix has and does not check what they are:
		// "sound/se/ok" (11 characters) minus 6 gives "se/ok". A path no longer than the prefix
		// yields an empty string.
		int path_head_len = this.AUDIO_CLIP_HEAD_PATH.Length;
		if (_resPathName.Length <= path_head_len)
		{
			return string.Empty;
		}

		string str = _resPathName.Substring(this.AUDIO_CLIP_HEAD_PATH.Length, _resPathName.Length - path_head_len);

		return str;
	}

	/// <summary>
	/// 取得したパス名を[フォルダ]と[ファイル名]に分ける
	/// </summary>
	/// <param name="_resName"></param>
	/// <returns>[0]には[フォルダ][1]には[ファイル名]が入って返ってくる</returns>
	private string[] SplitLoadPathName(string _resName)
	{
		string[] return_array = new string[2];

		if (string.IsNullOrEmpty(_resName))
		{
			return return_array;
		}

		// Splits at the last slash: in "sound/bgm/x" the index is 9, giving ["sound/bgm", "x"].
		// Both elements stay null for an empty input or one without any slash.
		int index = _resName.LastIndexOf('/');

		if (index < 0)
		{
			return return_array;
		}
		// ファイルパスが入ってなかったら。
		else if (_resName.Length <= index)
		{
			return return_array;
		}

		return_array[0] = _resName.Substring(0, index);
		return_array[1] = _resName.Substring(index + 1, _resName.Length - (index + 1));

		return return_array;
	}


	/// <summary>
	/// Returns the per-play multiplier SetVolume stored for a channel, or 1.0 for Voice or a
	/// channel outside the checked range. Each array is created on first use with every entry at
	/// 1.0. Task_FadeIn reads it as its fade target.
	/// </summary>
	private float GetVolumeAmp(eType type, int channel = -1)
	{
		// チャンネル数分のVolume作成
		if (this.m_volumeSeArray == null)
		{
			this.m_volumeSeArray = new float[SE_CHANNEL];
			for (int i = 0; i < SE_CHANNEL; i++)
			{
				this.m_volumeSeArray[i] = 1.0f;
			}
		}

		if (this.m_volumeBgmArray == null)
		{
			// BGMのVolume作成
			this.m_volumeBgmArray = new float[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_volumeBgmArray[i] = 1.0f;
			}
		}

		if (this.m_volumeBgmIntroArray == null)
		{
			// BGMイントロのVolume作成
			this.m_volumeBgmIntroArray = new float[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_volumeBgmIntroArray[i] = 1.0f;
			}
		}

		if (type == eType.Bgm)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				return this.m_volumeBgmArray[channel];
			}
		}
		else if (type == eType.BgmIntro)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				return this.m_volumeBgmIntroArray[channel];
			}
		}
		else if (type == eType.Se)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				return this.m_volumeSeArray[channel];
			}
		}
		return 1.0f;
	}


	/// <summary>
	/// Records the per-play multiplier at play time so a later fade-in can reach it; a channel
	/// outside the checked range is ignored without error.
	/// </summary>
	private void SetVolume(eType type, int channel = -1, float _volume = 1.0f)
	{
		// チャンネル数分のVolume作成
		if (this.m_volumeSeArray == null)
		{
			this.m_volumeSeArray = new float[SE_CHANNEL];
			for (int i = 0; i < SE_CHANNEL; i++)
			{
				this.m_volumeSeArray[i] = 1.0f;
			}
		}

		if (this.m_volumeBgmArray == null)
		{
			// BGMのVolume作成
			this.m_volumeBgmArray = new float[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_volumeBgmArray[i] = 1.0f;
			}
		}

		if (this.m_volumeBgmIntroArray == null)
		{
			// BGMイントロのVolume作成
			this.m_volumeBgmIntroArray = new float[BGM_CHANNEL];
			for (int i = 0; i < BGM_CHANNEL; i++)
			{
				this.m_volumeBgmIntroArray[i] = 1.0f;
			}
		}

		if (type == eType.Bgm)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				this.m_volumeBgmArray[channel] = _volume;
			}
		}
		else if (type == eType.BgmIntro)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				this.m_volumeBgmIntroArray[channel] = _volume;
			}
		}
		else if (type == eType.Se)
		{
			if (0 <= channel && channel < BGM_CHANNEL)
			{
				this.m_volumeSeArray[channel] = _volume;
			}
		}
	}


	#endregion



	#region 再生




	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="id"> BGMのID </param>
	public static bool PlayBgm(BGM_IDS id, double _delay_sec = 0.0f, float _volume = 1.0f, bool no_loop = false)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		// Asking for the track already current is a no-op that reports success, so the track
		// neither restarts nor changes volume.
		if (id == Singleton<SoundManager>.Instance._GetCurrentBgmID())
		{
			return true;
		}

		// 再生中のものを止めてから始める
		SoundManager.StopBgm(0.5f);

		// The old track on the current channel gets a 0.5 s fade-out task, then _PlayBgm moves to
		// the other channel, so the two overlap during the fade. _volume multiplies the BGM master
		// volume.
		return Singleton<SoundManager>.Instance._PlayBgm(id, _delay_sec, -1,  _volume, no_loop);
	}


	/// <summary>
	/// BGMのイントロ側再生
	/// </summary>
	/// <param name="id"> BGMのID </param>
	private static bool PlayBgmIntro(BGM_IDS id, float _volume = 1.0f)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		if (id == Singleton<SoundManager>.Instance._GetCurrentBgmID())
		{
			return true;
		}

		// The intro starts on the channel after the current one, which is the same channel the
		// following _PlayBgm call moves to.
		return Singleton<SoundManager>.Instance._PlayBgmIntro(id, _volume);
	}



	/// <summary>
	/// BGMフェードアウトしながら停止
	/// </summary>
	/// <param name="_sec">フェードアウトにかける秒数</param>

	public static bool StopBgm(float _sec = 0.5f)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}
		// Channel -1 targets the most recently started BGM; the other channel is left alone.
		return Singleton<SoundManager>.Instance._StopBgm(_sec, -1);
	}



	/// <summary>
	/// BGMとイントロの指定をもとに再生を行う
	/// </summary>
	/// <param name="id"> 再生したいBgmのId </param>
	public static void PlayBgmWithIntro(BGM_IDS id)
	{
		if (Singleton<SoundManager>.instance == null)
		{
			return;
		}

		s_intro_bgm.Record bgm_data = StaticTextLoader.GetBgmData((int)id);
		if (bgm_data == null)
		{
			return;
		}

		// イントロが無い場合はBGMのみ再生
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(bgm_data.res_intro))
		{
			// Without an intro the main track starts at once: record vol 80 becomes a 0.8
			// multiplier, and a no_loop of 1 turns looping off.
			PlayBgm(id, 0.0f, bgm_data.vol / 100.0f, bgm_data.no_loop == 1);
		}
		else
		{
			// The intro is scheduled 0.1 s ahead before PlayBgm stops the old track, and the main
			// track is scheduled at delay_ms/1000 + 0.1 s on the same channel index. With delay_ms
			// 4500 the main track starts 4.6 s after the call, 4.5 s after the intro.
			PlayBgmIntro(id, bgm_data.vol / 100.0f);
			PlayBgm(id, ((double)bgm_data.delay_ms / 1000.0f) + BGM_BASE_DELAY, bgm_data.vol / 100.0f, bgm_data.no_loop == 1);
		}
	}


	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="id"> BGMのID </param>
	/// <param name="_delay_sec"> 再生までの時間 </param>
	/// <param name="_channel"> BGMの再生チャンネル、-1の場合は次のチャンネル </param>
	private bool _PlayBgm(BGM_IDS id, double _delay_sec = 0.0f, int _channel = -1, float _volume = 1.0f, bool no_loop = false)
	{
		// Moves to the other channel first; a valid explicit _channel then overrides it. Fades
		// still queued on that channel are dropped, so a leftover fade from its previous track
		// stops changing the source that is about to be reused.
		this.m_bgmCurrentCh = (int)Mathf.Repeat(this.m_bgmCurrentCh + 1, BGM_CHANNEL);

		if (_channel >= 0 && _channel < BGM_CHANNEL)
		{
			this.m_bgmCurrentCh = _channel;
		}

		ForceRemoveTasks(eType.Bgm, this.m_bgmCurrentCh);

		// Stored so Task_FadeIn can later fade up to this multiplier.
		this.SetVolume(eType.Bgm, this.m_bgmCurrentCh, _volume);

		AudioData data = NullCheckUtil.GetDataFromDictionary<BGM_IDS, AudioData>(this.m_poolBgm, id);
		// Returning false here leaves the channel already advanced and its stored multiplier
		// already changed, and the old track is still fading out from PlayBgm.
		if (data == null)
		{
			return false;
		}

		AudioSource source = GetAudioSource(eType.Bgm, this.m_bgmCurrentCh);
		if (source == null)
		{
			return false;
		}

		source.loop = !no_loop;

		// BGMに変更
		source.clip = data.Clip;

		// BGM master volume × per-play multiplier, for example 0.8 × 0.7 = 0.56, the same product
		// the bgmMasterVolume setter rebuilds from the record.
		source.volume = this.bgmMasterVolume * _volume;

		// A positive delay uses the DSP clock, which PlayBgmWithIntro relies on to start the main
		// track after the intro; zero or less starts at once.
		if (_delay_sec > 0.0)
		{
			source.PlayScheduled(AudioSettings.dspTime + _delay_sec);
		}
		else
		{
			source.Play();
		}

		// Recorded so _GetCurrentBgmID can report this id while the source plays.
		this.m_playingBgmId[this.m_bgmCurrentCh] = id;

		return true;
	}

	private bool _PlayBgmIntro(BGM_IDS id, float _volume = 1.0f)
	{
		// Leaves m_bgmCurrentCh unchanged: it computes the next channel and leaves the advance to
		// the _PlayBgm call that follows in PlayBgmWithIntro.
		int _channel = (int)Mathf.Repeat(this.m_bgmCurrentCh + 1, BGM_CHANNEL);

		ForceRemoveTasks(eType.BgmIntro, _channel);

		this.SetVolume(eType.BgmIntro, _channel, _volume);

		AudioData data = NullCheckUtil.GetDataFromDictionary<BGM_IDS, AudioData>(this.m_poolBgmIntro, id);
		if (data == null)
		{
			return false;
		}

		AudioSource source = GetAudioSource(eType.BgmIntro, _channel);

		if (source == null)
		{
			return false;
		}

		// The intro plays once and the looping main track takes over.
		source.loop = false;

		// BGMに変更
		source.clip = data.Clip;

		source.volume = this.bgmMasterVolume * _volume;

		// Always scheduled at the base delay, the point the main track's delay is measured from.
		source.PlayScheduled(AudioSettings.dspTime + BGM_BASE_DELAY);

		this.m_playingBgmIntroId[_channel] = id;

		return true;
	}

	/// <summary>
	/// BGMをすべてのチャンネルで停止
	/// </summary>
	private bool _StopAllBgm(float _sec = 0.5f)
	{
		// Then runs _StopBgm on both channels, each queuing its own fade, or stopping at once when
		// _sec is 0.
		this.ForceRemoveAllTasks(eType.Bgm);

		for (int i = 0; i < BGM_CHANNEL; i++)
		{
			_StopBgm(_sec, i);
		}

		return true;
	}


	/// <summary>
	/// BGMフェードアウトしながら停止
	/// </summary>
	/// <param name="_sec">フェードアウトにかける秒数</param>
	/// <param name="_channel">フェードアウトする仮想チャンネルを指定する場合、0以上の値(0～BGM_CHANNEL-1のint値)を指定。-1の場合、最後に再生したBGM。</param>
	private bool _StopBgm(float _sec = 0.5f, int _channel = -1)
	{
		// -1 means the current channel. Tasks on that channel for both the main and intro sources
		// are dropped first, so this fade replaces any fade already running there instead of
		// running two at once.
		int num = _channel < 0 ? this.m_bgmCurrentCh : _channel;

		ForceRemoveTasks(eType.Bgm, num);
		ForceRemoveTasks(eType.BgmIntro, num);

		AudioSource source_intro = GetAudioSource(eType.BgmIntro, num);

		// Read before anything stops. A channel with neither source playing yields NONE, so
		// reservations are consumed only for a track or intro that is actually playing.
		var bgm_id = this._GetCurrentBgmID(num);

		bool is_unload_bgm = false;

		foreach(var i in this.m_bgm_unload_reservation_list)
		{
			if (bgm_id == i)
			{
				is_unload_bgm = true;
				break;
			}
		}

		// Removes a single occurrence. The reservation is consumed here whether the unload happens
		// now or at the end of the fade.
		if (is_unload_bgm)
		{
			this.m_bgm_unload_reservation_list.Remove(bgm_id);
		}

		// The intro is handled whenever its source still holds a clip, even if the intro has
		// already finished playing.
		if (source_intro != null && source_intro.clip != null)
		{
			if (_sec > 0.0f)
			{
				// The intro fade carries the same bgm_id as the main fade. Whichever finishes
				// first unloads both through _UnLoadBgm, and the second finds no entry and
				// returns.
				m_active_sound_tasks.Add( new SoundTask()
				{
					task_type = SoundTask.eTaskType.FadeOut,
					sound_type = eType.BgmIntro,
					active_chanel = num,
					fade_sec = _sec,
					bgm_id = (is_unload_bgm) ? bgm_id : BGM_IDS.NONE,
					max_vol = source_intro.volume,
				});
			}
			else
			{
				// An immediate stop unloads only the intro here; the main track is unloaded
				// further down.
				source_intro.Stop();

				if (is_unload_bgm)
				{
					this._UnLoadBgmIntro(bgm_id);
				}
			}
		}


		AudioSource source = GetAudioSource(eType.Bgm, num);
		// Returns false when the main source has no clip, after the intro branch has already run.
		if (source == null || source.clip == null)
		{
			return false;
		}

		// Fades from the source's present volume to zero over _sec: 0.56 over 0.5 s is 0.28 after
		// 0.25 s.
		if (_sec > 0.0f)
		{
			m_active_sound_tasks.Add(new SoundTask()
			{
				task_type = SoundTask.eTaskType.FadeOut,
				sound_type = eType.Bgm,
				active_chanel = num,
				fade_sec = _sec,
				bgm_id = (is_unload_bgm) ? bgm_id : BGM_IDS.NONE,
				max_vol  = source.volume,
			});
		}
		else
		{

			source.Stop();
			if (is_unload_bgm)
			{
				this._UnLoadBgm(bgm_id);
			}
		}

		return true;
	}


	/// <summary>
	/// Reports the singleton's current id, preferring the intro's id while the intro is playing.
	/// </summary>
	public BGM_IDS GetCurrentBgmId()
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return BGM_IDS.NONE;
		}

		return Singleton<SoundManager>.Instance._GetCurrentBgmID();
	}



	/// <summary>
	/// 現在再生されているBGMのIDを返す
	/// </summary>
	/// <param name="channel">取得したいBGMのチャンネル。-1～BGM_CHANNELまでの値。-1は最後に再生したBGM</param>
	/// <returns></returns>
	private BGM_IDS _GetCurrentBgmID(int channel = -1)
	{
		// Checks the intro source first, so during an intro the id comes from m_playingBgmIntroId.
		// Otherwise it is the id on the main source, or NONE when that source is not playing,
		// which lets PlayBgm restart a finished no_loop track.
		BGM_IDS bgm_id;

		bgm_id = this._GetCurrentBgmIDByIntro(channel);

		if (bgm_id != BGM_IDS.NONE)
		{
			return bgm_id;
		}


		int num = (0 <= channel && channel < BGM_CHANNEL) ? channel : this.m_bgmCurrentCh;

		AudioSource source = NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgm, num);
		if (source == null || source.isPlaying == false)
		{
			return BGM_IDS.NONE;
		}

		return m_playingBgmId[num];
	}

	private BGM_IDS _GetCurrentBgmIDByIntro(int channel = -1)
	{
		// An out-of-range channel falls back to the current channel, as in _GetCurrentBgmID.
		int num = (0 <= channel && channel < BGM_CHANNEL) ? channel : this.m_bgmCurrentCh;

		AudioSource source = NullCheckUtil.GetDataFromList<AudioSource>(this.m_sourceBgmIntro, num);
		if (source == null || source.isPlaying == false)
		{
			return BGM_IDS.NONE;
		}

		return m_playingBgmIntroId[num];
	}








	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="id"> SEのID </param>
	public static bool PlaySe(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		return Singleton<SoundManager>.Instance._PlaySe(id);
	}


	/// <summary>
	/// SE再生内部
	/// </summary>
	/// <param name="id"> SEのID </param>
	private bool _PlaySe(SE_IDS id)
	{
		// 再生するチャンネル制御
		// SEは同時に鳴らしたいのでBGMと違って、常に別のチャンネルを使う
		// 最初の1回目は0になります
		this.m_seCurrentCh = (int)Mathf.Repeat(this.m_seCurrentCh + 1, SE_CHANNEL);

		// The channel has already advanced, so a call for an unloaded id still moves the rotation
		// by one.
		AudioData data = NullCheckUtil.GetDataFromDictionary<SE_IDS, AudioData>(this.m_poolSe, id);
		if (data == null)
		{
			return false;
		}

		AudioSource source = null;

		// No channel argument: GetAudioSource returns the source at m_seCurrentCh, set just above.
		source = GetAudioSource(eType.Se);

		if (source == null)
		{
			return false;
		}

		// Without a record the SE plays at a multiplier of 1.0 and does not loop.
		s_se_info.Record se_data = StaticTextLoader.GetSeData((int)id);
		float prm_vol = 1.0f;
		bool prm_is_loop = false;
		if (se_data != null)
		{
			prm_vol = se_data.vol / 100.0f;
			prm_is_loop = (se_data.is_loop == 1);
		}

		// Master 0.5 with record vol 80 gives 0.4.
		source.volume = this.seMasterVolume * prm_vol;

		source.loop = prm_is_loop;

		// A looping SE must own source.clip to repeat; a one-shot uses PlayOneShot, which layers
		// the sound without replacing source.clip.
		if(prm_is_loop)
		{
			source.clip = data.Clip;
			source.Play();
		}
		else
		{
			source.PlayOneShot(data.Clip);
		}

		// Recorded per channel so _StopSe, IsSePlaying, ChangeTargetSeVol and ResetSeVol find
		// every channel last used for this id; twenty SE calls later the slot holds another id.
		this.m_SeIdArray[this.m_seCurrentCh] = id;

		return true;
	}

	/// <summary>
	/// SEをすべて停止
	/// </summary>
	public static void StopSeAll()
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}

		Singleton<SoundManager>.Instance._StopSeAll();
	}


	/// <summary>
	/// SEをすべて停止
	/// </summary>
	private void _StopSeAll()
	{
		// Stops all twenty channels, one-shots included. The recorded ids stay, so IsSePlaying
		// reads false for them afterwards.
		foreach (var source in this.m_sourceSeArray)
		{
			source.Stop();
		}
	}


	/// <summary>
	/// SE停止
	/// </summary>
	/// <param name="id"> SEのID </param>
	public static void StopSe(SE_IDS id)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance._StopSe(id);
	}

	/// <summary>
	/// SE停止内部
	/// </summary>
	/// <param name="id"> 停止したいSEID </param>
	private void _StopSe( SE_IDS id )
	{
		// Stops every channel whose last recorded id matches, including channels that had already
		// finished.
		for( int i = 0; i < this.m_SeIdArray.Length; i++ ){
			if( this.m_SeIdArray[ i ] == id ){
				this.m_sourceSeArray[ i ].Stop();
			}
		}
	}


	/// <summary>
	/// SE再生中かの判定
	/// </summary>
	/// <param name="id"> 再生中か確認したいSEID </param>
	/// <returns> SE再生中はtrue 再生していないならfalse </returns>
	public bool IsSePlaying( SE_IDS id )
	{
		// True if any channel last used for this id is still playing; once true, later channels
		// are not read.
		bool result = false;
		for( int i = 0; i < this.m_SeIdArray.Length; i++ ){
			if( this.m_SeIdArray[ i ] == id ){
				if( result == false ){
					result = this.m_sourceSeArray[ i ].isPlaying;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// SEの音量調整
	/// </summary>
	/// <param name="id"> 音量調整したいSEID </param>
	/// <param name="vol">   音量 </param>
	public void ChangeTargetSeVol( SE_IDS id, float vol )
	{
		// Sets the raw volume without the SE master volume, only on channels already holding this
		// id. The next _PlaySe of the id recomputes master × record vol.
		for( int i = 0; i < this.m_SeIdArray.Length; i++ ){
			if( this.m_SeIdArray[ i ] == id ){
				this.m_sourceSeArray[ i ].volume = vol;
			}
		}
	}

	/// <summary>
	/// SEの音量リセット
	/// </summary>
	/// <param name="id"> 音量調整済みのSEID </param>
	public void ResetSeVol( SE_IDS id )
	{
		// Restores master × record vol / 100 on matching channels, undoing ChangeTargetSeVol.
		var se_data = StaticTextLoader.GetSeData((int)id);
		for( int i = 0; i < this.m_SeIdArray.Length; i++ ){
			if( this.m_SeIdArray[ i ] == id ){
				this.m_sourceSeArray[ i ].volume = this.seMasterVolume * se_data.vol / 100;
			}
		}
	}


	/// <summary>
	///Voice再生
	/// </summary>
	/// <param name="key"> key </param>
	/// <param name="delay_sec"> 再生を遅延する時間 </param>
	public static bool PlayVoice(string key, double delay_sec = 0.0f, float _volume = 1.0f, bool use_echo = false)
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		return Singleton<SoundManager>.Instance._PlayVoice(key, delay_sec, _volume, use_echo);
	}


	/// <summary>
	///Voice再生内部
	/// </summary>
	/// <param name="key"> Key </param>
	private bool _PlayVoice(string key, double delay_sec = 0.0f, float _volume = 1.0f, bool use_echo = false)
	{
		// Looks up the string key given to LoadVoice. With one voice source, a scheduled echo
		// voice replaces its clip, while the plain path layers with PlayOneShot.
		AudioData data = NullCheckUtil.GetDataFromDictionary<string, AudioData>(this.m_poolVoice, key);
		if (data == null)
		{
			return false;
		}

		AudioSource source = null;

		source = GetAudioSource(eType.Voice);

		if (source == null)
		{
			return false;
		}

		// The voice volume starts from the master voice volume.
		source.volume = this.voiceMasterVolume;

		if (use_echo)
		{
			// With echo, the dry voice is halved and scheduled 0.1 s ahead, and every echo source
			// plays the same clip; echo 0 starts together with the dry voice and each later echo
			// 0.17 s after the one before.
			source.volume *= VOICE_DELAY_VOL;
			source.clip = data.Clip;
			source.PlayScheduled(AudioSettings.dspTime + BGM_BASE_DELAY);

			for (int i = 0; i < this.m_sourceVoiceDelay.Length; i++)
			{
				this.m_sourceVoiceDelay[i].clip = data.Clip;
				this.m_sourceVoiceDelay[i].volume = this.voiceMasterVolume * (1.0f - VOICE_DELAY_DECAY * (i + 1)) * VOICE_DELAY_VOL;
				this.m_sourceVoiceDelay[i].PlayScheduled(AudioSettings.dspTime + BGM_BASE_DELAY + VOICE_DELAY_TIME * i);
			}
		}
		else
		{
			// Without echo the voice starts at once through PlayOneShot, and any echo sources from
			// an earlier call keep playing.
			source.PlayOneShot(data.Clip);
		}

		return true;
	}

	public static bool IsVoicePlaying()
	{
		if(Singleton<SoundManager>.Instance == null)
		{
			return false;
		}

		return Singleton<SoundManager>.Instance._IsVoicePlaying();
	}

	/// <summary>
	/// Voice再生中か判定
	/// </summary>
	/// <returns></returns>
	private bool _IsVoicePlaying()
	{
		// Checks only the main voice source, not the echo sources.
		return m_sourceVoice.isPlaying;
	}

	///<summary>
	///Voice停止
	///</summary>
	public static void StopVoice()
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance._StopVoice();
	}


	/// <summary>
	/// Voice停止
	/// </summary>
	private void _StopVoice()
	{
		// Stops only the main source; echo sources scheduled by a use_echo call keep playing.
		AudioSource source = GetAudioSource(eType.Voice);

		( source ).Stop();
	}

	#endregion




	#region サウンドタスク

	const float _FADE_POWER_BGM = 1.0f;
	const float _FADE_POWER_SE = 2.0f;

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Fades advance only while this component updates, by Time.deltaTime, so they follow
		// scaled time and stall while Time.timeScale is 0.
		this.Exec_SoundTasks();
	}

	/// <summary>
	/// ソースに対しての操作をタスクとして扱い、Updateで実行する。
	/// </summary>
	void Exec_SoundTasks()
	{
		float delta_sec = Time.deltaTime;
		var task_count = m_active_sound_tasks.Count;
		// Walks backwards so RemoveAt(i) does not shift the tasks still to be visited.
		for (int i = task_count - 1; i >= 0; i--)
		{
			// A null entry counts as finished and is removed.
			var task_end_flag = true;

			var task = NullCheckUtil.GetDataFromList<SoundTask>(m_active_sound_tasks, i);
			if (task != null)
			{
				task.active_sec += delta_sec;
				task.active_frame_count += 1;


				task_end_flag = this._Exec_SourceTasks(task);
			}

			if (task_end_flag)
			{
				m_active_sound_tasks.RemoveAt(i);
			}
		}

	}


	/// <summary>
	/// ソースに対しての操作をタスクとして扱い、Updateで実行する。
	/// </summary>
	private bool _Exec_SourceTasks(SoundTask _task)
	{
		var task_end_flag = false;

		// Each handler returns true when its task is done, and Exec_SoundTasks then removes it.
		switch (_task.task_type)
		{
			case SoundTask.eTaskType.CrossFade:
				task_end_flag = this.Task_CrossFade(_task);
				break;
			case SoundTask.eTaskType.FadeIn:
				task_end_flag = this.Task_FadeIn(_task);
				break;
			case SoundTask.eTaskType.FadeOut:
				task_end_flag = this.Task_FadeOut(_task);
				break;
		}

		return task_end_flag;
	}



	#region サウンドタスク(おおもと)


	private bool Task_CrossFade(SoundTask _task)
	{
		var task_end_flag = true;

		// アクティブ側SoundSource
		AudioSource active_source = this.GetAudioSource(_task.sound_type, _task.active_chanel);
		// Either source being missing ends the task at once.
		if (active_source == null)
		{
			return task_end_flag;
		}

		// ネクスト側SoundSource
		AudioSource next_source = this.GetAudioSource(_task.sound_type, _task.next_chanel);
		if (next_source == null)
		{
			return task_end_flag;
		}


		// Progress is elapsed / fade_sec, or 1 at once when fade_sec is 0 or less. At 0.3 s into a
		// 1.2 s fade, progress is 0.25: the next source is at 0.25 × master and the active source
		// at 0.75 × master.
		var active_normalize = (_task.fade_sec <= 0.0f) ? 1.0f : (_task.active_sec / _task.fade_sec);

		this._Task_FadeIn_Volume(next_source, active_normalize, _task.masterVolume);
		this._Task_FadeOut_Volume(active_source, active_normalize, _task.masterVolume);



		task_end_flag = (active_normalize >= 1.0f);

		// Only the outgoing source is stopped; the incoming one keeps playing at the master
		// volume.
		if (task_end_flag)
		{
			active_source.Stop();
		}

		return task_end_flag;
	}


	private bool Task_FadeIn(SoundTask _task)
	{
		var task_end_flag = true;

		// アクティブ側SoundSource
		AudioSource active_source = this.GetAudioSource(_task.sound_type, _task.active_chanel);
		if (active_source == null)
		{
			return task_end_flag;
		}

		// The target is the per-play multiplier stored by SetVolume, read for the Bgm type
		// whatever sound_type is, times the task's master volume. A multiplier of 0.7 at progress
		// 0.5 gives 0.35 × master.
		var active_normalize = (_task.fade_sec <= 0.0f) ? 1.0f : (_task.active_sec / _task.fade_sec);
		this._Task_FadeIn_Volume(active_source, active_normalize * this.GetVolumeAmp(eType.Bgm, _task.active_chanel), _task.masterVolume);

		// Ends once progress reaches 1, with the source left playing at the target volume.
		task_end_flag = (active_normalize >= 1.0f);

		return task_end_flag;
	}


	private bool Task_FadeOut(SoundTask _task)
	{
		var task_end_flag = true;

		// アクティブ側SoundSource
		AudioSource active_source = this.GetAudioSource(_task.sound_type, _task.active_chanel);
		if (active_source == null)
		{
			return task_end_flag;
		}

		// Starts from max_vol captured when the fade was queued, so a master-volume change during
		// the fade is overwritten on the next frame.
		var progress = (_task.fade_sec <= 0.0f) ? 1.0f : (_task.active_sec / _task.fade_sec);
		this._Task_FadeOut_Volume(active_source, progress, _task.max_vol);


		task_end_flag = (progress >= 1.0f);

		// 1.0f以上(タスク終了)なら
		if (task_end_flag)
		{
			// Stopping here is what makes _GetCurrentBgmID report NONE for this channel from now
			// on.
			active_source.Stop();

			// BGM消しておく。
			if (_task.bgm_id != BGM_IDS.NONE)
			{
				// bgm_id is NONE unless a reservation matched in _StopBgm, so only reserved tracks
				// are unloaded here.
				this._UnLoadBgm(_task.bgm_id);
			}
		}

		return task_end_flag;
	}

	#endregion


	/// <summary>
	/// 音量調整関数。
	/// </summary>
	private void _Task_FadeIn_Volume(AudioSource _source, float _active_normalize, float masterVolume)
	{
		// Clamp01 keeps the result within 0..masterVolume even when progress passes 1 on the last
		// frame.
		_source.volume = masterVolume * Mathf.Clamp01(_active_normalize);
	}


	/// <summary>
	/// 音量調整関数。
	/// </summary>
	private void _Task_FadeOut_Volume(AudioSource _source, float _progress, float max_volume)
	{
		// Linear from max_volume at progress 0 to zero at 1: a max of 0.6 at progress 0.5 gives
		// 0.3.
		_source.volume = max_volume * (1.0f - _progress);
	}


	/// <summary>
	/// A null task is not a first frame. Counts 0 and 1 both count as first, since Exec_SoundTasks
	/// increments before calling the handler.
	/// </summary>
	private bool IsFirstFrameTask(SoundTask _task)
	{
		if (_task == null)
		{
			return false;
		}


		return (_task.active_frame_count <= 1);
	}





	/// <summary>
	/// Unlike ForceRemoveTasks, stops the sources each task acts on, including a CrossFade's next
	/// source, and resets them to the task's master volume before clearing the list.
	/// </summary>
	private void ForceRemoveAllTasks()
	{
		foreach (var task in m_active_sound_tasks)
		{
			// アクティブ側SoundSource
			var active_source = this.GetAudioSource(task.sound_type, task.active_chanel);
			if(active_source)
			{
				active_source.Stop();
				active_source.volume = task.masterVolume;
			}

			if(task.task_type == SoundTask.eTaskType.CrossFade)
			{
				var next_source = this.GetAudioSource(task.sound_type, task.next_chanel);
				if (next_source)
				{
					next_source.Stop();
					next_source.volume = task.masterVolume;
				}
			}
		}

		m_active_sound_tasks.Clear();
	}

	/// <summary>
	/// Stops and resets the sources of tasks of the given type, then clears the entire task list,
	/// tasks of other types included.
	/// </summary>
	private void ForceRemoveAllTasks(eType _type)
	{
		List<int> remove_list = m_active_sound_tasks.Where(_item => _item.sound_type == _type)
			.Select((_item, _index) => _index)
			.OrderByDescending(_item => _item)
			.ToList();

		foreach (var remove_index in remove_list)
		{
			// アクティブ側SoundSource
			var active_source = this.GetAudioSource(m_active_sound_tasks[remove_index].sound_type, m_active_sound_tasks[remove_index].active_chanel);
			if (active_source)
			{
				active_source.Stop();
				active_source.volume = m_active_sound_tasks[remove_index].masterVolume;
			}

			if (m_active_sound_tasks[remove_index].task_type == SoundTask.eTaskType.CrossFade)
			{
				var next_source = this.GetAudioSource(m_active_sound_tasks[remove_index].sound_type, m_active_sound_tasks[remove_index].next_chanel);
				if (next_source)
				{
					next_source.Stop();
					next_source.volume = m_active_sound_tasks[remove_index].masterVolume;
				}
			}
		}

		m_active_sound_tasks.Clear();
	}


	private void ForceRemoveTasks(eType _type, int _channel)
	{
		// Pairs each task with its position before filtering, then removes indices in descending
		// order so earlier indices stay valid. CrossFade tasks match on either channel. Sources
		// are left as they are, so a cut-off fade leaves its source at the volume it had reached.
		List<int> remove_list = m_active_sound_tasks.Select((_item, _index) => new { _item, _index })
														.Where(_pair => _pair._item.sound_type == _type)
														.Where(_pair =>
														{
															if(_pair._item.task_type == SoundTask.eTaskType.CrossFade)
															{
																return (_pair._item.active_chanel == _channel || _pair._item.next_chanel == _channel);
															}

															return (_pair._item.active_chanel == _channel);
														})
															.Select(_pair => _pair._index)
															.OrderByDescending(_item => _item)
															.ToList();

		foreach (var remove_index in remove_list)
		{
			m_active_sound_tasks.RemoveAt(remove_index);
		}
	}



	#endregion





}
