/*
 * Builds the shop screen in two phases. Load instantiates the Shop prefab as a child and runs its
 * Load. Init then waits for the city BGM to load and starts it, shows the footer banner and
 * header, and initializes the controller before the base Init.
 */
using System.Collections;
using UnityEngine;


public class Scene_Shop : SceneBase
{
	private ShopController m_shop_controller;


	public override IEnumerator Load()
	{
        // ロードの前処理
        yield return base.Load();

        bool finish_shop_view_load = false;

        ResourceManager.ResourceLoadQue<ShopController> shop_controller_load
            = new ResourceManager.ResourceLoadQue<ShopController>("Prefabs", "Shop",
            (_asset) => {
                m_shop_controller = Object.Instantiate(_asset, transform);

                m_shop_controller.gameObject.SetActive(true);
                finish_shop_view_load = true;
            });

        Singleton<ResourceManager>.Instance.Load(shop_controller_load);

		// Waits frame by frame for the callback, because m_shop_controller stays null until it
		// runs.
		while(!finish_shop_view_load)
		{
			yield return null;
		}

        yield return m_shop_controller.Load();
	}

    public override IEnumerator Init()
	{
		SoundManager.LoadBgm(SoundManager.BGM_IDS.CITY);
		// Playback starts only after every queued sound reports loaded.
		yield return new WaitUntil(() => SoundManager.IsLoadedAll);
		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.CITY);

        BannerManager.Instance.SetFooterBannerActive(true,BannerManager.eAD_TYPE.UNKNOWN);

		Singleton<GameManager>.Instance.GetHeader().Open();
        m_shop_controller.Init();
        yield return base.Init();
    }

    protected override bool OnPushBackButton()
	{
        // Returns false without changing scene when the common press check fails; after a scene
        // change it returns true.
        if (!ConditionForButtonPressUtil.CanCommonPress(transform))
        {
            return false;
        }

		if(DB.IsStagePlaying && Singleton<SceneManager>.Instance.PrevScene == SceneManager.eScene.MainGame)
		{
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
		}
		else
		{
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
		}
		return true;
	}
}
