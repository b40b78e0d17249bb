/*
 * Gacha scene. Load instantiates the gacha controller prefab under this scene, waits until it
 * exists and then runs its Load. Init starts the gacha BGM once sounds are loaded, then runs the
 * controller's Init before the base one. Fade-in end and back presses are passed to the
 * controller.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// ガチャ(たまごポン)シーン
/// ※GachaController(Prefabs/Gacha)を生成し、Load → Init → OnEndFadeIn を渡す
/// </summary>
public class Scene_Gacha : SceneBase
{
	private GachaController m_gacha_controller;

	public override IEnumerator Load()
	{
		// ロードの前処理
		yield return base.Load();

		bool finish_gacha_view_load = false;

		ResourceManager.ResourceLoadQue<GachaController> gacha_controller_load
			= new ResourceManager.ResourceLoadQue<GachaController>("Prefabs", "Gacha",
			(_asset) => {
				m_gacha_controller = Object.Instantiate(_asset, transform);

				m_gacha_controller.gameObject.SetActive(true);
				finish_gacha_view_load = true;
			});

		Singleton<ResourceManager>.Instance.Load(gacha_controller_load);

		// Polling the flag covers a load callback that arrives in a later frame;
		// m_gacha_controller is only used after the flag is set.
		while(!finish_gacha_view_load)
		{
			yield return null;
		}

		yield return m_gacha_controller.Load();
	}

	public override IEnumerator Init()
	{
		SoundManager.LoadBgm(SoundManager.BGM_IDS.GACHA);
		yield return new WaitUntil(() => SoundManager.IsLoadedAll);
		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.GACHA);

		yield return m_gacha_controller.Init();

		yield return base.Init();
	}

	public override void OnEndFadeIn()
	{
		base.OnEndFadeIn();

		m_gacha_controller.OnEndFadeIn();
	}

	protected override bool OnPushBackButton()
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(transform))
		{
			return false;
		}

		return m_gacha_controller.OnPushBackButton();
	}
}
