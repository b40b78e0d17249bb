/*
 * Brings up the home screen in stages. Load waits for a batch confirm-and-download run by the
 * GameManager, updates the header job icon, then instantiates the Home prefab under this scene and
 * awaits that controller's own Load. Init preloads the resident BGM and the battle, scout and
 * skill sound effects, waits until SoundManager reports everything loaded, and only then
 * initializes the controller and the base scene. The controller field is set only inside Load's
 * callback, so Init, OnEndFadeIn and the popup callback depend on Load having finished first.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Scene_Home : SceneBase
{
    /// <summary>
    /// Assigned by the prefab load callback and null until then.
    /// </summary>
    private HomeController m_home_controller;

    public override IEnumerator Load()
    {
        yield return base.Load();
        bool endedBatch = false;
        var startBatchResult = Singleton<GameManager>.Instance.StartBatchConfirmAndDownload(() =>
        {
            endedBatch = true;
        });
        // When the batch does not start, the flag is set here so the wait below does not rely on
        // the callback.
        if (!startBatchResult)
        {
            endedBatch = true;
        }
        yield return new WaitUntil(() => endedBatch);
        Singleton<GameManager>.Instance.GetHeader().SetPartyJobIcon(DB.GetDeckJobId());
        bool finish_home_view_load = false;
        var home_controller_load = new ResourceManager.ResourceLoadQue<HomeController>("Prefabs", "Home", (_asset) =>
        {
            m_home_controller = Object.Instantiate<HomeController>(_asset, this.transform);
            m_home_controller.gameObject.SetActive(true);
            finish_home_view_load = true;
        });
        Singleton<ResourceManager>.Instance.Load<HomeController>(home_controller_load);
        // Polls once per frame until the load callback has instantiated the controller, which the
        // next line dereferences.
        while (!finish_home_view_load)
        {
            yield return null;
        }
        yield return m_home_controller.Load();
    }
    public override void OnEndFadeIn()
    {
        SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.WORLD_MAP);
        m_home_controller.OnEndFadeIn();
        base.OnEndFadeIn();
    }
    public override IEnumerator Init()
    {
        foreach (var id in SoundManager.NO_UNLOAD_BGM_IDS)
        {
            if (!SoundManager.IsBgmLoaded(id))
            {
                SoundManager.LoadBgm(id);
            }
            // Yields one frame per id, even when that BGM was already loaded.
            yield return null;
        }
        List<s_se_info.Record> battleSeList = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_BATTLE);
        for (int i = 0; i < battleSeList.Count; i++)
        {
            if (!SoundManager.IsSeLoaded((SoundManager.SE_IDS)battleSeList[i].id))
            {
                SoundManager.LoadSe((SoundManager.SE_IDS)battleSeList[i].id);
            }
        }
        List<s_se_info.Record> scoutSeList = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_SCOUT);
        for (int i = 0; i < scoutSeList.Count; i++)
        {
            if (!SoundManager.IsSeLoaded((SoundManager.SE_IDS)scoutSeList[i].id))
            {
                SoundManager.LoadSe((SoundManager.SE_IDS)scoutSeList[i].id);
            }
        }

        List<s_se_info.Record> skillSeList = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_SKILL);
        for (int i = 0; i < skillSeList.Count; i++)
        {
            if (!SoundManager.IsSeLoaded((SoundManager.SE_IDS)skillSeList[i].id))
            {
                SoundManager.LoadSe((SoundManager.SE_IDS)skillSeList[i].id);
            }
        }

        // The loops above start loads without yielding, so this single wait holds until
        // SoundManager reports all of them loaded.
        yield return new WaitUntil(() => SoundManager.IsLoadedAll);

        yield return m_home_controller.Init();
        yield return base.Init();

    }
    public override void OnClosedHeaderPartyChangePopup()
    {
        m_home_controller.OnClosedHeaderPartyChangePopup();
    }
}
