/*
 * Keeps a static stack of back actions and runs the topmost enabled one when Escape is pressed.
 * Add puts each new entry in a pending list, and Update moves pending entries onto the stack only
 * on a frame with no touches, so a new handler waits for the next such Update. Remove either drops
 * a pending entry outright or marks a stacked entry disabled, and PopAndExecute and CleanStack pop
 * disabled entries later once they reach the top. All state is static, so every instance of the
 * component shares it, and SetEnable(false) makes Add, Remove, Update and CallExecute do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戻るボタン処理クラス
/// </summary>
public class BackButtonDispatcher : MonoBehaviour
{
	/// <summary>無効ID</summary>
	public const uint				INVALID_ID		= 0;

	/// <summary>デリゲート</summary>
	public delegate bool BackDelegate();

	/// <summary>メッセージクラス</summary>
	public class MessageInfo
	{
		/// <summary>デリゲート</summary>
		BackDelegate				m_back_delegate;

		/// <summary>ID</summary>
		uint						m_id;

		/// <summary>チュートリアルチェックを使わないフラグ</summary>
		bool						m_is_ignore_tutorial_check = false;

		/// <summary>有効フラグ</summary>
		bool						m_is_enabled			= true;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MessageInfo( uint _id, BackDelegate _backDelegate )
		{
			this.m_id				= _id;
			this.m_back_delegate	= _backDelegate;

			this.m_is_ignore_tutorial_check = false;
		}

		/// <summary>戻るアクションを実行する</summary>
		public bool Execute()
		{
			// A null delegate counts as success, so its entry is still popped.
			if ( this.m_back_delegate != null )
			{
				return this.m_back_delegate();
			}

			return true;
		}

		/// <summary>有効フラグを無しにする</summary>
		public void SetDisable()
		{
			this.m_is_enabled = false;
		}

		/// <summary>チュートリアルチェックを使わないフラグをつける</summary>
		public void SetIgnoreTutorialCheck()
		{
			this.m_is_ignore_tutorial_check = true;
		}

		/// <summary>IDを返す</summary>
		public uint	id
		{
			get
			{
				return this.m_id;
			}
		}

		/// <summary>有効フラグを返す</summary>
		public bool	isEnable
		{
			get
			{
				return this.m_is_enabled;
			}
		}

		/// <summary>チュートリアルチェックを使わないフラグを返す</summary>
		public bool isIgnoreTutorialCheck
		{
			get
			{
				return this.m_is_ignore_tutorial_check;
			}
		}
	}

	/// <summary>ID</summary>
	static uint						mUniqueId		= 0 ;

	/// <summary>メッセージ管理スタック</summary>
	static Stack<MessageInfo>		mMessageStack = new Stack<MessageInfo>();

	/// <summary>メッセージ管理スタックリクエストリスト</summary>
	static List<MessageInfo>		mReqMessages = new List<MessageInfo>();

	/// <summary>有効フラグ</summary>
	static bool						mIsEnable	= true ;

	/// <summary>メッセージ管理スタック</summary>
	public static Stack<MessageInfo>			messageStack
	{
		get
		{
			return mMessageStack;
		}
	}

	/// <summary>メッセージ管理スタックリクエストリスト</summary>
	public static List<MessageInfo>				requestList
	{
		get
		{
			return mReqMessages;
		}
	}

	/// <summary>有効フラグ</summary>
	public static bool							isEnable
	{
		get
		{
			return mIsEnable;
		}
	}

	/// <summary>ユニークID</summary>
	static uint uniqueId
	{
		get
		{
			// The counter is pre-incremented, and zero is skipped when it wraps past
			// uint.MaxValue, so INVALID_ID is never handed out as an id.
			if ( (mUniqueId = mUniqueId+1) == INVALID_ID )
			{
				mUniqueId++ ;
			}
			return mUniqueId ;
		}
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// 有効フラグがオフなら何もしない
		if ( !mIsEnable )
		{
			return;
		}

		// タッチ中なら何もしない
		if ( Input.touchCount > 0 )
		{
			return;
		}

		// リクエストをスタックに積む
		if ( mReqMessages.Count > 0 )
		{
			// Pending entries are pushed in the order they were added, so the most recently added
			// one ends up on top and runs first.
			for ( int i = 0, imax = mReqMessages.Count ; i < imax ; i++ )
			{
				mMessageStack.Push( mReqMessages[i] );
			}
			mReqMessages.Clear();
		}

		// 戻る処理
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			PopAndExecute();
		}
	}

	/// <summary>有効フラグをセットする</summary>
	public static void SetEnable( bool _enable )
	{
		mIsEnable = _enable;
	}

	/// <summary>戻る時に呼び出すデリゲートを追加する</summary>
	public static uint Add( BackDelegate _backDelegate )
	{
		return Add( _backDelegate, false );
	}

	/// <summary>戻る時に呼び出すデリゲートを追加する</summary>
	public static uint Add( BackDelegate _backDelegate, bool _ignoreTutorialCheck )
	{
		// While disabled, nothing is queued and INVALID_ID is returned, which Remove and
		// SetIgnoreTutorialCheck then ignore.
		if ( !mIsEnable )
		{
			return INVALID_ID;
		}
		MessageInfo info = new MessageInfo( uniqueId, _backDelegate );
		if ( _ignoreTutorialCheck )
		{
			info.SetIgnoreTutorialCheck();
		}
		
		// いったんリクエストを保留
		mReqMessages.Add( info );

		return info.id;
	}

	/// <summary>戻る時に呼び出すデリゲートを削除する</summary>
	public static void Remove( uint _id )
	{
		if ( !mIsEnable )
		{
			return;
		}

		if ( _id == INVALID_ID )
		{
			return;
		}
		
		// リクエスト待ちのメッセージから削除
		if ( mReqMessages.Count > 0 )
		{
			// A pending entry has not been pushed yet, so it can be deleted directly.
			MessageInfo reqInfo = mReqMessages.Find( ( MessageInfo o ) => { return o.id == _id; } );
			if ( reqInfo != null )
			{
				mReqMessages.Remove( reqInfo );
				return ;
			}
		}

		if ( mMessageStack.Count == 0 )
		{
			return;
		}
		
		// A Stack cannot remove from the middle, so a matching entry is only flagged here and is
		// popped once it comes to the top.
		foreach ( MessageInfo info in mMessageStack )
		{
			if ( info.id == _id )
			{
				// スタックからは削除しない
				info.SetDisable();
				return;
			}
		}

		// ここに来るということは、スタックの中から消し損ねがある可能性あり
		CleanStack();
	}

	/// <summary>スタックにたまったデリゲートを呼び出す</summary>
	static void PopAndExecute()
	{
		bool flag = false ;
		while ( mMessageStack.Count > 0 )
		{
			// Disabled entries on top are popped and skipped. The first enabled entry runs: it is
			// popped if its delegate returns true, and if it returns false it stays and the method
			// returns without cleaning. For example, with A disabled, B returning true and C
			// disabled from the top down, A is popped, B runs and is popped, and CleanStack then
			// pops C.
			MessageInfo info = mMessageStack.Peek();

			// 有効だったら
			if ( info.isEnable )
			{
				// チュートリアルチェックを見る以前に
				// かつチュートリアルチェックを使わないフラグがたっていないなら
				// ループ終了
				if ( flag && !info.isIgnoreTutorialCheck )
				{
					return ;
				}

				// 実行成功なら
				if ( info.Execute() )
				{
					if ( mMessageStack.Count > 0 )
					{
						mMessageStack.Pop();
					}

					break;
				}
				// 実行失敗なら
				else
				{
					// 終了
					return;
				}
			}
			// 無効だったら
			else
			{
				mMessageStack.Pop();
				continue;
			}
		}
	
		// スタックを掃除する
		CleanStack();
	}
	
	/// <summary>
	/// 戻るボタンと同じ動きで処理を実行
	/// </summary>
	public static void	CallExecute()
	{
		// Runs the same action as the Escape key, but it skips the touch check and does not move
		// pending requests onto the stack.
		if ( mIsEnable )
		{
			PopAndExecute();
		}
	}

	/// <summary>スタックを掃除する</summary>
	static void CleanStack()
	{
		// Pops disabled entries only down to the first enabled one, so disabled entries below it
		// remain until they surface.
		if ( mMessageStack.Count > 0 )
		{
			while ( mMessageStack.Count > 0 )
			{
				if ( mMessageStack.Peek().isEnable ) { break ; }
				mMessageStack.Pop();
			}
		}
	}

	/// <summary>
	/// 完全初期化
	/// </summary>
	public static void	Clear()
	{
		// The id counter and the enabled flag are left as they are.
		mReqMessages.Clear();
		mMessageStack.Clear();
	}

	/// <summary>
	/// チュートリアルのチェックを無視する
	/// </summary>
	public static void SetIgnoreTutorialCheck( uint _id )
	{
		if ( _id == INVALID_ID )
		{
			return;
		}
		
		// スタックから無視する
		foreach ( MessageInfo info in mMessageStack )
		{
			if ( info.id == _id )
			{
				info.SetIgnoreTutorialCheck();
				return;
			}
		}
	}
}
