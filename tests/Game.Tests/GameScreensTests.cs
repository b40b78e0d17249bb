using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The game's screens reached from the start as a player reaches them: the opening, the stage
/// select inside Home, stage 1's field (talk, battle, box) and the boss event.</summary>
public class GameScreensTests
{
	/// <summary>A private field of a screen's object, as the prefab wires it.</summary>
	internal static T Get<T>(object _owner, string _name)
	{
		// GetField does not return private fields declared on a base type, so each base type is
		// searched in turn.
		for (var t = _owner.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return (T)f.GetValue(_owner);
		}
		// A renamed field fails the test under its own name instead of yielding a default value.
		throw new MissingFieldException(_owner.GetType().Name, _name);
	}

	static GameHost StartAt(SceneManager.eScene _scene, Action<GameServerStandIn.GameServer> _beforeStart = null)
	{
		var host = new GameHost();
		// Server changes are made before the boot, so the boot reads them.
		if (_beforeStart != null) _beforeStart(host.Server);
		host.Start();
		// Every entry goes through Title first, as a player's does.
		Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
		PlayerSteps.EnterScene(host, _scene, 3000);
		return host;
	}

	/// <summary>The popup on top once it is open and takes input, or null.</summary>
	static PopupBase OpenPopup()
	{
		var que = PopupManager.Instance.GetCurrent();
		// A popup that is still opening is not returned, so no button is pressed before the popup
		// takes input.
		return que != null && que.GetIsEnableUpdate() ? que.GetPopup() : null;
	}

	[Fact]
	public void TheOpeningPagesThroughToTheCastleTalkAndThenGoesHome()
	{
		using (var host = StartAt(SceneManager.eScene.Opening))
		{
			var opening = UnityEngine.Object.FindObjectOfType<OpeningController>();
			for (int page = 0; page < 6; page++)
			{
				// Each press waits until the page is waiting for input.
				Assert.True(Engine.RunUntil(() => Get<object>(opening, "m_eState").ToString() == "PageWait", 100));
				opening.OnPressNext();
			}
			// the castle: one talk line a tap once it is written out, then the fade to Home
			Assert.True(Engine.RunUntil(() => { opening.OnPressSerifNext(); return GameHost.CurrentScene == SceneManager.eScene.Home; }, 3000));
			// Every talk line has been shown: the index has reached the number of lines.
			Assert.Equal(StaticTextLoader.GetOpeningSerifTexts().Count, Get<int>(opening, "m_SerifIndex"));
		}
	}

	/// <summary>The one cell a list of the screen has made, once it is made and shown.</summary>
	static T TheCell<T>(Component _screen) where T : Component
	{
		T[] cells = null;
		Assert.True(Engine.RunUntil(() => (cells = _screen.GetComponentsInChildren<T>()).Length > 0, 60));
		// Single fails if the list made more than one cell.
		return Assert.Single(cells);
	}

	/// <summary>Stage 1 picked in the stage select as a player taps it: the cells of its area, its chapter (which
	/// reads its id and title) and itself, each alone in its list (stages 2 and 3 stay locked until stage 1 is cleared).</summary>
	internal static void TapStageOne(StageSelectUI _ui)
	{
		TheCell<AreaSelectListCell>(_ui).OnPressSelect();
		var chapter = TheCell<ChapterCellView>(_ui);
		Assert.Equal("1-1", Get<TMPro.TextMeshProUGUI>(chapter, "m_chapterIdText")?.text);
		Assert.Equal("はじまりのたまご", Get<TMPro.TextMeshProUGUI>(chapter, "m_chapterTitle")?.text);
		chapter.OnPressSelect();
		TheCell<StageCellView>(_ui).OnPressSelect();
	}

	/// <summary>Stage 1 started from the stage select, played by pressing what a player presses.</summary>
	sealed class StageOne : IDisposable
	{
		public readonly GameHost Host;
		public FieldManager Field;
		public BattleManager Battle;
		public FieldEventTriggerRunner Triggers;
		public bool StageSelectShown;
		bool m_walking;

		public StageOne(Action<GameServerStandIn.GameServer> _beforeStart = null)
		{
			// DB outlives an earlier start in this process: a stage begun there would send the adventure button straight to it
			DB.mUserStageProgress = null;
			Host = StartAt(SceneManager.eScene.Home, _beforeStart);
			var home = UnityEngine.Object.FindObjectOfType<HomeController>();
			UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressAdventure();
			var stageSelect = Get<StageSelect>(home, "m_stageSelect");
			// Read right after the adventure press, before any cell is tapped.
			StageSelectShown = stageSelect.gameObject.activeInHierarchy;
			TapStageOne(Get<StageSelectUI>(stageSelect, "m_stageSelectUi"));
			Assert.True(Engine.RunUntil(() => OpenPopup() is Popup_StageStart_Confirmation, 600));
			Get<CustomUButton>(OpenPopup(), "m_okButton").onClick.Invoke();
			Assert.True(Host.RunUntilScene(SceneManager.eScene.MainGame, 3000));

			var scene = UnityEngine.Object.FindObjectOfType<Scene_MainGame>();
			Field = Get<FieldManager>(scene, "fieldManager");
			Battle = Get<BattleManager>(scene, "battleManager");
			Triggers = Get<FieldEventTriggerRunner>(Field, "m_triggerRunner");
		}

		/// <summary>Frames until the condition holds, playing on: closing popups, tapping through talk,
		/// holding the walk button on the field and tapping attack in battle.</summary>
		public bool PlayUntil(Func<bool> _condition, int _max)
		{
			for (int i = 0; i < _max; i++)
			{
				if (_condition()) return true;
				Engine.Frame();
				// Input goes in only every 15th frame, so each press has frames to take effect
				// before the next one. The walk button is let go before any other input.
				if (i % 15 != 0) continue;
				var popup = OpenPopup();
				if (popup != null)
				{
					Walk(false);
					// Popup_MultipleImage closes with OnPressClose. Any other popup needs an
					// OnPressOk, or GetMethod returns null and the call throws.
					popup.GetType().GetMethod(popup is Popup_MultipleImage ? "OnPressClose" : "OnPressOk").Invoke(popup, null);
				}
				else if (Triggers.activeTrigger != null)
				{
					Walk(false);
					Get<AdventureFieldEventRunner>(Field, "fieldEventRunner").OnUITap();
				}
				else if (Battle.gameObject.activeInHierarchy)
				{
					Walk(false);
					Get<BattleUI>(Battle, "m_battleUI").OnClickAttack();
				}
				else if (Field.gameObject.activeInHierarchy && !Field.isDisableTouch)
				{
					Walk(true);
				}
			}
			return _condition();
		}

		void Walk(bool _on)
		{
			// Touches are sent only when the state changes, so repeated calls leave the held touch
			// alone.
			if (_on == m_walking) return;
			m_walking = _on;
			if (!_on)
			{
				// No touches at all before the button is let go.
				Input.SetTouches();
				Field.OnWalkButtonUp();
				return;
			}
			// A touch must begin and be seen for one frame before it turns stationary; the button
			// is pressed while it is held.
			Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began });
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Stationary });
			Field.OnWalkButtonDown();
		}

		public void Dispose()
		{
			// a later start in this process finds the pools empty, DB without the stages a clear opened or the units a scout gained,
			// and the save file (its folder is kept from the first start) without the deck a party change wrote
			StaticResourcePool.UnLoad_All();
			DB.mUserStage = null;
			DB.mUserUnit = null;
			SaveDataManager.Set_DeckData(null);
			SaveDataManager.WriteSettingData();
			Host.Dispose();
		}

		/// <summary>A tap on the enemy, where the battle's camera looks, as BattleContactTests taps.</summary>
		public void TapEnemy() { BattleContactTests.Tap(Get<BattleUI>(Battle, "m_battleUI"), new Vector2(Screen.width / 2, Screen.height / 2)); }

		/// <summary>PlayUntil, but in battle the taps land on the enemy; a beaten enemy's clear view is tapped
		/// through and the chance to scout it is refused.</summary>
		public bool FightUntil(Func<bool> _condition, int _max)
		{
			var units = Get<BattleUnitParamModel>(Battle, "m_battle_unit_param_model");
			return PlayUntil(() =>
			{
				if (_condition()) return true;
				// No enemy taps outside battle or while a popup is open.
				if (!Battle.gameObject.activeInHierarchy || PopupManager.Instance.GetCurrent() != null) return false;
				if (!units.isEnemyDead)
				{
					// Taps wait until the battle has started.
					if (Get<bool>(Battle, "m_battle_started")) TapEnemy();
					return false;
				}
				var chance = Battle.GetComponentInChildren<BattleScoutChanceUI>();
				if (chance != null) Get<SelectView>(chance, "m_selectView").OnPressNo();
				else Input.SetKeyDown(KeyCode.Mouse0);
				return false;
			}, _max);
		}

		/// <summary>The player lets go of the walk button.</summary>
		public void StopWalking() { Walk(false); }

		/// <summary>Lets go of the walk button and taps the battle's escape button until the party gets away
		/// (each try holds by chance); false if it never does.</summary>
		public bool Escape(int _max)
		{
			Walk(false);
			// The loop stops as soon as the battle is gone.
			for (int i = 0; i < _max && Battle.gameObject.activeInHierarchy; i++)
			{
				if (i % 15 == 0) Get<BattleUI>(Battle, "m_battleUI").OnPressEscape();
				Engine.Frame();
			}
			return !Battle.gameObject.activeInHierarchy;
		}
	}

	[Fact]
	public void StageOneChosenInTheStageSelectBeginsOnTheServerAndItsWalkMeetsTheTalkABattleAndTheBox()
	{
		using (var stage = new StageOne())
		{
			Assert.True(stage.StageSelectShown);
			Assert.Equal(1, stage.Host.Server.State.Progress.StageId);
			Assert.Equal(1, DB.mUserStageProgress.stageId);
			// tiles/1: 22 road cells from the start to the goal
			Assert.Equal(22, Get<int>(stage.Field, "m_maxLoadCount"));
			// Item 5's count before the walk; the box adds one to it below.
			int tickets = stage.Host.Server.State.ItemAmount(5);

			Assert.True(stage.PlayUntil(() => stage.Triggers.activeTrigger != null, 600));
			Assert.Equal(1, stage.Triggers.activeTrigger.triggerID);

			Assert.True(stage.PlayUntil(() => stage.Battle.gameObject.activeInHierarchy, 600));
			Assert.Equal(1, stage.Battle.GetEnemyParam().enemyId);

			// the party's taps land beside the enemy's body, so the enemy sulks and runs; the walk goes on to the box
			Assert.True(stage.PlayUntil(() => stage.Triggers.activeTrigger != null && stage.Triggers.activeTrigger.triggerID == 2, 4000));
			// enemyData[0] is the first enemy met.
			Assert.Equal(GameClass.eEnemyStateType.EnemyEscape, DB.mUserStageProgress.enemyData[0].enemyState);
			Assert.True(stage.PlayUntil(() => stage.Host.Server.State.ItemAmount(5) == tickets + 1, 600));
			// Once taken, box 301 cannot be opened again.
			Assert.False(DB.GetStageBox(301).isCanOpen);
		}
	}

	[Fact]
	public void AfterAnEscapeFromStageOnesFirstBattleTheWalkGoesOnToTheBox()
	{
		using (var stage = new StageOne())
		{
			Assert.True(stage.PlayUntil(() => stage.Battle.gameObject.activeInHierarchy, 1200));

			Assert.True(stage.Escape(3000));
			Assert.Equal(GameClass.eEnemyStateType.PlayerEscape, DB.mUserStageProgress.enemyData[0].enemyState);

			Assert.True(stage.PlayUntil(() => stage.Triggers.activeTrigger != null && stage.Triggers.activeTrigger.triggerID == 2, 4000));
		}
	}

	[Fact]
	public void TheEventButtonOpensTheBossEventWithTheServersStagesAndItsBackButtonGoesHome()
	{
		using (var host = StartAt(SceneManager.eScene.Home))
		{
			UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressEvent();
			Assert.True(host.RunUntilScene(SceneManager.eScene.EventBoss, 3000));
			// The event's stages come from the server, with ids 1 and 2.
			Assert.Equal(new[] { 1, 2 }, DB.mBossEventStage.Select(_stage => _stage.bossEventId));

			var controller = UnityEngine.Object.FindObjectOfType<BossEventController>();
			controller.OnPressChallenge();
			Assert.True(Engine.RunUntil(() => OpenPopup() is Popup_BossEventsLevelSelect, 600));
			((Popup_BossEventsLevelSelect)OpenPopup()).OnPressClose();
			// The popup must be fully closed before the back button is pressed.
			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, 600));

			controller.OnPressBackBtn();
			Assert.True(host.RunUntilScene(SceneManager.eScene.Home, 3000));
		}
	}

	[Fact]
	public void StageOneWonTapByTapOpensTheGoalWhoseNextButtonBeginsStageTwo()
	{
		using (var stage = new StageOne())
		{
			FieldClear goal = null;
			// The goal must exist and be enabled before Next is pressed.
			Assert.True(stage.FightUntil(() => (goal = UnityEngine.Object.FindObjectOfType<FieldClear>()) != null && goal.IsEnable, 6000));
			goal.transform.Find("Next").GetComponent<CustomUButton>().onClick.Invoke();

			// stage 2 begins on the server, and its field takes the walk
			Assert.True(stage.PlayUntil(() => DB.mUserStageProgress != null && DB.mUserStageProgress.stageId == 2 && !stage.Field.isDisableTouch, 3000));
			Assert.Equal(2, stage.Host.Server.State.Progress.StageId);
		}
	}

	[Fact]
	public void AHerbUsedFromTheFieldMenuPlaysItsEffectAndTheWalkGoesOn()
	{
		using (var stage = new StageOne())
		{
			// past the first enemy, the player stops and takes the herb from the field menu's tools
			Assert.True(stage.PlayUntil(() => stage.Battle.gameObject.activeInHierarchy, 1200));
			// The battle is over, no talk is running and the field takes touches.
			Assert.True(stage.FightUntil(() => !stage.Battle.gameObject.activeInHierarchy && stage.Triggers.activeTrigger == null && !stage.Field.isDisableTouch, 3000));
			// The walk button is let go before the menu opens.
			stage.StopWalking();
			Get<FieldUI>(stage.Field, "fieldUI").OnPressMenu();
			Get<MenuUIView>(stage.Field, "menu_ui").OnPressTools();
			Assert.True(Engine.RunUntil(() => OpenPopup() is Popup_ItemList, 600));
			OpenPopup().GetComponentsInChildren<UIIcon.IconItem>().First(_icon => _icon.initData.itemId == 1).PressIcon();
			Assert.True(Engine.RunUntil(() => OpenPopup() is Popup_UseBattleItem, 600));
			Get<CustomUButton>(OpenPopup(), "m_okButton").onClick.Invoke();

			// the herb's effect plays out, then the walk goes on to the next enemy
			Assert.True(stage.PlayUntil(() => stage.Battle.gameObject.activeInHierarchy, 1200));
		}
	}

	[Fact]
	public void AHerbUsedInABattleLeavesOneOfTwoToOfferAndAnAttackItemUsedUpToItsLimitIsNoLongerOfferedThoughTwoWereHeld()
	{
		// the player holds two herbs (a battle may take three) and two attack items (a battle may take one); the server's
		// enemy data, in a new version, makes the first enemy hit hard
		using (var stage = new StageOne(_server =>
		{
			// A new data version makes the client take the changed enemy.
			_server.State.Seed.enemies.Find(_enemy => _enemy.id == 1).atk = 100;
			PlayerSteps.NewDataVersion(_server);
			// Items 1 and 3 are the herb and the attack item, two of each.
			_server.State.Items[1] = 2;
			_server.State.Items[3] = 2;
		}))
		{
			var units = Get<BattleUnitParamModel>(stage.Battle, "m_battle_unit_param_model");
			var ui = Get<BattleUI>(stage.Battle, "m_battleUI");
			// The party must be at least 60 below its maximum HP, the battle running, the enemy
			// alive and no popup open.
			Assert.True(stage.FightUntil(() => units.partyHp < stage.Battle.GetMaxPartyHp() - 60 && Get<bool>(stage.Battle, "m_battle_started") && !units.isEnemyDead && PopupManager.Instance.GetCurrent() == null, 6000));
			Func<UIIcon.IconItem[]> listed = () => PlayerSteps.RunningPopup<Popup_ItemList>().GetComponentsInChildren<UIIcon.IconItem>();
			Action useIt = () =>
			{
				Get<CustomUButton>(PlayerSteps.RunningPopup<Popup_UseBattleItem>(), "m_okButton").onClick.Invoke();
				// Each use waits until every popup has closed.
				Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, 300));
			};

			// badly hurt, the player takes a herb from the battle's list: one is left, so the list and the popup's + offer one at most
			ui.OnPressOpenItem();
			listed().First(_icon => _icon.initData.itemId == 1).PressIcon();
			useIt();
			ui.OnPressOpenItem();
			var herb = listed().First(_icon => _icon.initData.itemId == 1);
			Assert.Equal(1, herb.initData.itemCount);
			herb.PressIcon();
			var popup = PlayerSteps.RunningPopup<Popup_UseBattleItem>();
			Get<CustomUButton>(popup, "m_addButton").onClick.Invoke();
			// Pressing + does not raise the count past the one herb left.
			Assert.Equal(1, popup.UseCount);
			// Cancel leads back to the list.
			Get<CustomUButton>(popup, "m_cancelButton").onClick.Invoke();

			// back on the list, the attack item is taken, and then no longer offered
			listed().First(_icon => _icon.initData.itemId == 3).PressIcon();
			useIt();
			ui.OnPressOpenItem();
			Assert.DoesNotContain(3, listed().Select(_icon => _icon.initData.itemId));
		}
	}

	/// <summary>The first enemy beaten, the player takes the chance to scout it and stops the wheel on the success:
	/// the unit gained is shown, then the view that gets it, which is returned once it takes input.</summary>
	static RouletteResultSuccessConfirm ScoutTheFirstEnemy(StageOne _stage)
	{
		BattleScoutChanceUI chance = null;
		Assert.True(_stage.FightUntil(() => (chance = _stage.Battle.GetComponentInChildren<BattleScoutChanceUI>()) != null, 6000));
		var roulette = Get<RouletteManager>(UnityEngine.Object.FindObjectOfType<Scene_MainGame>(), "rouletteManager");
		// Yes is pressed each frame until the wheel shows.
		Assert.True(Engine.RunUntil(() => { Get<SelectView>(chance, "m_selectView").OnPressYes(); return roulette.gameObject.activeInHierarchy; }, 600));

		// a tap sets the wheel turning, the next stops it while its pointer is on the success (as the wheel reads where it stops)
		var wheel = Get<RouletteViewCircle>(roulette, "m_roulette");
		var screen = Get<RouletteViewUI>(roulette, "m_roulette_ui");
		// Taps continue until the wheel has left StartWait.
		Assert.True(Engine.RunUntil(() => { screen.OnPressScreen(); return wheel.getRouletteState != RouletteViewCircle.eRouletteState.StartWait; }, 600));
		// The wheel's private GetResult, fed its current normalize, reads the result where the
		// pointer is now.
		var resultAt = typeof(RouletteViewCircle).GetMethod("GetResult", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.True(Engine.RunUntil(() => wheel.getRouletteState == RouletteViewCircle.eRouletteState.Roaring
			&& (RouletteViewCircle.eRouletteResult)resultAt.Invoke(wheel, new object[] { Get<float>(wheel, "normalize") }) == RouletteViewCircle.eRouletteResult.Success, 600));
		// The stopping tap comes only while the wheel is roaring with its pointer on a success.
		screen.OnPressScreen();

		// the unit gained is shown, then the view that gets it
		var shown = Get<RouletteResultEff>(roulette, "m_rouletteSuccessEff");
		Assert.True(Engine.RunUntil(() => shown.gameObject.activeSelf && shown.getAnimator.GetCurrentAnimatorStateInfo(0).IsName("Roulette_Success"), 600));
		var got = Get<RouletteResultSuccessConfirm>(roulette, "m_rouletteResultSuccessConfirm");
		// The view is returned only once lockInput is cleared.
		Assert.True(Engine.RunUntil(() => got.gameObject.activeSelf && !got.lockInput, 600));
		return got;
	}

	[Fact]
	public void AScoutThatSucceedsShowsTheUnitGainedAndAYesToThePartyPutsItIntoTheDeck()
	{
		using (var stage = new StageOne())
		{
			var got = ScoutTheFirstEnemy(stage);
			// 1004 is the unit the first enemy gives.
			Assert.Contains(1004, stage.Host.Server.State.Units);
			// its return asks to put the unit into the party
			got.OnPressReturn();
			Get<CustomUButton>(PlayerSteps.RunningPopup<Popup_Common>(), "m_okButton").onClick.Invoke();
			// The new unit takes the fourth slot after the three starting units.
			Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, DB.GetDeckUnitIds());
		}
	}

	[Fact]
	public void WithAFullPartyAScoutedUnitsTeamButtonOpensThePartyChangeWhoseCloseLeadsBackToTheField()
	{
		// the party is full when the first enemy's unit is gained
		using (var stage = new StageOne(_server =>
		{
			_server.State.Units.Add(1005);
			// 1005 fills the fourth slot, so the party is full when 1004 arrives.
			_server.State.DeckUnitIds = new[] { 1001, 1002, 1003, 1005 };
		}))
		{
			var got = ScoutTheFirstEnemy(stage);
			got.OnPressChangeDeck();
			PlayerSteps.RunningPopup<Popup_PartyChange>().OnPressClose();
			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, 600));
			got.OnPressReturn();
			Assert.True(stage.PlayUntil(() => stage.Field.gameObject.activeInHierarchy && !stage.Field.isDisableTouch, 3000));
		}
	}

	[Fact]
	public void OrbsDroppedByHitsChargeACompanionWhoseSkillThenFires()
	{
		// the server's enemy data, in a new version, makes the first enemy last through a skill
		using (var stage = new StageOne(_server =>
		{
			// Four times the hit points keep the first enemy alive through a skill.
			_server.State.Seed.enemies.Find(_enemy => _enemy.id == 1).hp *= 4;
			PlayerSteps.NewDataVersion(_server);
		}))
		{
			var units = Get<BattleUnitParamModel>(stage.Battle, "m_battle_unit_param_model");
			// the first skill and a second one, once a companion is charged again
			for (int press = 0; press < 2; press++)
			{
				int charged = -1;
				Assert.True(stage.FightUntil(() =>
				{
					// The first charged companion of the three, or -1 if none is charged.
					charged = Enumerable.Range(0, 3).FirstOrDefault(_i => units.IsChargedCompanionSkill(_i), -1);
					return charged >= 0 && Get<bool>(stage.Battle, "m_battle_started") && !units.isEnemyDead && PopupManager.Instance.GetCurrent() == null;
				}, 6000));

				// a tap on the companion's icon spends its points on its skill, whose effect plays to its end
				Get<System.Collections.Generic.List<CompanionBattleIcon>>(Get<BattleUI>(stage.Battle, "m_battleUI"), "m_companion_icons")[charged].OnPress();
				// The press spends the charge at once.
				Assert.False(units.IsChargedCompanionSkill(charged));
				// Single fails unless exactly one skill effect is enabled.
				var effect = Get<Transform>(stage.Battle, "m_skill_eff_parent").GetComponentsInChildren<BattleSkillAnimationEff>().Single(_effect => _effect.isEnable);
				// The effect playing is the one named by the pressed companion's skill.
				Assert.Equal(StaticTextLoader.GetBattleEffParam(units.GetBattlePartyData().companionActiveStaticSkillDatas[charged].effectId).eff_name, effect.stateName);
				Assert.True(Engine.RunUntil(() => !effect.isEnable, 300));
				// its timed hits are done and its effect is over: the skill ends
				Assert.True(Engine.RunUntil(() => Get<System.Collections.Generic.Dictionary<int, int>>(stage.Battle, "m_companion_skill_exec_data").Count == 0, 300));
			}
		}
	}
}
