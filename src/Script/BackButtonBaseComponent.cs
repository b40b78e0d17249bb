using UnityEngine;

/// <summary>
/// 戻るボタン(Escape)に反応するコンポーネントの基底クラス
/// BackButtonDispatcher に自身を登録し、スタックの一番上の時に OnPushBackButton が呼ばれる
/// </summary>
public class BackButtonBaseComponent : MonoBehaviour
{
	#region Field

	/// <summary>BackButtonDispatcher に登録した ID (未登録時は INVALID_ID)</summary>
	protected uint					m_backbtn_dispatcher_id		= BackButtonDispatcher.INVALID_ID;

	#endregion

	#region Method

	/// <summary>
	/// 戻るボタンの処理を登録する
	/// 登録済みなら古い登録を外してから積み直す
	/// </summary>
	/// <param name="_ignore_tutorial_check">チュートリアルチェックを使わないか</param>
	protected virtual void AddBackButton( bool _ignore_tutorial_check = false )
	{
		if( m_backbtn_dispatcher_id != BackButtonDispatcher.INVALID_ID )
		{
			RemoveBackButton();
		}

		m_backbtn_dispatcher_id = BackButtonDispatcher.Add( OnBackButtonDispatch, _ignore_tutorial_check );
	}

	/// <summary>
	/// 戻るボタンの処理の登録を外す
	/// </summary>
	protected void RemoveBackButton()
	{
		if( m_backbtn_dispatcher_id == BackButtonDispatcher.INVALID_ID )
		{
			return;
		}

		BackButtonDispatcher.Remove( m_backbtn_dispatcher_id );
		m_backbtn_dispatcher_id = BackButtonDispatcher.INVALID_ID;
	}

	/// <summary>
	/// 戻るボタンの入力を受け付けるか
	/// </summary>
	/// <returns>受け付ける: true 受け付けない: false</returns>
	protected virtual bool BackButtonInputEnable()
	{
		return true;
	}

	/// <summary>
	/// 戻るボタンが押された時
	/// </summary>
	/// <returns>処理を終えて登録を外す: true 登録を残す: false</returns>
	protected virtual bool OnPushBackButton()
	{
		return true;
	}

	/// <summary>
	/// BackButtonDispatcher から呼ばれる
	/// </summary>
	/// <returns>true ならスタックから取り除かれる</returns>
	private bool OnBackButtonDispatch()
	{
		// 破棄済みのものは取り除くだけ
		if( this == null )
		{
			return true;
		}

		// 入力を受け付けない間は登録を残したまま戻る処理を止める
		if( !BackButtonInputEnable() )
		{
			return false;
		}

		uint id = m_backbtn_dispatcher_id;
		bool is_done = OnPushBackButton();

		// スタックから取り除かれるので ID を無効にする(処理中に登録し直した時はそのまま)
		if( is_done && m_backbtn_dispatcher_id == id )
		{
			m_backbtn_dispatcher_id = BackButtonDispatcher.INVALID_ID;
		}
		return is_done;
	}

	#endregion
}
