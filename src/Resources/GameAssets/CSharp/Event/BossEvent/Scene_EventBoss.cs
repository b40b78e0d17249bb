/*
 * Scene that instantiates the EventBoss prefab under its own transform and waits for it to load.
 * It then forwards its load, init, fade-in and back-button calls to the spawned controller.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// ボスチャレンジイベントのシーン
/// ※BossEventController(Prefabs/EventBoss)を読み込んで動かす
/// </summary>
public class Scene_EventBoss : SceneBase
{
	private BossEventController m_boss_event_controller;


	public override IEnumerator Load()
	{
		// ロードの前処理
		yield return base.Load();

		bool finish_boss_event_view_load = false;

		ResourceManager.ResourceLoadQue<BossEventController> boss_event_controller_load
			= new ResourceManager.ResourceLoadQue<BossEventController>("Prefabs", "EventBoss",
			(_asset) => {
				m_boss_event_controller = Object.Instantiate(_asset, transform);

				m_boss_event_controller.gameObject.SetActive(true);
				finish_boss_event_view_load = true;
			});

		Singleton<ResourceManager>.Instance.Load(boss_event_controller_load);

		// The load queue reports completion only through its callback, so this polls the flag once
		// per frame. If the asset never arrives, Load never finishes.
		while(!finish_boss_event_view_load)
		{
			yield return null;
		}

		yield return m_boss_event_controller.Load();
	}

	public override IEnumerator Init()
	{
		// The controller initialises before the base scene, while in Load the base runs first.
		yield return m_boss_event_controller.Init();
		yield return base.Init();
	}

	public override void OnEndFadeIn()
	{
		m_boss_event_controller.OnEndFadeIn();
		base.OnEndFadeIn();
	}

	protected override bool OnPushBackButton()
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(transform))
		{
			// When a common press isn't allowed, returns false without telling the controller.
			return false;
		}

		m_boss_event_controller.OnPressBackBtn();
		return true;
	}
}
