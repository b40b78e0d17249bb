/*
 * Decides whether a press on a given Transform may be acted on, by combining a scene check with a
 * popup check. CanCommonPress first finds the enclosing PopupBase and keeps it only if it is the
 * popup of PopupManager's current entry, then hands it to the scene check so an error popup can
 * still be pressed while a scene is changing. The popup check finds the enclosing popup the same
 * way and compares it with the current entry.
 */
using UnityEngine;

public static class ConditionForButtonPressUtil
{
	public static bool CanCommonPress( this Transform _transform )
	{
		PopupBase	myPopup		= GetMyPopup( _transform );

		// Both checks must pass; the scene check runs first.
		if( !CanScenePress( myPopup ) ) return false;
		if( !CanPopupPress( _transform ) ) return false;

		return true;
	}

	/** シーンに対して押していい状態かをチェック. */
	private static bool CanScenePress( PopupBase _myPopup )
	{
		// With no scene manager, scene state never blocks a press.
		if( SceneManager.Instance == null ) return true;

		// シーンがアンロード中
		if( SceneManager.Instance.IsUnloadingAll ) return false;

		// エラーポップアップの場合は押せる
		if( PopupManager.Instance.IsErrorPopup( _myPopup ) ) return true;

		// シーン読み込み中
		if( SceneManager.Instance.IsChanging ) return false;				

		return true;
	}

	// 自身を包んでいるPopupBaseを取得する
	private static PopupBase GetMyPopup( Transform _transform )
	{
		PopupBase			parentPopup		= GetParentPopup( _transform );
		PopupQueHander		current			= PopupManager.Instance.GetCurrent();

		// どちらか一方がnull
		if( null == parentPopup || null == current ) return null;

		// A popup that exists but is not the current one counts as no popup.
		PopupBase			popup			= current.GetPopup();

		// 包んでいるPopupが現在のポップアップではない
		if( popup != parentPopup ) return null;

		return parentPopup;
	}

	/** ポップアップに対して押していい状態かをチェック. */
	private static bool CanPopupPress( Transform _transform )
	{
		PopupBase			parentPopup		= GetParentPopup( _transform );
		PopupQueHander		current			= PopupManager.Instance.GetCurrent();
		
		// そのオブジェクトがポップアップ内のもの
		if( null != parentPopup && null != current ){

			PopupBase	popup	= current.GetPopup();

			// ボタンが属しているポップアップと現在生きているポップアップが違う
			if( popup != parentPopup ) return false;
			
			// ポップアップが出し入れ中
			if( popup.GetState() != PopupQue.eState.Running ) return false;
		}

		// ポップアップ外のボタンは、ポップアップ表示中には押せない
		else if( null != current ) return false;

		return true;
	}

	// 親のポップアップObjectを取得する
	private static PopupBase GetParentPopup( Transform _transform )
	{
		// 自分自身にPopupBaseがついているならポップアップ内のボタン
		PopupBase		popup	= _transform.gameObject.GetComponent<PopupBase>();

		// A PopupBase on the object itself wins over one on its parents.
		if( null != popup ) return popup;

		// 親を検索
		popup					= _transform.GetComponentInParent<PopupBase>();

		return popup;
	}
}
