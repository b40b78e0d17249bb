/*
 * Runs the opening scene. Load instantiates the Opening prefab and runs its Load. It then queues
 * the scenario and castle BGM plus all general and scenario SE, and waits until everything is
 * loaded. Init hides the footer banner and runs the controller's Init. The scenario BGM and the
 * controller's fade start after the screen fade-in, and the scenario SE are unloaded after the
 * fade-out.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Scene_Opening : SceneBase
{
	private OpeningController m_opening_controller;


	//=============================================================
	// 基底関数
	//=============================================================

	public override IEnumerator Load()
	{
        // ロードの前処理
        yield return base.Load();

        bool finish_opening_view_load = false;

        ResourceManager.ResourceLoadQue<OpeningController> opening_controller_load
            = new ResourceManager.ResourceLoadQue<OpeningController>("Prefabs", "Opening", 
            (_asset) => {
                m_opening_controller = Object.Instantiate(_asset, transform);

                m_opening_controller.gameObject.SetActive(true);
                finish_opening_view_load = true;
            });

        Singleton<ResourceManager>.Instance.Load(opening_controller_load);

		// Polled each frame, because m_opening_controller is null until the callback runs.
		while(!finish_opening_view_load)
		{
			yield return null;
		}

        yield return m_opening_controller.Load();

        // 今回の再生に必要なサウンドの読み込み
        // BGM
		SoundManager.LoadBgm(SoundManager.BGM_IDS.SCENARIO);
		SoundManager.LoadBgm(SoundManager.BGM_IDS.CASTLE);

		// 汎用SE
		List<s_se_info.Record> selist = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_GENERAL);

		// Each record id is cast directly to SE_IDS, so the table ids must match that enum's
		// values.
		foreach(s_se_info.Record tmp in selist)
		{
			SoundManager.LoadSe((SoundManager.SE_IDS)tmp.id);
		}

		// シナリオSE
		List<s_se_info.Record> scenarioSelist = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_SCENARIO);

		foreach (s_se_info.Record tmp in scenarioSelist)
		{
			SoundManager.LoadSe((SoundManager.SE_IDS)tmp.id);
		}

		yield return new WaitUntil(() => SoundManager.IsLoadedAll);
	}


    public override IEnumerator Init()
	{
        BannerManager.Instance.SetFooterBannerActive(false,BannerManager.eAD_TYPE.UNKNOWN);

        yield return m_opening_controller.Init();

        yield return base.Init();
	}

	public override void OnEndFadeIn()
	{
		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.SCENARIO);

		base.OnEndFadeIn();

        m_opening_controller.StartFadeIn();
	}

	public override void OnEndFadeOut()
	{
		// シナリオSE
		List<s_se_info.Record> selist = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_SCENARIO);

		// Only the scenario SE are released here; the general SE loaded in Load stay loaded.
		foreach (s_se_info.Record tmp in selist)
		{
			SoundManager.UnLoadSe((SoundManager.SE_IDS)tmp.id);
		}

		base.OnEndFadeOut();
	}

	protected override bool OnPushBackButton()
	{
		// The back press is handed to the controller and false is returned, unlike the settings
		// and shop scenes, which return true after changing scene.
		m_opening_controller.OnBackButton();

		return false;
	}
}
