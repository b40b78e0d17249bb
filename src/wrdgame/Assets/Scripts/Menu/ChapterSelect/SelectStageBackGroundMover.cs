/*
 * Moves and zooms an orthographic camera over a draggable background. Update must be called each
 * frame: it clears the UI-tap flag requested last frame, reads touch input when dragging is
 * enabled, then either eases toward an auto-move target or applies drag velocity with soft
 * clipping. Drags set m_velocity and pinches change orthographicSize, and both are ignored while
 * enabled is false. A touch that starts on UI blocks dragging until it ends. Positions are in the
 * camera parent's local space, so mainCamera must be set before clip limits or auto-move targets
 * are computed.
 */
using System;
using UnityEngine;

// ドラッグ可能な背景を制御するクラス
// ドラッグとタップはロビーカメラ移動クラスと同じ処理が使われたのでそのまま実装した
public class SelectStageBackGroundMover
{
	/// <summary>
	/// Scales touch movement into camera units; a move of (40, -20) becomes (1, -0.5), stored as
	/// velocity (-1, 0.5) so the view follows the finger.
	/// </summary>
	private const float DRAG_VELOCITY_AMP	= 0.025f;

	/// <summary>
	/// Margin allowed past the clip limits, shrunk as the camera zooms out.
	/// </summary>
	private const float CLIPPING_POS_SPACE_X	= 5.0f;
	private const float CLIPPING_POS_SPACE_Y	= 5.0f;
	
	/// <summary>
	/// A pinch delta of 30 reduces orthographicSize by 1.0, zooming in.
	/// </summary>
	private const float PINCH_RATE	= 0.033333f;

	appTouchController				m_touchCtrl;

	private readonly float SIZE_MAX		= 25.0f;
	private readonly float SIZE_MIN		= 6.0f;
	/// <summary>
	/// At this size drag velocity moves the camera one-to-one.
	/// </summary>
	private const   float SIZE_BASE		= 10.0f;

	private readonly float SIZE_DEFAULT	= 10.0f;

	// UIタップ中の判定
	private bool	m_touchUiReq		= false;
	/// <summary>
	/// m_touchUi blocks drags for a touch that began on UI; m_touchUiReq, set on release or pinch,
	/// makes the next Update clear it, so the releasing frame is still blocked.
	/// </summary>
	private bool	m_touchUi			= false;
	private bool	m_dragEnable		= false;
	private float	m_autoMoveSpeed { get; set; }
	private bool	m_autoMoveFlag		= false;

	// ドラッグの移動ベクトル
	private Vector3  	m_velocity		= Vector3.zero;
	// 自動移動先
	private Vector3 	m_targetPos		= Vector3.zero;
	// カメラの移動先のクリップ先
	// ターゲットの移動限界設定（カメラローカル座標X軸最小値）
	private Vector3	 	m_leftTopClip_CameraLocal		= new Vector3(-9000f	,  9000f , 0f );
	// ターゲットの移動限界設定（カメラローカル座標X軸最大値）
	private Vector3 	m_rightBottomClip_CameraLocal	= new Vector3( 9000f 	, -9000f , 0f);

	// 入力を管理するクラスを指定する
	public appTouchController touchController
	{
		set { m_touchCtrl	= value; }
		get { return m_touchCtrl; }
	}

	// ドラッグの減衰係数
	public	float attenuationCoef { get; set; }

	// 有効(無効)フラグ
	public	bool	enabled { get; set; }

	// カメラ移動のオフセット
	public Vector2 autoMoveOffset { get; set; }
	
	public	bool	isDragEnable
	{
		set
		{
			m_dragEnable = value;
		}
		get
		{
			return m_dragEnable;
		}
	}

	// カメラ関連
	private	Camera		m_mainCamera;
	private	Transform	m_mainCameraTrans;
	public	Camera		mainCamera
	{
		set
		{
			m_mainCamera		= value;
			// Cached transform used by auto-move and coordinate conversion; it is null when the
			// camera is cleared.
			m_mainCameraTrans	= ( m_mainCamera == null ) ? null : m_mainCamera.transform;
		}
		
		get
		{
			return m_mainCamera;
		}
	}
	
	// タッチ中にUIをタップしているかの確認イベント
	public	Func< bool >	cb_isTappingUI { get; set; }
	
	// タッチが始まったときの処理
	public	Action			cb_beginTap { get; set; }
	
	// カメラ移動の限界値(FarMapClipLeftTop/FarMapClipRightBottomから自動でセットされる為、通常は設定する必要はありません)
	// 設定すると、FarMapClipLeftTop/FarMapClipRightBottomから自動登録される情報は上書きされてしまうので注意
	// 移動限界値はターゲットを中央寄せにしたカメラローカル座標で設定しています
	public	void	SetClipWorldPositions( Vector3 _worldPosLeftTop , Vector3 _worldPosRightBottom )
	{
		// Replaces the ±9000 defaults, which practically never clip; without a camera both limits
		// become zero vectors.
		m_leftTopClip_CameraLocal       = WorldPositionToCameraPos( _worldPosLeftTop );
		m_rightBottomClip_CameraLocal   = WorldPositionToCameraPos( _worldPosRightBottom );
	}

	public	void	Init()
	{
		if( mainCamera )
		{
			mainCamera.orthographicSize = SIZE_DEFAULT;
		}
	}
	
	public void Update()
	{
		// UIタップ中の判定をリセットする
		if( m_touchUiReq )
		{
			m_touchUiReq	= false;
			m_touchUi		= false;
		}

		// Pinch is also read inside UpdateInput, so disabling drag disables zoom too.
		if( isDragEnable )
		{
			// 操作の更新
			UpdateInput();
		}

		// カメラを指定していないなら更新しない.
		if( mainCamera == null )
		{
			return;
		}

		// カメラを移動をする.
		if( m_autoMoveFlag )
		{
			// Auto-move takes over from drag velocity until it reaches its target.
			MoveAuto();
		}
		else
		{
			MoveNormal();
		}
	}

	// 操作の更新を行う
	private void UpdateInput()
	{
		if( m_touchCtrl == null )
		{
			return;
		}

		if( m_touchCtrl.activeTouchCount <= 0 )
		{
			return;
		}

		if( m_touchCtrl.isPinch )
		{
			//Pinch処理
			OnPinchProc( m_touchCtrl.pinchDeltaLength );

			// A pinch clears any UI-tap lock on the next frame.
			m_touchUiReq = true;
		}
		else
		{
			//通常処理
			//※通常処理にもLongPress系は実装出来なくも無いけど、
			// 上記他のユーザーカメラやUIタップ制御の関係で実装していなかった｡
			
            var touchParam = m_touchCtrl.activeTouch;
			if(touchParam.isBegin)
			{
				//タップ開始

				//UIタップチェック
				if(IsTappingUi())
				{
					//UIをタッチしていたらフラグをOn
					m_touchUi	= true;
				}
				else
				{
                    // cb_beginTap fires only for touches that did not start on UI.
                    NullCheckUtil.Execute_Action(cb_beginTap);
				}
			}
			else if(touchParam.isRelease)
			{
				//解放のタイミング
				//次のフレームでUIタップフラグをクリアする(ボタン領域でのタップアップを弾けない為)
				m_touchUiReq	= true;
			}
			else if(touchParam.isMove)
			{
				//ドラッグ
				OnDragProc( touchParam.deltaMoveVec * DRAG_VELOCITY_AMP );
			}
		}
	}
	
	// ドラッグ時処理
	private	void	OnDragProc( Vector2 _deltaMove )
	{
		// 操作無効状態なら
		if( ! enabled )
		{
			return;
		}
		
		// ドラッグ無効状態なら
		if( ! isDragEnable )
		{
			return;
		}
		
		// UIのタップ中なら
		if( m_touchUi )
		{
			// 引抜
			return;
		}
		
		// 量を設定
		m_velocity = new Vector3( -_deltaMove.x , -_deltaMove.y , m_velocity.z );
	}

	// ピンチイン、ピンチアウトの処理
	private	void	OnPinchProc( float _delta )
	{
		// 操作無効状態なら
		if( ! enabled )
		{
			return;
		}
		
		// Zoom is clamped to SIZE_MIN..SIZE_MAX; e.g. size 6.5 with a -1.0 change ends at 6.
		if( mainCamera == null )
		{
			return;
		}

		// 変化量を調整
		_delta *= -PINCH_RATE;
		// 現在のサイズを取得
		var size = mainCamera.orthographicSize;
		// 設定
		mainCamera.orthographicSize = Mathf.Clamp( size + _delta , SIZE_MIN , SIZE_MAX );
	}

	private	void	MoveAuto()
	{
		// Each frame covers 10% of the remaining distance (m_autoMoveSpeed 0.1): from 10 units
		// away it moves 1.0, then 0.9, and so on.
		Vector3 addPos	= ( m_targetPos - m_mainCameraTrans.localPosition ) * m_autoMoveSpeed ;
		Vector3 nextPos = m_mainCameraTrans.localPosition + addPos;
		// Snaps once a step would be 0.005 or less, i.e. within 0.05 of the target, and ends
		// auto-move.
		if( addPos.magnitude <= 0.005f )
		{
			nextPos			= m_targetPos;
			m_autoMoveFlag	= false;
		}
		
		m_mainCameraTrans.localPosition = nextPos ;
	}

	private	void	MoveNormal()
	{
		// Velocity scales with zoom: at size 20 a velocity of 1 moves 2 units per frame.
		var curCamPosition  = mainCamera.transform.localPosition;

        // Viewサイズに応じて移動量を掛けてあげる.
        var nextPos = curCamPosition + ( m_velocity * ( mainCamera.orthographicSize / SIZE_BASE ) );
		
		// ドラッグ速度が0.0f(0vector)以外だったら
		if( m_velocity.sqrMagnitude != 0.0f && isDragEnable )
		{
			// Soft clipping moves only 25% toward the limit each frame; e.g. x 30 against a limit
			// of 22.5 becomes 28.125.
			nextPos = Vector3.Lerp( nextPos , CheckClippingPos( nextPos ) , 0.25f );
		}

		// Decay runs every frame even without input, so a released drag glides to a stop; at
		// attenuationCoef's default of 0 movement lasts one frame, while 0.9 keeps 90% for the
		// next.
		m_velocity *= attenuationCoef;

		mainCamera.transform.localPosition = nextPos;
	}

	// 自動移動を開始する
	// カメラローカルのY軸は制御します
	public	void	StartMoveAuto( Vector3 _posWorld )
	{
		m_autoMoveFlag  = true;
		// The target is fixed at call time; later camera moves don't retarget it.
		m_autoMoveSpeed = 0.1f;
		// autoMoveOffset is added in world space before conversion.
		m_targetPos     = WorldPositionToCameraPos(_posWorld + (Vector3)autoMoveOffset);
	}

	// 瞬間移動することもできる版
	public	void	SetPositionToTargetPos( Vector3 _posWorld  )
	{
		StartMoveAuto( _posWorld );
		
		// Jumps immediately but leaves auto-move on; the next MoveAuto sees zero distance and ends
		// it.
		m_mainCameraTrans.localPosition	= m_targetPos;
	}
	

	// カメラの移動限界値を(カメラローカル座標で)限界値を超えたかどうかを判定し補正する
	private	Vector3 CheckClippingPos( Vector3 _localPos )
	{
		// ローカル
		var local   = _localPos;

		// At SIZE_MIN the margin is the full 5 units; at size 12 the ratio is 2 and the margin
		// 2.5, so a right limit of 20 allows x up to 22.5.
		var ratio = ( mainCamera.orthographicSize / SIZE_MIN );

        var space = new Vector2(CLIPPING_POS_SPACE_X, CLIPPING_POS_SPACE_Y);
        space /= ratio;

		var x   = local.x;
		var y   = local.y;

        // 補正の余裕部分を足しておく
        
		if( x > m_rightBottomClip_CameraLocal.x + space.x )
		{
			x = m_rightBottomClip_CameraLocal.x + space.x;
		}

		if( x < m_leftTopClip_CameraLocal.x - space.x )
		{
			x = m_leftTopClip_CameraLocal.x - space.x;			
		}

		// Y grows upward: the left-top limit caps y from above and the right-bottom limit from
		// below.
		if( y > m_leftTopClip_CameraLocal.y + space.y )
		{
			y = m_leftTopClip_CameraLocal.y + space.y;			
		}

		if( y < m_rightBottomClip_CameraLocal.y - space.y )
		{
			y = m_rightBottomClip_CameraLocal.y - space.y;			
		}
		
		local   = new Vector3( x , y , local.z );
	 
		return local;
	}

	//=========================================================================
	// ユーティリティ
	//=========================================================================
	private Vector3	WorldPositionToCameraPos( Vector3 _worldPos )
	{
		if( ! m_mainCameraTrans )
		{
			return Vector3.zero;
		}

		// Converts into the parent's space because camera moves set localPosition; z keeps the
		// camera's current depth so auto-move never changes it.
		var cameraLocal	= m_mainCameraTrans.parent.InverseTransformPoint( _worldPos );
		cameraLocal.z	= m_mainCameraTrans.localPosition.z;
		
		return cameraLocal;
	}

	//---------------------------------------------------------
	//タップ中のマウスカーソルの下にUIがあるかどうかのチェック
	//---------------------------------------------------------
	private	bool	IsTappingUi()
	{
		var currentMode	= false;

        // Treated as not tapping UI whenever Execute_Func returns false.
        var isGetMode   = NullCheckUtil.Execute_Func(cb_isTappingUI, out currentMode);
        if( ! isGetMode )
        {
            return false;
        }

        return currentMode;
    }
}
