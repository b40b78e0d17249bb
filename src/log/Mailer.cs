/*
 * Builds a mailto URL to the support address with a fixed subject. The body is blank lines for the
 * user's message, followed by the user code, app version, platform and device model.
 * Application.OpenURL then opens it.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// お問い合わせメール
/// サポート宛てのメールを mailto: で開く（本文にユーザー・端末の情報を入れる）
/// </summary>
public static class Mailer
{
	/// <summary>
	/// お問い合わせ先
	/// </summary>
	private const string SUPPORT_ADDRESS = "support@example.com";

	private const string MAIL_SUBJECT = "お問い合わせ";

	/// <summary>
	/// メーラーを開く
	/// </summary>
	public static void Open()
	{
		Application.OpenURL(GetMailUrl());
	}

	/// <summary>
	/// mailto: の URL
	/// </summary>
	private static string GetMailUrl()
	{
		return "mailto:" + SUPPORT_ADDRESS
			+ "?subject=" + Escape(MAIL_SUBJECT)
			+ "&body=" + Escape(GetMailBody());
	}

	/// <summary>
	/// 本文（問い合わせ内容の記入欄と、調査に使う情報）
	/// </summary>
	private static string GetMailBody()
	{
		StringBuilder body = new StringBuilder();
		body.Append("\n\n\n");
		body.Append("----------------------------------------\n");
		// A missing user or an empty user code shows as -.
		body.Append("ID : ").Append(DB.mUser == null || string.IsNullOrEmpty(DB.mUser.userCode) ? "-" : DB.mUser.userCode).Append("\n");
		body.Append("Version : ").Append(Constants.GetStringAppVer()).Append("\n");
		body.Append("Platform : ").Append(Application.platform.ToString()).Append("\n");
		body.Append("Device : ").Append(SystemInfo.deviceModel).Append("\n");
		body.Append("----------------------------------------\n");
		return body.ToString();
	}

	/// <summary>
	/// URL 用にエスケープ（空白は %20、改行は %0A）
	/// </summary>
	private static string Escape(string _text)
	{
		// EscapeDataString percent-encodes the Japanese subject as UTF-8, and also reserved
		// characters such as & and =, so the body cannot break the query string.
		return Uri.EscapeDataString(_text ?? string.Empty);
	}
}
