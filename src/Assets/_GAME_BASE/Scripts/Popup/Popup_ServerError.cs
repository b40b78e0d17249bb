/*
 * Shows a server-error popup whose title, message and button behaviour come from an ErrorData and
 * an eButtonType. Load unpacks a parameter array into Init, and Init stores the button type and
 * callbacks before writing the texts. The stored m_btn_type then drives three things: which
 * buttons are visible, and what the OK and cancel handlers do. Every handler except the quit and
 * inquiry paths runs its callback first and then asks PopupManager to close this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// 通信エラーはバックグラウンドやサーバーメンテナンス並びに アプリのバージョンが古い時に表示するらしい
/// Popup_ServerError.
/// </summary>
public class Popup_ServerError : PopupBase
{
	[SerializeField] private TextMeshProUGUI m_titleText = null;
	[SerializeField] private TextMeshProUGUI m_messageText = null;
	
	[SerializeField] private CustomUButton m_okButton = null;
	[SerializeField] private TextMeshProUGUI m_okButtonText = null;

	[SerializeField] private CustomUButton m_cancelButton = null;
	[SerializeField] private TextMeshProUGUI m_cancelButtonText = null;

	/// <summary>
	/// Optional callbacks. A null value means the matching handler only plays its sound and closes
	/// the popup.
	/// </summary>
	private ServerErrorManager.OkMethod okMethod;
	private ServerErrorManager.RetryMethod retryMethod;
	private ServerErrorManager.eButtonType m_btn_type;

	//! パラメーター構築
	public override IEnumerator Load(params object[] _param)
	{
		// The parameter order is fixed: [0] ErrorData, [1] a boxed eButtonType, [2] optional
		// RetryMethod, [3] optional OkMethod. Index 1 is an unboxing cast, so it must hold an
		// eButtonType. Indexes 2 and 3 use "as", so a missing or wrongly typed entry becomes null.
		Init(_param[0] as ServerErrorManager.ErrorData,
			(ServerErrorManager.eButtonType)_param[1],
			_param.Length >= 3 ? _param[2] as ServerErrorManager.RetryMethod : null,
			_param.Length >= 4 ? _param[3] as ServerErrorManager.OkMethod : null);
			yield break;
	}

	public virtual void Init(
		ServerErrorManager.ErrorData _error_data,
		ServerErrorManager.eButtonType _btn_type,
		ServerErrorManager.RetryMethod _retryMethod = null,
		ServerErrorManager.OkMethod _okMethod = null)
	{
		// Buttons are configured first, so their visibility is set even if the text writes below
		// throw. Those writes dereference _error_data whenever a text field is assigned.
		_Init(_btn_type, _retryMethod, _okMethod);

		//! 各項目書き換え
		if (m_titleText != null)
		{
			m_titleText.text = _error_data.error_title;
		}
		if (m_messageText != null)
		{
			// Servers send line breaks as the two characters backslash and n. This turns them into
			// real newlines, so "A\\nB" displays on two lines.
			m_messageText.text = _error_data.error_message.Replace("\\n", "\n");
		}
	}

	private void _Init(ServerErrorManager.eButtonType _btn_type, ServerErrorManager.RetryMethod _retryMethod = null, ServerErrorManager.OkMethod _okMethod = null)
	{
		m_btn_type = _btn_type;
		retryMethod = _retryMethod;
		okMethod = _okMethod;
		SetActiveButtons();
	}

	//! ボタン表示切替え
	private void SetActiveButtons()
	{
		bool cancel_active = false;
		bool ok_active = false;
		// Only YES_RETRY shows the cancel button. Every listed type, and any unknown value, shows
		// the OK button.
		switch (m_btn_type)
		{
			case ServerErrorManager.eButtonType.YES:         ok_active = true; break;
			case ServerErrorManager.eButtonType.RETRY:       ok_active = true; break;
			case ServerErrorManager.eButtonType.YES_RETRY:   ok_active = true; cancel_active = true; break;
			case ServerErrorManager.eButtonType.APP_RESTART: ok_active = true; break;
			case ServerErrorManager.eButtonType.APP_QUIT:    ok_active = true; break;
			case ServerErrorManager.eButtonType.CLOSE:       ok_active = true; break;
			default:                                         ok_active = true; break;
		}

		if (m_cancelButton)
		{
			m_cancelButton.gameObject.SetActive(cancel_active);
		}
		if (m_okButton)
		{
			m_okButton.gameObject.SetActive(ok_active);
		}
	}

	// Yes
	public void OnClickOk()
	{
		// Mapping for the OK button: YES, YES_RETRY and APP_RESTART run okMethod. RETRY runs
		// retryMethod. CLOSE runs okMethod with the cancel sound. APP_QUIT and any unlisted value
		// quit the application.
		switch (m_btn_type)
		{
			case ServerErrorManager.eButtonType.YES: OnClickYes(); break;
			case ServerErrorManager.eButtonType.RETRY: OnClickRetry(); break;
			case ServerErrorManager.eButtonType.YES_RETRY: OnClickYes(); break;
			case ServerErrorManager.eButtonType.APP_RESTART: OnClickYes(); break;
			case ServerErrorManager.eButtonType.APP_QUIT: OnClickAppQuit(); break;
			case ServerErrorManager.eButtonType.CLOSE: OnClickClose(); break;
			default: OnClickAppQuit(); break;
		}
	}

	//! 閉じる
	public void OnClickCancel()
	{
		// Only YES_RETRY makes the cancel button visible, so its retry branch is the one normally
		// reached. The other cases follow the OK mapping or do nothing.
		switch (m_btn_type)
		{
			case ServerErrorManager.eButtonType.YES:                                    break;
			case ServerErrorManager.eButtonType.RETRY:                                  break;
			case ServerErrorManager.eButtonType.YES_RETRY:   OnClickRetry();            break;
			case ServerErrorManager.eButtonType.APP_RESTART: OnClickYes();              break;
			case ServerErrorManager.eButtonType.APP_QUIT:    OnClickAppQuit();          break;
			case ServerErrorManager.eButtonType.CLOSE:       OnClickClose();            break;
			default:                                                                    break;
		}
	}

	private void OnClickYes()
	{
		//! 音を鳴らす
		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
		//! メソッドが設定されている場合
		if (okMethod != null)
		{
			// The callback runs before Close, so it sees this popup still registered with
			// PopupManager.
			okMethod();
		}
		//! ポップアップを閉じる
		PopupManager.Instance.Close(this);
	}

	private void OnClickRetry()
	{
		//! 音を鳴らす
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		//! リトライメソッドが設定されている場合
		if (retryMethod != null)
		{
			retryMethod();
		}
		//! ポップアップを閉じる
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// Closes the popup first and then quits, with the OK sound.
	/// </summary>
	private void OnClickTitle()
	{
		//! 音を鳴らす
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		PopupManager.Instance.Close(this);
		Application.Quit();
	}
	
	/// <summary>
	/// Quits without closing the popup. In the Unity editor Application.Quit is ignored, so the
	/// popup stays on screen there.
	/// </summary>
	private void OnClickAppQuit()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		Application.Quit();
	}
	//! お問い合わせ
	public void OnClickInquiry()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		Mailer.Open();
	}

	//! 閉じるボタン
	private void OnClickClose()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		//! メソッドが設定されている場合
		if (okMethod != null)
		{
			okMethod();
		}
		//! ポップアップを閉じる
		PopupManager.Instance.Close(this);
	}
}
