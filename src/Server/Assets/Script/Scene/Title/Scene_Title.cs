/*
 * Drives the title screen. Load writes the user code and app version labels and hides the debug
 * URL label; Init then loads the general sound effects, the main theme and the title voices, and
 * waits until SoundManager reports everything loaded. Buttons respond only from the end of the
 * fade-in until the fade-out begins, as tracked in m_buttonEnable. Start sends a user with a
 * nickname to Home, and otherwise chains the agreement popup, the name input popup and then the
 * Opening scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// タイトルシーン
/// </summary>
public class Scene_Title : SceneBase
{
    /// <summary> バージョン表示TextMeshProUGUI. </summary>
    [SerializeField]
	private TextMeshProUGUI mTextVersion;

	[SerializeField]
	private TextMeshProUGUI mTextUserCode;

	[SerializeField]
	private TextMeshProUGUI mDebug_TextConectURL;

	/// <summary> ボタン有効状態. </summary>
	private bool m_buttonEnable = false;

	// voice
	private SerifVoice m_system_voice = new SerifVoice();

	/// <summary>
	/// Load this instance.
	/// </summary>
	/// <returns>The load.</returns>
	public override IEnumerator Load()
	{
        // The user code line is filled only when user data exists; otherwise the label keeps the
        // text it already had.
        if (DB.mUser != null && this.mTextUserCode != null)
		{
			this.mTextUserCode.text = string.Format(StaticTextLoader.GetCommonText("TitleUserCode"), DB.mUser.userCode);
		}

		if (this.mTextVersion != null)
		{
			this.mTextVersion.text = string.Format(StaticTextLoader.GetCommonText("TitleGameVersion"), Constants.GetStringAppVer());
		}

		if (this.mDebug_TextConectURL != null)
		{
			this.mDebug_TextConectURL.text = string.Empty;
			this.mDebug_TextConectURL.gameObject.SetActive(false);
		}

	    yield return base.Load();
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	/// <returns>The init.</returns>
	public override IEnumerator Init()
	{
		// Every sound effect of the general type is loaded here, which covers SE_GENERAL_OK played
		// by the buttons.
		List<s_se_info.Record> selist = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_GENERAL);
		foreach (s_se_info.Record rec in selist)
		{
			SoundManager.LoadSe((SoundManager.SE_IDS)rec.id);
		}
		SoundManager.LoadBgm(SoundManager.BGM_IDS.MAIN_THEME);

		// All four voices that OnEndFadeIn and OnPressStart later pick from at random are prepared
		// here.
		this.m_system_voice.StartReadySystemVoices(new List<SoundManager.VOICE_IDS>()
		{
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TITLE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TITLE2,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GAME_START1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GAME_START2
		}, true);

		// Base initialisation and the footer banner wait until every queued sound is loaded, so
		// the theme and voices played after the fade-in are ready.
		yield return new WaitUntil(() => SoundManager.IsLoadedAll);

		// フッターバナー表示
		BannerManager.Instance.SetFooterBannerActive(true, BannerManager.eAD_TYPE.UNKNOWN);

	    yield return base.Init();
	}

	/// <summary>
	/// フェードインが完了した時に呼ばれる.
	/// </summary>
	public override void OnEndFadeIn()
	{
		// ボタン有効
		m_buttonEnable = true;

		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.MAIN_THEME);
		// One of the two title voices is picked at random to play alongside the main theme.
		this.m_system_voice.PlayRandom(new List<SoundManager.VOICE_IDS>()
		{
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TITLE1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_TITLE2,
		}, SerifVoice.VoiceType.system_voice);
		base.OnEndFadeIn();

	}

	/// <summary>
	/// フェードアウト開始時に呼ばれる.
	/// </summary>
	public override void OnBeginFadeOut()
	{
		// ボタン無効
		m_buttonEnable = false;

		// The main theme loaded in Init is marked for unloading as the title is left.
		SoundManager.ReserveUnLoadBgm(SoundManager.BGM_IDS.MAIN_THEME);

		base.OnBeginFadeOut();
	}

	/// <summary>
	/// 始めるボタンを押した時に呼ばれる.
	/// </summary>
	public void OnPressStart()
	{
		//ボタン無効.
		if (!m_buttonEnable)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		this.m_system_voice.PlayRandom(new List<SoundManager.VOICE_IDS>()
		{
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GAME_START1,
			SoundManager.VOICE_IDS.VOICE_SYSTEM_GAME_START2,
		}, SerifVoice.VoiceType.system_voice);

		// ユーザ名が入力されていない場合は名前入力
	    if (string.IsNullOrEmpty(DB.mUser.nickName))
		{
			// Consenting to the agreement calls SetupPopupInputName, whose popup in turn calls
			// SetupOpening, so a new user goes through agreement, name entry and the Opening scene
			// in that order.
			PopupManager.Instance.Open<Popup_Agreement>(new object[]
			{
				Popup_Agreement.eBtnType.Consent,
				Popup_Agreement.ePopupType.Agreement,
				new Action(this.SetupPopupInputName),
			});
	    }
	    else
	    {
		    // A user who already has a nickname goes straight to Home.
		    Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
	    }
	}

	/// <summary>
	/// ポップアップを表示する.
	/// </summary>
	public void SetupPopupInputName()
	{
		//Scene_Opening へ
		PopupManager.Instance.Open<Popup_Input_Name>(new object[]
		{
			new Action(this.SetupOpening)
		});
	}

	/// <summary>
	/// オープニングシーンへ遷移する.
	/// </summary>
	public void SetupOpening()
	{
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Opening);
	}

	/// <summary>
	/// ゲームデータの引継ぎを行う.
	/// </summary>
	public void OnPressMoving()
	{
		// ボタン無効
		if (!this.m_buttonEnable)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// The data-moving, contact and cache-clear popups are each opened with an empty argument
		// array.
		PopupManager.Instance.Open<Popup_DataMoving>(new object[]
				{
					
				});
	}

	/// <summary>
	/// お問い合わせ表示.
	/// </summary>
	public void OnPressInquiry()
	{
		// ボタン無効
		if (!this.m_buttonEnable)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		PopupManager.Instance.Open<Popup_Contact>(new object[]
				{

				});
	}

	/// <summary>
	/// キャッシュ削除.
	/// </summary>
	public void OnPressCacheClear()
	{
		// ボタン無効
		if (!this.m_buttonEnable)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		PopupManager.Instance.Open<Popup_Cacheclear>(new object[]
				{

				});
	}
}
