/*
 * Builds the settings screen: Load instantiates the Config prefab under this scene, waits for it
 * and runs its Load. Init shows the footer banner, and the back button leaves to the main game or
 * to Home.
 */
using System.Collections;
using UnityEngine;


public class Scene_Settings : SceneBase
{
	private SettingContoroller m_setting_controller;

	public override IEnumerator Load()
	{
        // ロードの前処理
        yield return base.Load();

        // The load callback sets this flag, and the loop below polls it each frame, so
        // m_setting_controller is assigned before its Load is awaited.
        bool finish_setting_view_load = false;

        ResourceManager.ResourceLoadQue<SettingContoroller> setting_controller_load
            = new ResourceManager.ResourceLoadQue<SettingContoroller>("Prefabs", "Config",
            (_asset) => {
                m_setting_controller = Object.Instantiate(_asset, transform);

                m_setting_controller.gameObject.SetActive(true);
                finish_setting_view_load = true;
            });

        Singleton<ResourceManager>.Instance.Load(setting_controller_load);

		while(!finish_setting_view_load)
		{
			yield return null;
		}

        yield return m_setting_controller.Load();
	}


    public override IEnumerator Init()
	{
        BannerManager.Instance.SetFooterBannerActive(true,BannerManager.eAD_TYPE.UNKNOWN);

        yield return base.Init();
    }

	protected override bool OnPushBackButton()
	{

        if (!ConditionForButtonPressUtil.CanCommonPress(transform))
        {
            return false;
        }

		// Returns to the main game only when a stage is in progress and the main game was the
		// previous scene; otherwise it goes Home.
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
