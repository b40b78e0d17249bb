using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The party's attack in stage 1's battle, tapped as a player taps: the egg it throws lands on
/// the enemy only through the 2D contacts of the egg and the enemy's body.</summary>
public class BattleContactTests
{
	/// <summary>
	/// Walks up the base types because GetField with NonPublic does not return private fields
	/// declared on a base class. A name that no type in the chain declares throws
	/// MissingFieldException, so a renamed field fails the test instead of giving a default value.
	/// </summary>
	static T Get<T>(object _owner, string _name)
	{
		for (var t = _owner.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return (T)f.GetValue(_owner);
		}
		throw new MissingFieldException(_owner.GetType().Name, _name);
	}

	/// <summary>
	/// Null when no popup is current or the current one is not yet enabled for update, so callers
	/// act only on a popup that is running.
	/// </summary>
	static PopupBase OpenPopup()
	{
		var que = PopupManager.Instance.GetCurrent();
		return que != null && que.GetIsEnableUpdate() ? que.GetPopup() : null;
	}

	/// <summary>Stage 1 from the stage select, walked to its first battle as GameScreensTests walks it, until the fight begins.</summary>
	static BattleManager StageOneBattle(GameHost _host)
	{
		// DB and the static resource pools outlive an earlier start in this process: its stage and its pooled objects are gone
		DB.mUserStageProgress = null;
		Assert.True(_host.RunUntilScene(SceneManager.eScene.Title, 1000));
		StaticResourcePool.UnLoad_All();
		PlayerSteps.EnterScene(_host, SceneManager.eScene.Home, 3000);
		var home = UnityEngine.Object.FindObjectOfType<HomeController>();
		UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressAdventure();
		GameScreensTests.TapStageOne(Get<StageSelectUI>(Get<StageSelect>(home, "m_stageSelect"), "m_stageSelectUi"));
		// The start confirmation must appear within 600 frames; its OK is pressed through the
		// button's onClick, as a tap would press it.
		Assert.True(Engine.RunUntil(() => OpenPopup() is Popup_StageStart_Confirmation, 600));
		Get<CustomUButton>(OpenPopup(), "m_okButton").onClick.Invoke();
		Assert.True(_host.RunUntilScene(SceneManager.eScene.MainGame, 3000));

		var scene = UnityEngine.Object.FindObjectOfType<Scene_MainGame>();
		var field = Get<FieldManager>(scene, "fieldManager");
		var battle = Get<BattleManager>(scene, "battleManager");
		var triggers = Get<FieldEventTriggerRunner>(field, "m_triggerRunner");
		bool walking = false;
		Action<bool> walk = _on =>
		{
			// Only a change of state does anything, so a repeated walk(true) does not press the
			// button again on every check.
			if (_on == walking) return;
			walking = _on;
			if (!_on) { Input.SetTouches(); field.OnWalkButtonUp(); return; }
			// The finger goes down a frame before the button press and then stays Stationary, so
			// it is seen as held.
			Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began });
			Engine.Frame();
			Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Stationary });
			field.OnWalkButtonDown();
		};
		// close the popups, tap through the talk and hold the walk button until the enemy is met
		for (int i = 0; i < 1200 && !battle.gameObject.activeInHierarchy; i++)
		{
			Engine.Frame();
			// Popups and talk are checked only every 15th frame, which leaves time for each to
			// open before the next tap.
			if (i % 15 != 0) continue;
			var popup = OpenPopup();
			if (popup != null)
			{
				walk(false);
				// Popup_MultipleImage closes through OnPressClose, every other popup through
				// OnPressOk.
				popup.GetType().GetMethod(popup is Popup_MultipleImage ? "OnPressClose" : "OnPressOk").Invoke(popup, null);
			}
			else if (triggers.activeTrigger != null)
			{
				walk(false);
				Get<AdventureFieldEventRunner>(field, "fieldEventRunner").OnUITap();
			}
			else if (!field.isDisableTouch) walk(true);
		}
		// The loop can end while the button is held, so it is released here before waiting for the
		// fight.
		walk(false);
		Assert.True(Engine.RunUntil(() => Get<bool>(battle, "m_battle_started"), 600));
		return battle;
	}

	/// <summary>A finger's tap on the battle's attack area at a screen point, then the egg's flight.</summary>
	internal static void Tap(BattleUI _ui, Vector2 _at)
	{
		// The order is down, a frame, then up and click, as the UI reports one tap.
		Input.SetTouches(new Touch { fingerId = 0, position = _at, phase = TouchPhase.Began });
		_ui.OnPointerDownAttack();
		Engine.Frame();
		Input.SetTouches(new Touch { fingerId = 0, position = _at, phase = TouchPhase.Ended });
		_ui.OnPointerUpAttack();
		_ui.OnClickAttack();
		// No finger is left on the screen for the 30 frames of the egg's flight.
		Input.SetTouches();
		for (int i = 0; i < 30; i++) Engine.Frame();
	}

	[Fact]
	public void ATapOnTheEnemyLandsAndWinsTheBattleWhileATapBesideItPassesOverItsBodyAndMisses()
	{
		using (var host = new GameHost().Start())
		{
			var battle = StageOneBattle(host);
			var ui = Get<BattleUI>(battle, "m_battleUI");
			Assert.Equal(1f, battle.GetEnemyHpNormalized());

			// the egg starts over the enemy's body and flies off to the corner: its contact ends, so it lands on nothing
			Tap(ui, new Vector2(100, 100));
			Assert.Equal(1f, battle.GetEnemyHpNormalized());

			// the battle's camera looks at the enemy: a tap at the screen's centre lands on it, and stage 1's first enemy falls to a few hits
			var centre = new Vector2(Screen.width / 2, Screen.height / 2);
			Tap(ui, centre);
			Assert.InRange(battle.GetEnemyHpNormalized(), 0.01f, 0.99f);
			// At most 9 more taps; the loop stops as soon as the enemy's HP reaches 0.
			for (int hits = 1; hits < 10 && battle.GetEnemyHpNormalized() > 0f; hits++) Tap(ui, centre);
			Assert.Equal(0f, battle.GetEnemyHpNormalized());
			Assert.Equal(GameClass.eEnemyStateType.Dead, DB.mUserStageProgress.enemyData[0].enemyState);
			// a tap on the clear view goes on to the chance to scout it
			var scout = Get<BattleScoutUI>(battle, "m_battleScoutUI");
			Assert.True(Engine.RunUntil(() =>
			{
				// The key is set again on every frame checked, until the scout chance shows.
				Input.SetKeyDown(KeyCode.Mouse0);
				return scout.GetComponentInChildren<BattleScoutChanceUI>() != null;
			}, 600));
			// a later start in this process finds the pools empty
			StaticResourcePool.UnLoad_All();
		}
	}
}
