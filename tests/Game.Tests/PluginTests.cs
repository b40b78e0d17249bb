using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The game's own code that calls the SDKs: billing, ads, share, save data, asset bundles.</summary>
public class PluginTests
{
	const string PRODUCT_ID = "jp.standin.gudetama.goldegg10";

	#region billing
	/// <summary>Sets up IAPHelper as the shop would and pumps frames until the store is ready.</summary>
	static void SetUpStore()
	{
		Engine.Reset();
		var items = new List<IAPHelper.PurchaseItem> { new IAPHelper.PurchaseItem(PRODUCT_ID, ProductType.Consumable) };
		Assert.NotNull(IAPHelper.SetUp(new GameObject("shop"), null, items));
		Assert.True(Engine.RunUntil(IAPHelper.IsReady, 10));
	}

	[Fact]
	public void PurchaseThroughIAPHelperAnswersUnpaidAndGrantsNothing()
	{
		SetUpStore();
		Product granted = null;
		PurchaseFailureReason? failed = null;

		Assert.True(IAPHelper.Purchase(PRODUCT_ID, p => granted = p, (p, r) => failed = r, (p, r) => failed = r));
		Assert.True(Engine.RunUntil(() => failed != null, 10));

		Assert.Equal(PurchaseFailureReason.PaymentDeclined, failed);
		Assert.Null(granted);
		Assert.True(IAPHelper.IsReady());
	}

	[Fact]
	public void PurchaseThroughIAPHelperSucceedsWithAReceiptWhenTheTestStorePays()
	{
		SetUpStore();
		Product granted = null;
		UnityPurchasing.TestStorePays = true;
		try
		{
			Assert.True(IAPHelper.Purchase(PRODUCT_ID, p => granted = p, null, null));
			Assert.True(Engine.RunUntil(() => granted != null, 10));
		}
		finally
		{
			UnityPurchasing.TestStorePays = false;
		}

		Assert.Equal(PRODUCT_ID, granted.definition.id);
		Assert.True(granted.hasReceipt);
		Assert.False(string.IsNullOrEmpty(granted.receipt));
		Assert.True(IAPHelper.IsReady());
	}

	[Fact]
	public void IAPHelperRefusesAPurchaseBeforeSetUpWhileOneIsPendingAndForAnUnknownProduct()
	{
		Engine.Reset();
		Assert.False(IAPHelper.Purchase(PRODUCT_ID, null, null, null));

		SetUpStore();
		Assert.False(IAPHelper.Purchase("no.such.product", null, null, null));
		Assert.True(IAPHelper.Purchase(PRODUCT_ID, null, null, null));
		Assert.False(IAPHelper.IsReady());
		Assert.False(IAPHelper.Purchase(PRODUCT_ID, null, null, null));
		Assert.True(Engine.RunUntil(IAPHelper.IsReady, 10));
	}
	#endregion

	#region ads and share
	[Fact]
	public void MovieAdChosenByTheServersRatesReportsFinishedUnskipped()
	{
		NendMovieHelper.Release();	// a video an earlier start loaded went with that start's frames
		using (var host = new GameHost().Start())
		{
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			bool? skipped = null;

			// the boot loaded the ad: the first call plays it
			Assert.True(AdMovieSelector.Play(AdMovieSelector.eZone.TestMovie, s => skipped = s));
			Assert.True(Engine.RunUntil(() => skipped != null, 10));

			Assert.False(skipped.Value);
		}
	}

	[Fact]
	public void MovieAdDoesNotPlayWhenTheServerGivesNoNetworkARate()
	{
		using (var host = new GameHost())
		{
			host.Server.State.Seed.ad_setting.movie_rate_nend = 0;
			PlayerSteps.NewDataVersion(host.Server);
			host.Start();
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			bool finished = false;

			Assert.False(AdMovieSelector.Play(AdMovieSelector.eZone.TestMovie, s => finished = true));
			for (int i = 0; i < 5; i++) Engine.Frame();

			Assert.False(finished);
		}
	}

	[Fact]
	public void AfterTheDaysLastTvMovieTheTvIsInactiveUntilTheResetTime()
	{
		// a server whose clock runs with the game's frames, from a minute before a day's reset
		int reset = PlayerState.NextDayStart((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		using (var host = new GameHost())
		using (var server = new GameServer(0, null, () => reset - 60 + (int)Time.realtimeSinceStartup))
		{
			server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
			host.Start();
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			PlayerSteps.EnterScene(host, SceneManager.eScene.Home, 3000);
			var home = UnityEngine.Object.FindObjectOfType<HomeUI>();

			// each movie's reward popup leads back to the TV, the last one to the inactive popup
			home.OnPressTv();
			for (int i = 0; i < server.State.Seed.ad_setting.tv_day_limit; i++)
			{
				PlayerSteps.RunningPopup<Popup_LuckyChance_TV>().OnPressPlayTv();
				PlayerSteps.RunningPopup<Popup_ItemGet>().OnPressOk();
			}
			PlayerSteps.RunningPopup<Popup_LuckyChance_TV_Inactive>().OnPressClose();
			Assert.Equal(reset, DB.mUserTvData.updateSec);

			// a second before the reset it still is
			Assert.True(Engine.RunUntil(() => TimeManager.serverTime >= reset - 1, 3000));
			home.OnPressTv();
			PlayerSteps.RunningPopup<Popup_LuckyChance_TV_Inactive>().OnPressClose();

			// past the reset time the TV is offered again, and the server counts the day afresh
			Assert.True(Engine.RunUntil(() => TimeManager.serverTime > reset, 100));
			home.OnPressTv();
			PlayerSteps.RunningPopup<Popup_LuckyChance_TV>().OnPressPlayTv();
			PlayerSteps.RunningPopup<Popup_ItemGet>();
			Assert.Equal(1, server.State.TvPlayCount);
		}
	}

	[Fact]
	public void OnHomeTheFooterShowsTheSeedsSponsoredBannerWhoseTapOpensItsRedirectUrlAndTheOpeningHidesIt()
	{
		using (var host = new GameHost().Start())
		{
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			PlayerSteps.EnterScene(host, SceneManager.eScene.Home, 3000);
			var banner = GameScreensTests.Get<PureAdBanner>(BannerManager.Instance, "m_pureAdBanner");
			Assert.NotNull(banner);
			var image = GameScreensTests.Get<UnityEngine.UI.Image>(banner, "mImgBanner");
			var ad = host.Server.State.Seed.ad_banners[0];

			// the seed's rates pick the sponsored banner: the footer shows its first banner's image
			Assert.True(GameScreensTests.Get<GameObject>(banner, "mParentObj").activeInHierarchy);
			Assert.True(Engine.RunUntil(() => image.sprite != null, 100));
			Assert.Equal("ad_" + ad.id, image.sprite.name);

			Assert.True(image.gameObject.activeInHierarchy);

			banner.OnPressRedirectUrl();
			Assert.Equal(ad.redirect_url, Application.lastOpenedURL);

			// a screen that hides the footer hides the banner's image with it
			PlayerSteps.EnterScene(host, SceneManager.eScene.Opening, 3000);
			Assert.False(image.gameObject.activeInHierarchy);
		}
	}

	[Fact]
	public void AnIMobileInterstitialWhoseIosAdIdsTheBundleLacksOpensEmptyAndCloses()
	{
		string folder = MakeBundleFolder("ゆうしゃ");
		string ads = Path.Combine(folder, TEXT_BUNDLE, "s_imobile_setting.json");
		File.WriteAllLines(ads, Array.FindAll(File.ReadAllLines(ads), line => !line.Contains("\"id\": 2")));
		try
		{
			var host = new GameHost();
			host.Server.State.Seed.ab_dl_url = new Uri(folder).AbsoluteUri;
			host.Server.State.Seed.ad_setting.interstitial_imobile = 1;
			host.Server.State.Seed.ad_setting.interstitial_interval = 1;
			PlayerSteps.NewDataVersion(host.Server);
			using (host.Start())
			{
				Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
				PlayerSteps.EnterScene(host, SceneManager.eScene.Home, 3000);

				// the sponsored ad was the run's first; the next entry to Home draws the i-mobile one, whose ids
				// the helper lacks: the popup opens with no ad and its × closes it
				PlayerSteps.EnterScene(host, SceneManager.eScene.Shop, 3000);
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				PlayerSteps.RunningPopup<Popup_iMobile_Interstitial>().OnPressClose();

				Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetCurrent() == null, 300));
			}
		}
		finally
		{
			DB.mAbDlUrl = string.Empty;
			AssetBundles.AssetBundleManager.UnloadAssetBundle(TEXT_BUNDLE);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void SharePopupHandsTheJobTextAndCaptureToTheShareSheet()
	{
		using (var host = new GameHost().Start())
		{
			Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));
			var popup = new GameObject("share").AddComponent<Popup_SNSShare>();
			popup.Load(Popup_SNSShare.eSharetype.Job, "capture.png", null, null);
			int before = SocialConnector.SocialConnector.Shared.Count;

			popup.OnPressShare();
			Assert.True(Engine.RunUntil(() => SocialConnector.SocialConnector.Shared.Count > before, 100));

			var shared = SocialConnector.SocialConnector.Shared[before];
			Assert.Equal(StaticTextLoader.GetCommonText("SnsShare_JobGet"), shared.Text);
			Assert.Equal("capture.png", shared.ImagePath);
		}
	}
	#endregion

	#region save data
	[Fact]
	public void SaveDataHanderReadsBackASaveObjectItWroteThroughMiniJson()
	{
		Engine.Reset();
		SaveDataManager.Init();
		var handler = new SaveDataHander();
		var setting = new SaveData.SaveSettingData
		{
			BgmMasterVolume = 0.25f,
			lastInterstitialTime = 1234567890.5,
			DeckData = new UserData.DeckData { jobId = 3, unitIds = new[] { 1001, 1004 } },
			JobSortType = GameClass.eJobType.Magic,
			isHighPower = true,
		};

		handler.Write(SaveDataHander.eDataType.SETTING_DATA, setting);
		var read = handler.Read<SaveData.SaveSettingData>(SaveDataHander.eDataType.SETTING_DATA);
		SaveDataManager.WriteSettingData();	// puts back the settings the data folder held

		Assert.Equal(0.25f, read.BgmMasterVolume);
		Assert.Equal(1234567890.5, read.lastInterstitialTime);
		Assert.Equal(3, read.DeckData.jobId);
		Assert.Equal(new[] { 1001, 1004 }, read.DeckData.unitIds);
		Assert.Equal(GameClass.eJobType.Magic, read.JobSortType);
		Assert.True(read.isHighPower);
	}
	#endregion

	#region asset bundles
	const string TEXT_BUNDLE = "ab_game_data/text_datas";

	/// <summary>A folder laid out as the download URL's bundles: the master data tables, with job 1 renamed.</summary>
	static string MakeBundleFolder(string jobName)
	{
		string root = Path.Combine(Path.GetTempPath(), "gudetama-bundles-" + Guid.NewGuid().ToString("N"));
		string bundle = Path.Combine(root, TEXT_BUNDLE);
		Directory.CreateDirectory(bundle);
		foreach (string file in Directory.GetFiles(Path.Combine(Resources.RootPath, TEXT_BUNDLE)))
			File.Copy(file, Path.Combine(bundle, Path.GetFileName(file)));
		string jobs = Path.Combine(bundle, "s_job_text.json");
		File.WriteAllText(jobs, File.ReadAllText(jobs).Replace("\"ゆうしゃ\"", "\"" + jobName + "\""));
		return root;
	}

	/// <summary>Boots with the server naming `url` as the bundles' download URL.</summary>
	static GameHost BootWithBundleUrl(string url)
	{
		var host = new GameHost();
		host.Server.State.Seed.ab_dl_url = url;
		return host.Start();
	}

	[Fact]
	public void BootLoadsMasterDataFromTheBundleFolderTheServerNames()
	{
		string folder = MakeBundleFolder("バンドルゆうしゃ");
		try
		{
			using (var host = BootWithBundleUrl(new Uri(folder).AbsoluteUri))
			{
				Assert.True(host.RunUntilScene(SceneManager.eScene.Title, 1000));

				Assert.Equal("バンドルゆうしゃ", StaticTextLoader.GetJobText(1).name);
				Assert.Empty(Singleton<ResourceManager>.Instance.GetNeedBatchDlList());
			}
		}
		finally
		{
			DB.mAbDlUrl = string.Empty;
			AssetBundles.AssetBundleManager.UnloadAssetBundle(TEXT_BUNDLE);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void BootStopsBeforeTheTitleWhenTheBundleFolderIsMissing()
	{
		string missing = Path.Combine(Path.GetTempPath(), "gudetama-no-bundles-" + Guid.NewGuid().ToString("N"));
		try
		{
			using (var host = BootWithBundleUrl(missing))
			{
				Assert.False(host.RunUntilScene(SceneManager.eScene.Title, 300));
			}
		}
		finally
		{
			DB.mAbDlUrl = string.Empty;
		}
	}
	#endregion
}
