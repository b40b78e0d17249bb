using UnityEngine;

/// <summary>
/// PopupManager が管理するポップアップのキュー
/// </summary>
public interface IMangePopupQue
{
	/// <summary>
	/// 表示中のポップアップ
	/// </summary>
	PopupBase GetPopup();

	/// <summary>
	/// ポップアップの親
	/// </summary>
	Transform GetParent();

	/// <summary>
	/// エラー用のポップアップか
	/// </summary>
	bool IsErrorPopup();

	/// <summary>
	/// 閉じ終わったか
	/// </summary>
	bool IsEnd();

	/// <summary>
	/// 閉じる要求
	/// </summary>
	void RequestClose();

	void Update();
}
