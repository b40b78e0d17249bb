using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu screens as the player reaches them: from the title, SceneManager loads the scene's prefab,
/// the scene loads its controller's prefab and runs Load and Init through to the fade-in.
/// </summary>
public class MenuScreenTests
{
	/// <summary>
	/// Frame budget for each wait in these tests; a screen that takes longer fails its assert
	/// rather than hanging the run.
	/// </summary>
	const int FRAMES = 1000;

	/// <summary>
	/// Boots a host, lets the caller change the server's state first, waits for the title and then
	/// enters the scene. The caller owns the returned host and must dispose it.
	/// </summary>
	static GameHost GoTo(SceneManager.eScene _scene, Action<GameServer> _beforeStart = null)
	{
		var host = new GameHost();
		// Runs before Start so the changed state is already in place when the boot's first
		// requests read it.
		if (_beforeStart != null) _beforeStart(host.Server);
		host.Start();
		Assert.True(host.RunUntilScene(SceneManager.eScene.Title, FRAMES));
		// the static resource pools outlive an earlier start in this process: the icons they hold went with it
		StaticResourcePool.UnLoad_All();
		PlayerSteps.EnterScene(host, _scene, FRAMES);
		return host;
	}

	[Theory]
	[InlineData(SceneManager.eScene.Home, typeof(HomeController))]
	[InlineData(SceneManager.eScene.Gacha, typeof(GachaController))]
	[InlineData(SceneManager.eScene.Item, typeof(ItemController))]
	[InlineData(SceneManager.eScene.Shop, typeof(ShopController))]
	[InlineData(SceneManager.eScene.Settings, typeof(SettingContoroller))]
	public void EachMenuScreenIsReachedFromTheTitleWithItsController(SceneManager.eScene _scene, Type _controller)
	{
		using (GoTo(_scene))
		{
			var controller = (Component)UnityEngine.Object.FindObjectOfType(_controller);
			Assert.NotNull(controller);
			Assert.True(controller.gameObject.activeInHierarchy);
			// Instantiate appends "(Clone)" to the copy's name, so a scene root named
			// "Home(Clone)" is matched against eScene.Home as "Home".
			Assert.Equal(_scene.ToString(), controller.GetComponentInParent<SceneBase>().name.Replace("(Clone)", ""));
		}
	}

	[Fact]
	public void TheBookIsReachedFromTheTitleAndItsRowsShowOnlyTheIconsOfTheUnitsItLists()
	{
		using (GoTo(SceneManager.eScene.Book))
		{
			var book = UnityEngine.Object.FindObjectOfType<BookContoroller>();
			Assert.True(book.gameObject.activeInHierarchy);
			Assert.True(Engine.RunUntil(() => book.GetComponentsInChildren<BookUnitScrollCell>().Length > 0, FRAMES));

			// row by row, the icons shown are the listed units, each once: no blank icon beside them
			var shown = book.GetComponentsInChildren<BookUnitScrollCell>().SelectMany(_row => _row.GetComponentsInChildren<BookUnitIcon>());
			var listed = GameScreensTests.Get<System.Collections.Generic.List<GameData.UnitData>>(book, "m_viewUnitDatas");
			// Assert.Equal compares the two sequences in order. Rows must lay the icons out in
			// list order, and a blank icon would add an entry and break the match.
			Assert.Equal(listed.Select(_unit => _unit.unitId), shown.Select(_icon => _icon.GetUnitId));
		}
	}

	[Fact]
	public void TheHomeMenusGiftButtonClosesTheMenuAndOpensThePresentBox()
	{
		using (GoTo(SceneManager.eScene.Home))
		{
			var home = UnityEngine.Object.FindObjectOfType<HomeController>();
			UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressMenu();
			Assert.True(home.isDisableTouch);

			home.transform.Find("menu_ui_canvas").GetComponentInChildren<MenuUIView>().OnPressGift();

			var box = PlayerSteps.RunningPopup<Popup_Notice>();
			var presentTab = box.transform.Find("m_presentTab").GetComponent<UnityEngine.UI.Toggle>();
			var noticeTab = box.transform.Find("m_noticeTab").GetComponent<UnityEngine.UI.Toggle>();
			// Yields the distinct tab types of the visible rows, so a mix of present and notice
			// rows gives two entries and fails the single-entry checks.
			Func<Popup_Notice.eTabType[]> shown = () => box.GetComponentsInChildren<NoticeContent>().Where(_row => _row.gameObject.activeInHierarchy).Select(_row => _row.tabType).Distinct().ToArray();
			Assert.True(presentTab.isOn);
			Assert.Equal(new[] { Popup_Notice.eTabType.Present }, shown());
			Assert.False(home.isDisableTouch);

			// a click on the notice tab shows only the notices, and turns the present tab off
			noticeTab.OnPointerClick(null);
			Assert.Equal(new[] { Popup_Notice.eTabType.Notice }, shown());
			Assert.False(presentTab.isOn);
		}
	}

	[Fact]
	public void ASilverEggFromTheTvTradedOnItsGetPopupOpensTheEggTrade()
	{
		// Only silver-egg TV rewards are left, so the movie adds to the 20 held. That gives the 21
		// counted below.
		using (var host = GoTo(SceneManager.eScene.Home, _server => { _server.State.SilverEgg = 20; _server.State.Seed.tv_rewards.RemoveAll(x => x.type != AssetType.SilverEgg); }))
		{
			UnityEngine.Object.FindObjectOfType<HomeUI>().OnPressTv();
			PlayerSteps.RunningPopup<Popup_LuckyChance_TV>().OnPressPlayTv();
			PlayerSteps.RunningPopup<Popup_ItemGet>().OnPressOk();

			PlayerSteps.RunningPopup<Popup_EggTrade>();
			// 21 silver eggs: 2 gold eggs for 20 of them
			Assert.Equal(1, host.Server.State.SilverEgg);
		}
	}

	[Fact]
	public void TheItemsScreenShowsTheSeedsItemsAsIconsInItsListsCellAndATapOnOneOpensItsDetail()
	{
		using (GoTo(SceneManager.eScene.Item))
		{
			var list = UnityEngine.Object.FindObjectOfType<ItemList>();
			// a cell holds a row of four icons: the three items held show, once the icon's prefab is in and each is set
			UIIcon.IconItem[] icons = null;
			// icons is assigned inside the lambda so the last poll is kept. The wait covers both
			// the prefab loading and each icon's data being set.
			Assert.True(Engine.RunUntil(() => (icons = list.GetComponentsInChildren<UIIcon.IconItem>()).Length == 3 && icons.All(_icon => _icon.initData != null), FRAMES));
			Assert.Single(list.GetComponentsInChildren<ItemListScrollCell>());
			Assert.Equal(new[] { 1, 2, 3 }, icons.Select(_icon => _icon.initData.itemId));

			// The middle icon, item 2.
			icons[1].PressIcon();
			PlayerSteps.RunningPopup<Popup_ItemDetail>();
		}
	}

	[Fact]
	public void ACoinExchangeOfASetItemWithNoContentIsListedInTheCoinShopAndATapOnItOpensItsDetail()
	{
		using (GoTo(SceneManager.eScene.Shop, _server =>
		{
			// Single throws unless the seed has exactly one item-paid shop entry.
			SeedShop exchange = _server.State.Seed.shop.Single(_shop => _shop.payment_type == AssetType.Item);
			exchange.set_item_id = 5;
			exchange.content.Clear();
			// Without a new version, the client keeps the shop data an earlier start in this
			// process took.
			PlayerSteps.NewDataVersion(_server);
		}))
		{
			UnityEngine.Object.FindObjectOfType<ShopController>().OnPressGudeCoinShop();
			PlayerSteps.RunningPopup<Popup_Shop_GudeCoin>().GetComponentInChildren<GudeCoinShopContent>().OnPressPurcase();
			PlayerSteps.RunningPopup<Popup_Shop_GudecoinDetail>();
		}
	}

	[Fact]
	public void ADrawOnTheGachaScreenSpendsTheEggsAndShowsTheJobDrawnAndATenDrawShowsItsTenResults()
	{
		// DB outlives the host, unlike in a new process: no items left by an earlier test (a ticket would be
		// drawn with first), and only the job the player holds, so that a new job doesn't show in a later boot
		DB.mUserItem = null;
		using (var host = GoTo(SceneManager.eScene.Gacha, _server =>
		{
			_server.State.Seed.gachas[0].pool.RemoveAll(x => !(x.type == AssetType.Job && _server.State.Jobs.ContainsKey(x.id)));
			_server.State.FreeGoldEgg = 50;
		}))
		{
			// the daily movie offer opens first on the day's first visit: leave it
			if (Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Popup_LuckyChance>() != null, 60))
				UnityEngine.Object.FindObjectOfType<Popup_LuckyChance>().OnPressCancel();
			// The draw button is pressed only once no popup is up.
			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, FRAMES));
			int eggs = host.Server.State.GoldEggSum;
			var gacha = UnityEngine.Object.FindObjectOfType<GachaController>();

			gacha.OnPressDrawSingle();
			// the draw's answer is in when the chickens make way for the effect: the player taps that
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaChikinsObj>() == null, FRAMES));
			gacha.OnPressGachaEffectTap();

			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() != null && PopupManager.Instance.GetCurrent().GetState() == PopupQue.eState.Running, FRAMES));
			Assert.Equal(eggs - host.Server.State.Seed.gachas[0].single_price, host.Server.State.GoldEggSum);
			Assert.IsType<Popup_JobGet>(PopupManager.Instance.GetCurrent().GetPopup());

			// the ten draw: each egg opens in turn on its result's icon, and each job drawn shows until closed
			((Popup_JobGet)PopupManager.Instance.GetCurrent().GetPopup()).OnPressClose();
			// The job popup must be closed before the ten draw, or the next wait would find it
			// still current.
			Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, FRAMES));
			eggs = host.Server.State.GoldEggSum;
			gacha.OnPressDrawMultiple();
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaChikinsObj>() == null, FRAMES));
			gacha.OnPressGachaEffectTap();
			// Ten popups are closed in turn. A missing one fails RunningPopup's wait.
			for (int shown = 0; shown < 10; shown++)
				PlayerSteps.RunningPopup<Popup_JobGet>().OnPressClose();
			Assert.Equal(eggs - host.Server.State.Seed.gachas[0].multiple_price, host.Server.State.GoldEggSum);
			// Finish is pressed only once all ten result icons are in place and no popup remains.
			Assert.True(Engine.RunUntil(() => gacha.GetComponentsInChildren<UIIcon.IconJob>().Length == 10 && PopupManager.Instance.GetCurrent() == null, FRAMES));
			gacha.OnPressMultipleGachaFinish();
			gacha.OnPressHomeBack();
			Assert.True(host.RunUntilScene(SceneManager.eScene.Home, FRAMES));
		}
	}
}
