/*
 * Handles the settings screen buttons: each handler plays a button sound, then opens a popup or
 * changes scene. Load and Init finish at once. The official site button shows a confirm popup
 * first and opens the address from that popup's callback.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 設定BODY部
/// </summary>
public class SettingContoroller : MonoBehaviour
{
	private SerifVoice m_system_voice = new SerifVoice();

	/// <summary>
	/// ロードフェーズ開始
	/// </summary>
	/// <returns></returns>
	public IEnumerator Load()
	{
		// There is nothing to load; yield break still lets the scene yield on this like a real
		// load.
		yield break;
	}

	/// <summary>
	/// 初期化フェーズ開始
	/// </summary>
	/// <returns></returns>
	public IEnumerator Init()
	{

		yield break;
	}

	public void OnPressSettingVolume()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// 音量設定ポップアップ
		PopupManager.Instance.Open<Popup_SoundVolume>();
	}

	public void OnPressSettingEggfInfo()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// 転生の説明画面
		PopupManager.Instance.Open<Popup_EggInfo>();
	}

	public void OnPressSettingAgreement()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// 利用規約
		PopupManager.Instance.Open<Popup_Agreement>(Popup_Agreement.eBtnType.Close, Popup_Agreement.ePopupType.Agreement, null);
	}

	public void OnPressSettingPolicy()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// 個人情報の取り扱い
		PopupManager.Instance.Open<Popup_Policy>();
	}

	public void OnPressSettingLicense()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// ライセンス情報
		PopupManager.Instance.Open<Popup_License>();
	}

	public void OnPressSettingOfficialSite()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		s_window_text.Record global_text = StaticTextLoader.GetWindowText("WabPageConfirm");

		PopupManager.Instance.CreateCommonPopup(global_text, Popup_Common.eButtonType.OkCancel, () =>
		{
			string url = StaticTextLoader.GetCommonText("DradavanOfficial_URL");

			// A missing or empty text entry opens nothing.
			if (!string.IsNullOrEmpty(url))
			{
				Application.OpenURL(url);
			}
		});
	}

	public void OnPressSettingGoTitle()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// タイトルに戻る
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Title);
	}

	public void OnPressBackHome()
	{
		// Uses the cancel sound, unlike the other handlers, and keeps the scene's back rule: main
		// game only if a stage is playing and the main game was the previous scene.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

		if (DB.IsStagePlaying && Singleton<SceneManager>.Instance.PrevScene == SceneManager.eScene.MainGame)
		{
			// ステージしてる途中なら
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
		}
		else
		{
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
		}

	}
}
