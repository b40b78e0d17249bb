/*
 * Shows the item list. Load instantiates the ItemList prefab under this scene, polls each frame
 * until that callback has run, then awaits the controller's Load, which Init relies on. The back
 * button returns to the main game or to Home.
 */
using System.Collections;
using UnityEngine;

public class Scene_Item : SceneBase
{
    private ItemController m_item_controller;

    public override IEnumerator Load()
    {
        yield return base.Load();
        bool finish_item_view_load = false;
        var book_controller_load = new ResourceManager.ResourceLoadQue<ItemController>("Prefabs", "ItemList", (_asset) =>
        {
            m_item_controller = Object.Instantiate<ItemController>(_asset, this.transform);
            m_item_controller.gameObject.SetActive(true);
            finish_item_view_load = true;
        });
        Singleton<ResourceManager>.Instance.Load<ItemController>(book_controller_load);
        while (!finish_item_view_load)
        {
            yield return null;
        }
        yield return m_item_controller.Load();
    }
    public override IEnumerator Init()
    {
        yield return m_item_controller.Init();

        yield return base.Init();
    }
    protected override bool OnPushBackButton()
    {
        if (!ConditionForButtonPressUtil.CanCommonPress(this.transform) )
        {
            return false;
        }
        // Returns to MainGame only when a stage is in progress and MainGame was the previous
        // scene; every other case goes to Home.
        if (DB.IsStagePlaying && Singleton<SceneManager>.Instance.PrevScene == SceneManager.eScene.MainGame)
        {
            Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
        }
        else
        {
            Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
        }
        // Returns false on both navigation paths as well as when the press is rejected.
        return false;
    }
}
