/*
 * Flies an egg sprite from a start to an end world position along a cubic Bezier curve, then
 * reports whether it landed on a collider and destroys itself. Callers set the positions, flight
 * time and viewer position, can swap the sprite by job type, and then call StartAttack; Update
 * does nothing until then. Trigger events from a receiver remember a collider whose name starts
 * with Body, and at the end of the flight that state decides whether onHitAttack or
 * onEndNotHitAttack runs. During the flight the sprite is scaled by curves and by distance, turned
 * toward its motion, and its shadow is placed on the ground below.
 */
using UnityEngine;


/// <summary>
/// 玉子の攻撃演出ビュー
/// </summary>
public class PlayerAttackView : MonoBehaviour
{
	//========================================
	// 外部委託
	//========================================
	/// <summary>
	/// 何かに当たった
	/// </summary>
	public System.Action< Vector3 > onHitAttack = null;
	/// <summary>
	/// 外のどこかに着弾した
	/// </summary>
	public System.Action onEndNotHitAttack = null;


	//========================================
	// public
	//========================================
	
	
		/// <summary>
		/// 有効状態か
		/// </summary>
		public bool IsEnabled
		{
			get{ return m_is_enabled; }
		}


	//========================================
	// MonoBehaviour
	//========================================
		/// <summary>
		/// 初期化時に呼ぶよ
		/// </summary>
		void Awake()
		{
			// あたり判定初期化
			body_collider_receiver.onTriggerEnter2D += OnTriggerEnter2D;
			// Only one collider is remembered: a later enter replaces it, and any exit by a
			// Body-named collider clears it.
			body_collider_receiver.onTriggerExit2D += OnTriggerExit2D;

			m_shadow_model.SetMaxLength( 120.0f );
		}
		/// <summary>
		/// あたり判定を通知を受けたよ
		/// </summary>
		private void OnTriggerEnter2D( Collider2D _other )
		{
			// Colliders whose names do not start with Body are ignored, so only those colliders
			// can count as a hit.
			if( !_other.name.StartsWith( "Body" ) ){ return; }
			m_other_collider = _other;
		}
		/// <summary>
		/// あたり判定から離れた通知を受けたよ
		/// </summary>
		private void OnTriggerExit2D( Collider2D _other )
		{
			if( !_other.name.StartsWith( "Body" ) ){ return; }
			m_other_collider = null;
		}
		/// <summary>
		/// 終了時に呼ばれるよ
		/// </summary>
		void OnDestroy()
		{
			// コールバック参照を外す
			body_collider_receiver.onTriggerEnter2D = null;
			body_collider_receiver.onTriggerExit2D = null;

			onHitAttack = null;
			onEndNotHitAttack = null;
		}


	//========================================
	// 外部メソッド
	//========================================
		/// <summary>
		/// 体の画像を職業タイプの画像に変更するよ
		/// </summary>
		public void ChangeBodyByJobType( GameClass.eJobType _type )
		{
			if( !body_renderer ){ return; } // 画像のレンダラーが未設定だよ

			// 画像変更
			PlayerAttackEggResourcePool.Get( _type, (_sprite)=> {
				body_renderer.sprite = _sprite;
			} );
		}


	//========================================
	// 非公開メソッド
	//========================================
		/// <summary>
		/// 初期化後に呼ばれるよ
		/// </summary>
		private void Start()
		{
		}

		/// <summary>
		/// 視点者位置更新
		/// </summary>
		public void SetViewerPosition( Vector3 _viewer_world_pos )
		{
			m_viewer_world_position = _viewer_world_pos;
		}

		/// <summary>
		/// 終了位置を設定するよ
		/// </summary>
		public void SetEndPosition( Vector3 _end_world_pos, bool _is_air )
		{
			m_end_world_position = _end_world_pos;
			// An air target shortens the flight to two thirds of the set time, and Update uses a
			// different curve shape for it.
			m_is_air = _is_air;
			Debug.Log( "PlayerAttackView　終了位置" + m_end_world_position.ToString() );
		}
		/// <summary>
		/// 開始位置を設定するよ
		/// </summary>
		public void SetStartPosition( Vector3 _start_world_pos )
		{
			m_start_world_position = _start_world_pos;
			Debug.Log( "PlayerAttackView　開始位置" + m_start_world_position.ToString() );
		}
		/// <summary>
		/// 移動時間を設定するよ
		/// </summary>
		public void SetMoveSec( float _max_move_sec )
		{
			m_max_move_sec = _max_move_sec;
		}


		/// <summary>
		/// 攻撃を開始するよ
		/// </summary>
		public void StartAttack()
		{
			// Update reads the positions and the move time every frame once this is set, so those
			// values should be set first.
			m_is_enabled = true;
		}


		/// <summary>
		/// 体の画像
		/// </summary>
		[SerializeField]
		private SpriteRenderer body_renderer = null;
		/// <summary>
		/// あたり判定受信
		/// </summary>
		[SerializeField]
		private Collider2DReciever body_collider_receiver = null;
		/// <summary>
		/// 横スケールカーブ
		/// </summary>
		[SerializeField]
		private AnimationCurve x_scale_curve = null;
		/// <summary>
		/// 縦スケールカーブ
		/// </summary>
		[SerializeField]
		private AnimationCurve y_scale_curve = null;
		/// <summary>
		/// 影の画像
		/// </summary>
		[SerializeField]
		private SpriteRenderer shadow_renderer = null;
		/// <summary>
		/// 有効状態
		/// </summary>
		private bool m_is_enabled = false;
		/// <summary>
		/// 何かと衝突した
		/// </summary>
		private Collider2D m_other_collider;
		/// <summary>
		/// 開始位置
		/// </summary>
		private Vector3 m_start_world_position;
		/// <summary>
		/// 終了位置
		/// </summary>
		private Vector3 m_end_world_position;
		/// <summary>
		/// 移動時間
		/// </summary>
		private float m_max_move_sec;
		/// <summary>
		/// 移動時間経過秒
		/// </summary>
		private float m_move_sec;
		/// <summary>
		/// 視点者位置
		/// </summary>
		private Vector3 m_viewer_world_position;
		/// <summary>
		/// 空中状態
		/// </summary>
		private bool m_is_air;
		/// <summary>
		/// 影モデル
		/// </summary>
		private BattleDistanceScaler m_shadow_model = new BattleDistanceScaler();
		/// <summary>
		/// スケールサイズになるために移動する距離
		/// </summary>
		[SerializeField]
		private float m_scale_min_distance = 30.0f;
		/// <summary>
		/// 最小スケールサイズ
		/// </summary>
		private float m_min_scale = 0.3f;

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			if( !m_is_enabled ){ return; }// 無効状態
			
			Vector3 half_position = m_start_world_position + ( m_end_world_position - m_start_world_position ) / 2.0f;
			// A ground shot arcs through the midpoint raised to a height of 5, and that point is
			// used as both control points.
			half_position.y = 5.0f;
			
			// 移動シリーズ
			float max_move_sec = m_max_move_sec;
			Vector3 middle_position_1 = Vector3.zero;
			Vector3 middle_position_2 = Vector3.zero;
			
			
			if( m_is_air )
			{
				// For example, a move time of 3 seconds becomes 2 seconds for an air target.
				max_move_sec = max_move_sec * 2.0f / 3.0f;
				
				// Here the first control point is the difference vector from start to end with its
				// y replaced by the end's y, and the second control point sits one unit toward -z
				// from the end.
				half_position = m_end_world_position - m_start_world_position;
				Vector3 middle_position = half_position;
				middle_position.y  = m_end_world_position.y;

				middle_position_1 = middle_position;
				middle_position_2 = m_end_world_position + new Vector3( 0.0f, 0.0f, -1.0f );
			}
			else
			{
				middle_position_1 = half_position;
				middle_position_2 = half_position;
			}
			// 移動秒待ち
			m_move_sec = Mathf.Clamp( m_move_sec + Time.deltaTime, 0.0f, max_move_sec );
			// ratio runs from 0 to 1 over the flight, and a zero move time jumps straight to the
			// end in one frame.
			float ratio = max_move_sec == 0.0f ? 1.0f : m_move_sec / max_move_sec;
			Vector3 current_position = TransformUtil.GetBezier3DimensionalPoint( m_start_world_position, m_end_world_position, middle_position_1, middle_position_2, ratio );




			
			// 移動したベクトル
			Vector3 move_velocity = current_position - this.body_renderer.transform.position;
			// 位置適応
			this.body_renderer.transform.position = current_position;

			// 距離に応じたスケール
			float distance = Vector2.Distance( new Vector2( current_position.x, current_position.z ), new Vector2( m_start_world_position.x, m_start_world_position.z ) );
			float distance_ratio = distance / m_scale_min_distance;
			// Scale shrinks with horizontal x,z distance from the start. At 15 units with the
			// default distance of 30, min_scale_rate is 0.5, so a curve value of 1 gives a scale
			// of 0.5. Past 21 units the product drops below 0.3, and the clamp holds the scale at
			// m_min_scale.
			float min_scale_rate = 1.0f - 1.0f * distance_ratio;
			
			float ratio_x = x_scale_curve.Evaluate( ratio );
			float ratio_y = y_scale_curve.Evaluate( ratio );
			this.body_renderer.transform.localScale = new Vector3( Mathf.Clamp( ratio_x * min_scale_rate, m_min_scale, 2.0f ), Mathf.Clamp( ratio_y * min_scale_rate, m_min_scale, 2 ), 1.0f );

			// 角度適応
			if( (Vector2)move_velocity != Vector2.zero )
			{
				// Subtracting 90 degrees points the sprite's up axis along its motion: when moving
				// straight up, Atan2 gives 90 and the angle becomes 0.
				float angle = Mathf.Atan2( move_velocity.y, move_velocity.x ) * Mathf.Rad2Deg - 90.0f;
				this.body_renderer.transform.rotation = Quaternion.AngleAxis( angle, Vector3.forward );
			}


			// 上昇下降が終わったので攻撃発動
			if( ratio >= 1.0f )
			{
				// Disabling first stops the notification from firing again before Destroy takes
				// effect at the end of the frame.
				m_is_enabled = false;
				// エネミーと衝突したので通知
				if( m_other_collider != null )
				{
					NullCheckUtil.Execute_Action( onHitAttack, this.body_renderer.transform.position );
				}
				else
				{
					NullCheckUtil.Execute_Action( onEndNotHitAttack );
				}

				Destroy( this.gameObject );
			}
			// 影更新
			else
			{
				if( shadow_renderer != null )
				{
					Ray ray = new Ray( this.body_renderer.transform.position, Vector3.down );
					RaycastHit hitInfo;
					// The shadow moves only when a 3D collider lies within 50 units below the
					// body; otherwise it keeps its last position.
					if( Physics.Raycast( ray, out hitInfo, 50.0f ) )
					{
						this.shadow_renderer.transform.position = hitInfo.point;
					}
					// Shadow scale comes from the BattleDistanceScaler set up in Awake with
					// SetMaxLength(120), using the viewer position and the body's transform.
					m_shadow_model.UpdateScale( this.shadow_renderer.transform, m_viewer_world_position, this.body_renderer.transform );
				}
			}
		}
}
