/*
 * Runs one popup through its life as a state machine that moves forward on two kinds of events:
 * Update calls from the owning manager and callbacks from the popup and the resource loader. The
 * constructor requests the prefab, and a later Update instantiates it. A coroutine on the runner
 * then awaits Load and starts the open animation, whose callback moves the queue to Running. A
 * close request leads to the close animation, then Dispose, then destruction, and finally End. The
 * popup may be destroyed by other code at any step, and IsPopupLost is checked along the way so
 * that the queue ends without touching it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// PopupManager が生成するポップアップ1つ分のキュー
/// プレハブ読み込み → PopupAwake → Load → 開くアニメーション → PopupStart → 毎フレーム PopupUpdate
/// → RequestClose → 閉じるアニメーション → Dispose → 破棄 の順に進める
/// </summary>
public class PopupQue : IMangePopupQue
{
	#region Define

	/// <summary>
	/// キューの状態
	/// </summary>
	public enum eState
	{
		None,			// 状態なし(キュー未設定)
		Loading,		// プレハブ・データ読み込み中
		PopupOpening,	// 開くアニメーション中
		Running,		// 表示中(操作可能)
		PopupClosing,	// 閉じるアニメーション・破棄処理中
		End,			// 終了(破棄済み)
	}

	/// <summary>ポップアップのプレハブを置くパス(プレハブ名はクラス名)</summary>
	private const string			PREFAB_PATH		= "Prefabs/Popup";

	#endregion

	#region Field

	/// <summary>コルーチンを動かすコンポーネント(PopupManager)</summary>
	private MonoBehaviour			m_runner;

	/// <summary>ポップアップの親</summary>
	private Transform				m_parent;

	/// <summary>ポップアップのクラス</summary>
	private Type					m_popup_type;

	/// <summary>Load に渡すパラメータ</summary>
	private object[]				m_param;

	/// <summary>エラー用のポップアップか</summary>
	private bool					m_is_error;

	/// <summary>状態</summary>
	private eState					m_state			= eState.None;

	/// <summary>読み込んだプレハブ</summary>
	private GameObject				m_prefab;

	/// <summary>プレハブの読み込みが終わったか</summary>
	private bool					m_is_prefab_loaded;

	/// <summary>生成したポップアップ</summary>
	private PopupBase				m_popup;

	/// <summary>ポップアップを生成したか</summary>
	private bool					m_is_created;

	/// <summary>閉じる要求があったか</summary>
	private bool					m_is_request_close;

	/// <summary>閉じる処理を始めたか</summary>
	private bool					m_is_close_begun;

	#endregion

	#region Constructor

	/// <summary>
	/// コンストラクタ(プレハブの読み込みを要求する)
	/// </summary>
	/// <param name="_runner">コルーチンを動かすコンポーネント</param>
	/// <param name="_parent">ポップアップの親</param>
	/// <param name="_popupType">PopupBase 継承クラス</param>
	/// <param name="_param">Load に渡すパラメータ</param>
	/// <param name="_isError">エラー用のポップアップか</param>
	public PopupQue( MonoBehaviour _runner, Transform _parent, Type _popupType, object[] _param, bool _isError )
	{
		m_runner		= _runner;
		m_parent		= _parent;
		m_popup_type	= _popupType;
		// A null parameter list becomes an empty array, so Load always receives an array.
		m_param			= _param ?? new object[0];
		m_is_error		= _isError;
		m_state			= eState.Loading;

		ResourceManager resource = Singleton<ResourceManager>.Instance;
		if( resource == null )
		{
			Debug.LogError( "[PopupQue] ResourceManager が無いため " + _popupType.Name + " を開けません。" );
			// Without a ResourceManager the queue ends immediately, IsEnd is true on the first
			// check, and no popup is ever created.
			m_state = eState.End;
			return;
		}

		// The prefab name is the popup class name under PREFAB_PATH; OnLoadedPrefab only records
		// the result, and instantiation happens on a later Update.
		resource.Load( new ResourceManager.ResourceLoadQue<GameObject>( PREFAB_PATH, _popupType.Name, OnLoadedPrefab ) );
	}

	#endregion

	#region IMangePopupQue

	/// <summary>
	/// 表示中のポップアップ(生成前は null)
	/// </summary>
	public PopupBase GetPopup()
	{
		return m_popup;
	}

	/// <summary>
	/// ポップアップの親
	/// </summary>
	public Transform GetParent()
	{
		return m_parent;
	}

	/// <summary>
	/// エラー用のポップアップか
	/// </summary>
	public bool IsErrorPopup()
	{
		return m_is_error;
	}

	/// <summary>
	/// 閉じ終わったか
	/// </summary>
	public bool IsEnd()
	{
		return m_state == eState.End;
	}

	/// <summary>
	/// 閉じる要求
	/// 開き終わる前なら開き終わってから閉じる
	/// </summary>
	public void RequestClose()
	{
		// Requests in None, PopupClosing or End are ignored; requests made before Running are only
		// recorded and are acted on in OnEndOpenAnimation.
		switch( m_state )
		{
		case eState.Loading:
		case eState.PopupOpening:
			m_is_request_close = true;
			break;

		case eState.Running:
			// 閉じる処理はポップアップのコールバックの外(次の Update)で始める
			m_is_request_close	= true;
			m_state				= eState.PopupClosing;
			break;
		}
	}

	/// <summary>
	/// 毎フレーム PopupManager から呼ばれる
	/// </summary>
	public void Update()
	{
		if( m_state == eState.End )
		{
			return;
		}

		// 外から破棄された
		if( IsPopupLost() )
		{
			// A popup destroyed elsewhere ends the queue here without Dispose being called.
			m_state = eState.End;
			return;
		}

		switch( m_state )
		{
		case eState.Loading:
			// The state stays Loading while the Load coroutine runs, so m_is_created is what stops
			// a second instance from being created.
			if( !m_is_created && m_is_prefab_loaded )
			{
				CreatePopup();
			}
			break;

		case eState.PopupOpening:
		case eState.Running:
			// PopupUpdate keeps running even after a deferred close request; IsEnableUpdate is the
			// separate check that excludes that case.
			m_popup.PopupUpdate();
			break;

		case eState.PopupClosing:
			if( !m_is_close_begun )
			{
				// The state stays PopupClosing until DisposeCoroutine finishes, so this flag makes
				// BeginClose run only once.
				BeginClose();
			}
			break;
		}
	}

	#endregion

	#region Method

	/// <summary>
	/// 状態
	/// </summary>
	public eState GetState()
	{
		return m_state;
	}

	/// <summary>
	/// PopupUpdate を呼ぶ状態か(開いている途中か表示中で、閉じる要求がない)
	/// </summary>
	public bool IsEnableUpdate()
	{
		if( m_is_request_close )
		{
			return false;
		}
		return m_state == eState.PopupOpening || m_state == eState.Running;
	}

	/// <summary>
	/// プレハブ読み込み完了(ResourceManager から呼ばれる)
	/// </summary>
	private void OnLoadedPrefab( GameObject _prefab )
	{
		m_prefab			= _prefab;
		m_is_prefab_loaded	= true;
	}

	/// <summary>
	/// ポップアップを生成して Load を始める
	/// </summary>
	private void CreatePopup()
	{
		if( m_prefab == null )
		{
			// A failed load delivers a null prefab and ends the queue.
			Debug.LogError( "[PopupQue] " + m_popup_type.Name + " のプレハブが読み込めませんでした。" );
			m_state = eState.End;
			return;
		}

		// 親は PopupManager がこのフレームの最後に有効にするので、生成前に有効にしておく
		if( m_parent != null && !m_parent.gameObject.activeSelf )
		{
			m_parent.gameObject.SetActive( true );
		}

		GameObject go = UnityEngine.Object.Instantiate( m_prefab, m_parent );
		// If the prefab lacks the component, or the component is not a PopupBase, the instance is
		// destroyed and the queue ends.
		m_popup = go.GetComponent( m_popup_type ) as PopupBase;
		if( m_popup == null )
		{
			Debug.LogError( "[PopupQue] " + m_prefab.name + " に " + m_popup_type.Name + " が付いていません。" );
			UnityEngine.Object.Destroy( go );
			m_state = eState.End;
			return;
		}
		// The flag is set only after success, so IsPopupLost starts detecting outside destruction
		// from this point on.
		m_is_created = true;

		m_popup.SetGetStateFunc( GetState );
		m_popup.PopupAwake();
		// PopupQue is not a MonoBehaviour, so its coroutines run on m_runner.
		m_runner.StartCoroutine( OpenCoroutine() );
	}

	/// <summary>
	/// Load から開くアニメーションまで
	/// </summary>
	private IEnumerator OpenCoroutine()
	{
		// The state stays Loading while the popup's Load is awaited.
		yield return m_popup.Load( m_param );

		if( IsPopupLost() )
		{
			m_state = eState.End;
			yield break;
		}

		m_state = eState.PopupOpening;
		m_popup.OnPopupOpenBegin();
		m_popup.AnimationOpen( OnEndOpenAnimation );
	}

	/// <summary>
	/// 開くアニメーション終了
	/// </summary>
	private void OnEndOpenAnimation()
	{
		// A repeated callback finds the state already Running and returns without acting.
		if( m_state != eState.PopupOpening || IsPopupLost() )
		{
			return;
		}

		m_state = eState.Running;
		m_popup.OnPopupOpenEnd();
		m_popup.PopupStart();

		// 開いている途中に閉じる要求があった
		if( m_is_request_close && m_state == eState.Running )
		{
			m_state = eState.PopupClosing;
		}
	}

	/// <summary>
	/// 閉じる処理を始める
	/// </summary>
	private void BeginClose()
	{
		m_is_close_begun = true;
		m_popup.OnPopupCloseBegin();
		m_popup.AnimationClose( OnEndCloseAnimation );
	}

	/// <summary>
	/// 閉じるアニメーション終了
	/// </summary>
	private void OnEndCloseAnimation()
	{
		if( IsPopupLost() )
		{
			m_state = eState.End;
			return;
		}

		m_popup.OnPopupCloseEnd();
		// Dispose is awaited as a coroutine before the object is destroyed.
		m_runner.StartCoroutine( DisposeCoroutine() );
	}

	/// <summary>
	/// Dispose してから破棄する
	/// </summary>
	private IEnumerator DisposeCoroutine()
	{
		yield return m_popup.Dispose();

		if( !IsPopupLost() )
		{
			// The state becomes End whether or not the object still existed.
			UnityEngine.Object.Destroy( m_popup.gameObject );
		}
		m_state = eState.End;
	}

	/// <summary>
	/// 生成したポップアップが破棄されたか
	/// </summary>
	private bool IsPopupLost()
	{
		// Unity's overloaded == makes a destroyed popup equal null; m_is_created keeps a popup
		// that was never created from counting as lost.
		return m_is_created && m_popup == null;
	}

	#endregion
}
