/*
 * Turns a press of the serialized button, or an upward swipe on the assigned touch controller,
 * into the onAttack event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 攻撃インターフェース.
/// </summary>
public class PlayerAttackInterface
	: MonoBehaviour  {
	[SerializeField] private Button m_button;

	private sysTouchController		mTouch;

	/// <summary>
	/// 攻撃が入力された.
	/// </summary>
	public delegate void OnAttack();
	public event OnAttack		onAttack;

	public void SetTouchController( sysTouchController _touchController ) {
		mTouch	= _touchController;
	}

	private void Update() {
		// Swipes are ignored until SetTouchController has been called.
		if ( mTouch == null ) {
			return;
		}

		// A touch that is flagged both touching and released, has moved more than 20 in total, and
		// has a deltaMoveVec.y of at least 0.5 fires once each, so two such touches fire twice in
		// one frame.
		System.Collections.Generic.IEnumerable<sysTouchController.TouchParam> _touchParams =
			mTouch.touchParams.Where(_touch => _touch.isTouching).Where(_touch => _touch.isRelease);
		foreach ( var _touchParam in _touchParams )
		{
			if ( _touchParam.totalMoveDist > 20.0f ) {
				if ( _touchParam.deltaMoveVec.y >= 0.5f ) {
					OnPressButton();
				}
			}
		}
	}

	private void Start() {
		if ( m_button ) {
			m_button.onClick.AddListener( OnPressButton );
		}
	}

	private void OnPressButton() {
		Debug.Log( "攻撃入力" );
		if ( onAttack == null ) {
			return;
		}

		onAttack();
	}
}
