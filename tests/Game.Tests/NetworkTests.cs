/*
 * Sends NetManager requests to a local game server and checks what lands in the server's state, in
 * DB and in SaveDataManager. Each test boots a host to the title. It then either sends a
 * ConnectionRequest directly through Request, which attaches a Caller component to receive the
 * callback, or presses through screens with PlayerSteps. Request pumps frames until the caller is
 * answered or the server-error popup is running, so a refused request returns with no answers
 * instead of stalling. Some tests point the game at another server through GAME_SERVER_URL, and
 * some empty DB or the resource pools first because these outlive a host within the process.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's requests through NetManager against the game server stand-in, made as the game's
/// screens make them: a ConnectionRequest with its input, answered by OnNetworkCallback on the target.
/// </summary>
public class NetworkTests
{
	/// <summary>The screen that asked: NetManager calls it back by SendMessage.</summary>
	public class Caller : MonoBehaviour
	{
		/// <summary>
		/// Counts of the two callbacks: answered 1 marks a request that succeeded, 0 one that
		/// failed, and cancelled counts closes from the error popup.
		/// </summary>
		public int answered;
		public int cancelled;

		/// <summary>
		/// These private methods are reached by name through SendMessage, so a rename would leave
		/// both counters at zero.
		/// </summary>
		void OnNetworkCallback(ConnectionRequest _req) { answered++; }
		void OnCancelNetworkCallback(ConnectionRequest _req) { cancelled++; }
	}

	/// <summary>
	/// Frame budget for Pump; past it the assertion fails instead of waiting on.
	/// </summary>
	const int FRAMES = 600;

	/// <summary>
	/// Lets the caller change the server's state before Start, so the boot already sees the change,
	/// then pumps to the title.
	/// </summary>
	static GameHost Boot(string _dataPath = null, Action<GameServer> _beforeStart = null)
	{
		var host = new GameHost(null, _dataPath);
		if (_beforeStart != null) _beforeStart(host.Server);
		host.Start();
		Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
		return host;
	}

	/// <summary>The server-error popup once it is open (null before).</summary>
	static Popup_ServerError ErrorPopup
	{
		get
		{
			var popup = UnityEngine.Object.FindObjectOfType<Popup_ServerError>();
			// A popup that is still opening or closing counts as not open.
			return popup != null && popup.GetState() == PopupQue.eState.Running ? popup : null;
		}
	}

	static void Pump(Func<bool> _until) { Assert.True(Engine.RunUntil(_until, FRAMES)); }

	/// <summary>Sends one request as a screen does and pumps frames until it is answered or an error popup is up.</summary>
	static Caller Request(CONNECTION_TYPE _type, params object[] _input)
	{
		var caller = new GameObject("caller").AddComponent<Caller>();
		var req = new ConnectionRequest(_type, true);
		// CALLBACK with postTarget routes the answer to this Caller; each request gets its own
		// GameObject, so counts never mix between requests.
		req.postAction = POST_ACTION_TYPE.CALLBACK;
		req.postTarget = caller.transform;
		req.input.AddRange(_input);
		Singleton<NetManager>.Instance.RequestConnection(req);
		// Stops on either outcome; callers then assert answered for success or ErrorPopup for
		// refusal.
		Pump(() => caller.answered > 0 || ErrorPopup != null);
		return caller;
	}

	// one draw, with the input as GachaController adds it: id, time, today's GP draws, multiple, ticket, movie
	static Caller DrawGacha(int _gachaId, int _movie = 0)
	{
		// Today's GP draws, multiple and ticket are all 0, so this is one single draw, paid in
		// eggs unless _movie is 1.
		return Request(CONNECTION_TYPE.DRAW_GACHA, _gachaId, TimeManager.serverTime, 0, 0, 0, _movie);
	}

	#region answered requests

	[Fact]
	public void TheStartFillsDBWithTheSeedsUnitsItemsAndStages()
	{
		using (var host = Boot())
		{
			PlayerState s = host.Server.State;
			// Units compare as sorted lists; each item's server amount is checked against the DB
			// row with its id, and Single fails on a missing or duplicated row.
			Assert.Equal(s.Units.OrderBy(x => x), DB.mUserUnit.Select(x => x.unitId).OrderBy(x => x));
			Assert.Equal(s.Items.Select(x => x.Value), s.Items.Keys.Select(id => DB.mUserItem.Single(x => x.itemId == id).amount));
			// Server keys are compared in their own order against sorted DB ids, so the keys must
			// come in ascending order for this to pass.
			Assert.Equal(s.Stages.Keys, DB.mUserStage.Select(x => x.stageId).OrderBy(x => x));
			Assert.Equal(s.Jobs.Keys, DB.mUserJobUnit.Select(x => x.jobUnitId).OrderBy(x => x));
			Assert.Equal(s.Seed.gachas.Select(x => x.id), DB.mGachaData.Select(x => x.gachaId));
			Assert.Equal(s.GoldEggSum, DB.mUser.gold_egg_sum);
		}
	}

	[Fact]
	public void SettingTheUserNameChangesTheServersUserAndDB()
	{
		using (var host = Boot())
		{
			Caller caller = Request(CONNECTION_TYPE.SET_USER_NAME, "ぐでたま");

			Assert.Equal(1, caller.answered);
			Assert.Equal("ぐでたま", host.Server.State.NickName);
			Assert.Equal("ぐでたま", DB.mUser.nickName);
		}
	}

	[Fact]
	public void AGachaDrawSpendsTheEggsOnTheServerAndBringsWhatWasDrawn()
	{
		using (var host = Boot())
		{
			PlayerState s = host.Server.State;
			int eggs = s.GoldEggSum;
			int price = s.Seed.gachas[0].single_price;

			Caller caller = DrawGacha(s.Seed.gachas[0].id);

			Assert.Equal(1, caller.answered);
			// The server takes the single price from the egg sum, DB follows the answer, and the
			// one drawn asset is the only entry in DB.mAssetData.
			Assert.Equal(eggs - price, s.GoldEggSum);
			Assert.Equal(s.GoldEggSum, DB.mUser.gold_egg_sum);
			Assert.Single(DB.mAssetData);
		}
	}

	[Fact]
	public void TheDaysFirstMovieDrawOfferedOnTheGachaScreenSucceedsAndASecondIsRefused()
	{
		using (var host = Boot())
		{
			SeedGacha gacha = host.Server.State.Seed.gachas[0];
			PlayerSteps.EnterScene(host, SceneManager.eScene.Gacha, 3000);
			int eggs = host.Server.State.GoldEggSum;

			// the day's first visit offers the movie draw; once it is drawn, the next one is a day away
			PlayerSteps.RunningPopup<Popup_LuckyChance>().OnPressPlay();
			// The movie draw shows as the next movie time moving past the server's now; the egg
			// sum stays the same, as this draw costs no eggs.
			Pump(() => DB.mGachaData[0].nextMovieTime > TimeManager.serverTime);
			Assert.Equal(eggs, host.Server.State.GoldEggSum);

			// A second movie draw the same day is refused: the error popup opens and the callback
			// is never called.
			Caller caller = DrawGacha(gacha.id, 1);
			Assert.NotNull(ErrorPopup);
			Assert.Equal(0, caller.answered);
		}
	}

	[Fact]
	public void BeginningAStageBringsItsEnemiesAsTheProgress()
	{
		using (var host = Boot())
		{
			SeedStage stage = host.Server.State.Seed.stages[0];

			Assert.Equal(1, Request(CONNECTION_TYPE.BEGIN_STAGE, stage.id).answered);

			Assert.Equal(stage.id, DB.mUserStageProgress.stageId);
			// The progress's enemies must follow the stage's enemy_ids in the same order.
			Assert.Equal(stage.enemy_ids, DB.mUserStageProgress.enemyData.Select(x => x.enemyId));
		}
	}

	[Fact]
	public void UsingTheTreasureMapFromTheHomeMenuBeginsItsStageOnTheServer()
	{
		// DB and the static resource pools outlive an earlier start in this process: its stage and its pooled objects are gone
		DB.mUserStageProgress = null;
		using (var host = Boot())
		{
			StaticResourcePool.UnLoad_All();
			PlayerState s = host.Server.State;
			// Single requires exactly one seed stage tied to an item; that item is the treasure
			// map used below.
			SeedStage mapStage = s.Seed.stages.Single(x => x.item_id > 0);
			PlayerSteps.EnterScene(host, SceneManager.eScene.Home, 3000);

			UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressMenu();
			// the menu HomeController made and wired (the scene's prefab holds an unwired one too)
			UnityEngine.Object.FindObjectsOfType<MenuUIView>().Single(_menu => _menu.onPressMap != null).OnPressMap();
			var hunt = PlayerSteps.RunningPopup<Popup_TreasureHunt>();
			// The item icon appears some frames after the popup runs, so it is waited for before
			// the press.
			Pump(() => hunt.GetComponentInChildren<UIIcon.IconItem>() != null);
			hunt.GetComponentInChildren<UIIcon.IconItem>().PressIcon();
			PlayerSteps.RunningPopup<Popup_UseTresureMap>().OnPressUse();

			Assert.True(host.RunUntilScene(SceneManager.eScene.MainGame, 3000));
			Pump(() => s.Progress != null);
			Assert.Equal(mapStage.id, s.Progress.StageId);
			// Using the map starts a progress on its stage and consumes the map, leaving an amount
			// of 0.
			Assert.Equal(0, s.ItemAmount(mapStage.item_id));
			// a later start in this process finds the pools empty
			StaticResourcePool.UnLoad_All();
		}
	}

	[Fact]
	public void TheBossEventsStagesRankingAndRewardsAreReadIntoDB()
	{
		using (var host = Boot())
		{
			SeedBossEvent ev = host.Server.State.Seed.boss_event;

			// Each event request takes the event id, and each answer fills one DB list.
			Assert.Equal(1, Request(CONNECTION_TYPE.EVENT_BOSS_STAGE, ev.event_id).answered);
			Assert.Equal(1, Request(CONNECTION_TYPE.EVENT_POINT_RANKING, ev.event_id).answered);
			Assert.Equal(1, Request(CONNECTION_TYPE.EVENT_POINT_REWARD, ev.event_id).answered);

			Assert.Equal(ev.stages.Select(x => x.stage_name), DB.mBossEventStage.Select(x => x.stageName));
			// The DB ranking must list names by points, highest first.
			Assert.Equal(ev.ranking.OrderByDescending(x => x.point).Select(x => x.user_name), DB.mPointEventRanking.Select(x => x.userName));
			Assert.Equal(ev.rewards.Select(x => x.need_min), DB.mBossEventReward.Select(x => x.needParamMin));
		}
	}

	[Fact]
	public void ServerTimeFollowsTheTimeInTheAnswersHeader()
	{
		using (Boot())
		using (var past = new GameServer(0, null, () => 1500000000))
		{
			// A second server whose clock function returns the fixed time 1500000000; the game is
			// pointed at it through GAME_SERVER_URL.
			past.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", past.BaseUrl);

			Assert.Equal(1, Request(CONNECTION_TYPE.RESUME_APP).answered);

			// The upper bound allows one second to pass between the answer and the read.
			Assert.InRange(TimeManager.serverTime, 1500000000L, 1500000001L);
		}
	}

	[Fact]
	public void TheGuidAndTheSoundSettingsAreReadBackFromTheDataFolderAfterARestart()
	{
		// A new temp folder per run so no earlier save is read, and a random uid so a match proves
		// it came from this account.
		string data = Path.Combine(Path.GetTempPath(), "gudetama-net-" + Guid.NewGuid().ToString("N"));
		string uid = Guid.NewGuid().ToString("N");
		using (var host = Boot(data, server => server.State.Uid = uid))
		{
			Assert.Equal(uid, SaveDataManager.Get_Guid());
			// The first boot runs at 30 frames a second; once power saving is switched off below,
			// the restart runs at 60.
			Assert.Equal(30, Application.targetFrameRate);

			// the settings screen's volume button: the sliders moved, the power saving switched off, closed
			PlayerSteps.EnterScene(host, SceneManager.eScene.Settings, 1000);
			UnityEngine.Object.FindObjectOfType<SettingContoroller>().OnPressSettingVolume();
			var sound = PlayerSteps.RunningPopup<Popup_SoundVolume>();
			sound.transform.Find("m_sliderBGM").GetComponent<UnityEngine.UI.Slider>().value = 0.3f;
			sound.transform.Find("m_sliderSE").GetComponent<UnityEngine.UI.Slider>().value = 0.5f;
			sound.transform.Find("m_sliderVoice").GetComponent<UnityEngine.UI.Slider>().value = 0.7f;
			sound.OnPressLowPowerButton();
			sound.OnPressClose();
		}
		// a new process starts at the engine's frame rate
		Application.targetFrameRate = -1;
		// A second host on the same folder reads back the saved guid, volumes and frame rate after
		// one frame.
		using (new GameHost(null, data).Start())
		{
			Engine.Frame();
			Assert.Equal(uid, SaveDataManager.Get_Guid());
			SoundManager sound = Singleton<SoundManager>.Instance;
			Assert.Equal(new[] { 0.3f, 0.5f, 0.7f }, new[] { sound.bgmMasterVolume, sound.seMasterVolume, sound.voiceMasterVolume });
			Assert.Equal(60, Application.targetFrameRate);
		}
	}

	#endregion

	#region error paths

	[Fact]
	public void ARefusedDrawOpensTheErrorPopupLeavesTheStateAndItsCloseCancelsTheRequest()
	{
		using (var host = Boot())
		{
			PlayerState s = host.Server.State;
			// One free egg and no paid ones leave a sum of 1, which the server refuses for this
			// draw.
			s.FreeGoldEgg = 1;
			s.GoldEgg = 0;
			int[] jobs = s.Jobs.Values.ToArray();
			int gp = s.Gp;

			Caller caller = DrawGacha(s.Seed.gachas[0].id);

			Assert.NotNull(ErrorPopup);
			Assert.Equal(0, caller.answered);
			Assert.Equal(1, s.GoldEggSum);
			// The refusal changes nothing: eggs, jobs and GP are as they were.
			Assert.Equal(jobs, s.Jobs.Values);
			Assert.Equal(gp, s.Gp);

			// OK on the error popup cancels the pending request once, and NetManager then answers
			// the next request as usual.
			ErrorPopup.OnClickOk();
			Assert.Equal(1, caller.cancelled);
			Assert.Equal(1, Request(CONNECTION_TYPE.SET_USER_NAME, "たま").answered);
		}
	}

	[Fact]
	public void AFailedConnectionOpensTheRetryPopupAndRetrySendsTheRequestAgain()
	{
		using (var host = Boot())
		{
			// Starting and disposing a server leaves a URL with nothing behind it, so the request
			// fails to connect.
			var gone = new GameServer(0);
			gone.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", gone.BaseUrl);
			gone.Dispose();

			Caller caller = Request(CONNECTION_TYPE.SET_USER_NAME, "たま");
			Assert.NotNull(ErrorPopup);
			Assert.Equal(0, caller.answered);

			// Pointing back to the live server before OK lets the retry reach it, and the same
			// Caller gets the answer.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", host.Server.BaseUrl);
			ErrorPopup.OnClickOk();
			Pump(() => caller.answered > 0);
			Assert.Equal("たま", host.Server.State.NickName);
		}
	}

	[Fact]
	public void ANewerAppVersionInTheHeaderStopsWithTheUpdatePopup()
	{
		using (var host = Boot())
		{
			// The server announces a version above the app's own, and the game stops with the
			// error popup instead of calling back.
			host.Server.State.Seed.app_version = Constants.app_ver + 1;

			Caller caller = Request(CONNECTION_TYPE.GET_GACHA);

			Assert.NotNull(ErrorPopup);
			Assert.Equal(0, caller.answered);
		}
	}

	[Fact]
	public void ADataMoveForgetsTheGuidAndTheRestartTakesTheMovedAccount()
	{
		using (var host = Boot())
		{
			PlayerState s = host.Server.State;
			string oldUid = SaveDataManager.Get_Guid();
			// A password is registered first, since the move takes it with the user code.
			Assert.Equal(1, Request(CONNECTION_TYPE.REGISTER_PASSWARD, "pass").answered);

			Caller caller = Request(CONNECTION_TYPE.DATA_MOVE, "pass", s.UserCode);

			Assert.NotNull(ErrorPopup);
			Assert.Equal(0, caller.answered);
			// The move is answered with the error popup, not the callback, and the game has
			// already forgotten its guid.
			Assert.Equal(string.Empty, SaveDataManager.Get_Guid());

			ErrorPopup.OnClickOk();
			Assert.True(host.RunUntilScene(SceneManager.eScene.Announce, 1000));
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			// The server gave the account a new uid on the move, and the restart stores it as the
			// guid.
			Assert.NotEqual(oldUid, s.Uid);
			Assert.Equal(s.Uid, SaveDataManager.Get_Guid());
		}
	}

	[Fact]
	public void ADataMoveCheckedFromTheTitleButNotTakenLeavesTheCheckScreensCloseWorking()
	{
		// The password is set before the start, so the title's data-moving check accepts it.
		using (var host = Boot(null, s => s.State.Password = "pass"))
		{
			UnityEngine.Object.FindObjectOfType<Scene_Title>().OnPressMoving();
			PlayerSteps.RunningPopup<Popup_DataMoving>().OnPressCertification();
			var check = PlayerSteps.RunningPopup<Popup_DataMoving_Certification>();
			// The private input fields are reached through GameScreensTests.Get and filled as a
			// player would type.
			GameScreensTests.Get<TMPro.TMP_InputField>(check, "m_InputPassWord").text = "pass";
			GameScreensTests.Get<TMPro.TMP_InputField>(check, "m_InputUserPassWord").text = host.Server.State.UserCode;
			check.OnPressInputPassword();
			PlayerSteps.RunningPopup<Popup_DataMoving_Comple>().OnPressClose();

			// Closing the completion popup returns to the same check popup, whose close still
			// leads back to the data-moving menu.
			Assert.Same(check, PlayerSteps.RunningPopup<Popup_DataMoving_Certification>());
			check.OnPressClose();
			PlayerSteps.RunningPopup<Popup_DataMoving>();
		}
	}

	#endregion
}
