/*
 * Tracks touches from Unity's Input in four fixed slots. Each slot is a TouchParam that moves from
 * None through Begin, Touch or Move, and Release to End. Each Update first advances every scanned
 * slot against the current Input touches, then puts each newly Began touch into the first slot
 * that is not touching, so a new touch stays in Begin until the next Update. Lookup methods find
 * slots by finger id or by the slot's unique id and return copies, or a default TouchParam when
 * nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ベースのタッチ情報の収集をするクラス
/// OnMouseButton等を使わずにInput仕様のタッチやマウスの状態を管理
/// 複数のタッチ入力取得をしつつ、各状態変化や2本指のピンチ入力を取る
/// </summary>
public class sysTouchController {
	//----------------------
	// アクセス用struct
	//----------------------
	public struct TouchParam {
		// @brief フェーズ
		enum Phase {
			None = 0,
			Begin,
			Touch,
			Move,
			Release,
			End,
		};

		// @brief 移動判定距離
		private const float ENABLE_MOVE_DIST = 10f;

		// ユニークなID
		private uint m_uniqueId;

		//----------------------
		// 座標
		private Vector2 m_startScrPos;		// タッチ開始時
		private Vector2 m_preScrPos;		// 前のフレームのタッチ位置
		private Vector2 m_curScrPos;		// 今のフレームのタッチ位置
											//----------------------
											// 距離
		private float m_totalMoveDist;		// タッチ始点からの移動距離
		private Vector2 m_totalMoveVec;		// タッチ始点からのベクトル
		private float m_deltaMoveDist;		// タッチ1フレーム移動距離
		private Vector2 m_deltaMoveVec;		// タッチ1フレームベクトル
		private float m_elapse;

		private int m_fingerId;
		private Phase m_phase;
		public TouchParam(int fId) : this(999, fId) {
		}

		public TouchParam(uint uid, int fId) {
			m_uniqueId = uid;
			m_phase = Phase.None;
			m_elapse = 0f;
			m_startScrPos = m_preScrPos = m_curScrPos = Vector2.zero;
			m_totalMoveDist = m_deltaMoveDist = 0f;
			m_totalMoveVec = m_deltaMoveVec = Vector2.zero;
			m_fingerId = fId;
		}

		// @brief ユニークID
		public uint uniqueId {
			get { return m_uniqueId; }
		}

		// @brief タッチ開始位置
		public Vector2 startPos {
			get { return m_startScrPos; }
		}

		// @brief 現在位置
		public Vector2 currentPos {
			get { return m_curScrPos; }
		}

		// @brief タッチ開始位置から現在位置の距離
		public float totalMoveDist {
			get { return m_totalMoveDist; }
		}

		// @brief タッチ開始位置から現在位置のベクトル
		public Vector2 totalMoveVec {
			get { return m_totalMoveVec; }
		}

		// @brief 1フレーム分の移動した距離
		public float deltaMoveDist {
			get { return m_deltaMoveDist; }
		}

		// @brief 1フレーム分の移動した距離のベクトル
		public Vector2 deltaMoveVec {
			get { return m_deltaMoveVec; }
		}
		
		public int fingerId{
			get { return m_fingerId; }
		}

		//----------------------
		// タッチ状態

		// beginはタッチし始めた瞬間しか取れない
		public bool isBegin{
			get { return m_phase == Phase.Begin; }
		}

		public bool isTouch{
			get { return m_phase == Phase.Touch; }
		}


		public bool isMove{
			get { return m_phase == Phase.Move; }
		}

		public bool isRelease{
			get { return m_phase == Phase.Release; }
		}

		// @brief 消さない
		public bool isTouching{
			// Counts Release as touching, so a released slot is still counted by activeTouchCount
			// and is not reused for one more Update.
			get { return m_phase == Phase.Begin ||
						 m_phase == Phase.Touch ||
						 m_phase == Phase.Move ||
						 m_phase == Phase.Release; }
		}

		public bool isNoTouch{
			get { return !isTouching; }
		}

		// @brief pinch操作 タッチ判定
		public bool isPinchTouching{
			// Unlike isTouching, this leaves out Release, so a lifted finger drops out of the
			// pinch at once.
			get { return m_phase == Phase.Begin ||
						 m_phase == Phase.Touch ||
						 m_phase == Phase.Move; }
		}
		

		// @brief タッチ開始時の処理
		public void Begin(int fId, Vector2 startScrPos){
			m_phase = Phase.Begin;
			m_fingerId = fId;
			m_startScrPos = m_preScrPos = m_curScrPos = startScrPos;
			m_totalMoveDist = m_deltaMoveDist = 0f;
			m_totalMoveVec = m_deltaMoveVec = Vector2.zero;
			m_elapse = 0f;
		}

		// @brief 更新
		public void Update(float elapse){
			// Slots in None or End are idle and wait for Begin.
			if(m_phase == Phase.None || m_phase == Phase.End){
				return;
			}
			if (m_fingerId == -1) {
				return;
			}
			m_elapse += elapse;
			// Defaults to Ended so that a finger Input no longer reports is released. If the id
			// appears more than once, the last match wins.
			TouchPhase touchPhase = TouchPhase.Ended;
			Vector2 updatePos = Vector2.zero;
			// 処理してる fingerId 全てチェックする必要がある！ uniqueIdinじゃないと駄目かもだが
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch inputData = Input.GetTouch(i);
				if (inputData.fingerId == m_fingerId) {
					updatePos = inputData.position;
					touchPhase = inputData.phase;
				}
			}
			
			// タッチ座標更新
			_UpdateTouchPos(ref updatePos);
			// Begin goes to Release when the touch has ended, to Move when it is beyond
			// ENABLE_MOVE_DIST from the start point, and otherwise to Touch. Touch may go to
			// Release or Move, and Move only to Release. For example, a finger 12 units from its
			// start point leaves Touch for Move.
			switch(m_phase){
				case Phase.Begin:
					// タッチ終了判定
					if(_IsTouchRelease(touchPhase)) {
						m_phase = Phase.Release;
					}
					else if(m_totalMoveDist > ENABLE_MOVE_DIST) {
						m_phase = Phase.Move;
					} else {
						m_phase = Phase.Touch;
					}
					break;

				case Phase.Touch:
					// タッチ終了判定
					if(_IsTouchRelease(touchPhase)) {
						m_phase = Phase.Release;
					} else if(m_totalMoveDist > ENABLE_MOVE_DIST) {
						m_phase = Phase.Move;
					}
					break;

				case Phase.Move:
					// タッチ終了判定
					if(_IsTouchRelease(touchPhase)) {
						m_phase = Phase.Release;
					}
					break;

				case Phase.Release:
					// 強制的にNOタッチへ
					m_fingerId = -1;
					// Release lasts one Update. Then the finger id is cleared, so lookups by
					// finger id no longer match this slot and the slot is free for a new touch.
					m_phase = Phase.End;
					break;


			}
		}


		// @breif タッチ位置の更新
		private void _UpdateTouchPos(ref Vector2 curPos){
			// 座標更新
			m_preScrPos = m_curScrPos;
			m_curScrPos = curPos;

			// 差分データ更新
			m_totalMoveVec = m_curScrPos - m_startScrPos;
			// Total values are measured from the start point, and delta values from the previous
			// Update's position.
			m_deltaMoveVec = m_curScrPos - m_preScrPos;
			m_deltaMoveDist = m_deltaMoveVec.magnitude;
			m_totalMoveDist = m_totalMoveVec.magnitude;
		}

		// @brief タッチリリース判定
		private bool _IsTouchRelease(TouchPhase phase){
			return phase == TouchPhase.Canceled ||
					phase == TouchPhase.Ended;
		}

		// @brief プロパティのリセット
		public void Reset(){
			m_phase = Phase.None;
			m_elapse = 0f;
			m_startScrPos = m_preScrPos = m_curScrPos = Vector2.zero;
			m_totalMoveDist = m_deltaMoveDist = 0f;
			m_totalMoveVec = m_deltaMoveVec = Vector2.zero;
			m_fingerId = -1;
		}

		// @brief 開始位置を現在位置にして、移動距離・ベクトルを初期化
		public void ResetLength() {
			// Keeps the phase and finger and moves only the start point, so later Move checks
			// measure from here.
			m_startScrPos = m_preScrPos = m_curScrPos;
			m_totalMoveDist = m_deltaMoveDist = 0f;
			m_totalMoveVec = m_deltaMoveVec = Vector2.zero;
		}
	}


	// @brief TouchParamを保持する配列
	private TouchParam[] m_touches = {
		new TouchParam(1, INVALID_FINGER_ID),
		new TouchParam(2, INVALID_FINGER_ID),
		new TouchParam(3, INVALID_FINGER_ID),
		new TouchParam(4, INVALID_FINGER_ID),
	};

	/// <summary>
	/// Every loop scans only slot indices below this value.
	/// </summary>
	private int m_maxTouchNum = 1;

	protected const int INVALID_FINGER_ID = -1;

	private const int TOUCH_COUNT_MAX = 4;
	//----------------------
	// constructor
	public sysTouchController() : this(TOUCH_COUNT_MAX) {}

	public sysTouchController(int maxTouch) {
		m_maxTouchNum = maxTouch;
	}

	//----------------------
	// プロパティ

	// @brief 現在のタッチ情報を返す ピンチイン等されたときはイテレータ先の情報が返る
	public TouchParam activeTouch{
		get {
			for(int i = 0; i < m_maxTouchNum; ++i) {
				if(m_touches[i].isTouching) {
					return m_touches[i];
				}
			}
			// A default TouchParam has phase None, finger id 0 and unique id 0.
			return new TouchParam();	// 動かしていないので変な値
		}
	}

	// @brief 現在タッチしているfingerの数
	public int activeTouchCount{
		get {
			int cnt = 0;
			for(int i = 0; i < m_maxTouchNum; ++i) {
				if(m_touches[i].isTouching) {
					++cnt;
				}
			}
			return cnt;
		}
	}

	// @brief 配列の返し
	public TouchParam[] touchParams{
		// Returns the array itself, not a copy, so callers can change slots in place.
		get { return m_touches; }
	}

	protected int maxTouchNum {
		get { return m_maxTouchNum; }
	}

	//----------------------
	// 修飾関数

	// @breif 更新
	public virtual void Update () {
		// Uses the fixed time step as the per-call elapsed time, whatever the actual frame time.
		float elapse = Time.fixedDeltaTime;
		for(int i = 0; i < m_maxTouchNum; ++i){
			m_touches[i].Update(elapse);
		}
		for (int i = 0, input_num = Input.touchCount; i < input_num; ++i) {
			Touch tc = Input.GetTouch(i);
			// A Began touch that finds no free slot is not tracked.
			if(tc.phase == TouchPhase.Began){
				for (int j=0; j<m_maxTouchNum; ++j) {
					// 未使用の配列を探す
					if (m_touches[j].isNoTouch) {
						// タッチ感知
						m_touches[j].Begin(tc.fingerId, tc.position);
						break;
					}
				}
			}
		}
	}


	//---------------------------
	// 追加

	// @param 指定した指の最初のタッチパラメータを返す
	public TouchParam GetTouchFirstParam(int fId) {
		// INVALID_FINGER_ID is rejected first because idle slots hold that id.
		if ( fId == INVALID_FINGER_ID ) return new TouchParam();

		for(int i = 0; i < m_maxTouchNum; ++i) {
			// Matches regardless of phase. Ended and reset slots carry INVALID_FINGER_ID, so they
			// do not match a real finger.
			if( m_touches[i].fingerId == fId ) {
				return m_touches[i];
			}
		}
		return new TouchParam();
	}

	// @param 指定した指のタッチパラメータ全て
	public TouchParam[] GetTouchParams(int fId) {
		if ( fId == INVALID_FINGER_ID ) {
			return new TouchParam[0];
		}

		// Collects every slot with this finger id, in slot order. When none match it returns an
		// empty array, never null.
		List<TouchParam> paramList = new List<TouchParam>();
		for(int i = 0; i < m_maxTouchNum; ++i) {
			if( m_touches[i].fingerId == fId ) {
				paramList.Add(m_touches[i]);
			}
		}
		if ( paramList.Count > 0 ) {
			return paramList.ToArray();
		}
		return new TouchParam[0];
	}

	// @param 指定した指のタッチ中パラメータ
	public TouchParam GetActiveTouchParam(int fId) {
		if ( fId == INVALID_FINGER_ID ) return new TouchParam();

		for(int i = 0; i < m_maxTouchNum; ++i) {
			// Skips slots that are not touching, so only a slot in Begin, Touch, Move or Release
			// is returned.
			if( !m_touches[i].isTouching )continue;
			if( m_touches[i].fingerId == fId ) {
				return m_touches[i];
			}
		}
		return new TouchParam();
	}


	/// <summary>
	/// Unique ids are set at construction (1 to 4 for the slots) and no method changes them, so a
	/// slot keeps its id across touches.
	/// </summary>
	public TouchParam GetTouchFirstParamByUId(uint uid) {
		for(int i = 0; i < m_maxTouchNum; ++i) {
			if( m_touches[i].uniqueId == uid ) {
				return m_touches[i];
			}
		}
		return new TouchParam();
	}

	public TouchParam[] GetTouchParamsByUId(uint uid) {
		List<TouchParam> paramList = new List<TouchParam>();
		for(int i = 0; i < m_maxTouchNum; ++i) {
			if( m_touches[i].uniqueId == uid ) {
				paramList.Add(m_touches[i]);
			}
		}
		if ( paramList.Count > 0 ) {
			return paramList.ToArray();
		}
		return new TouchParam[0];
	}

	public TouchParam GetActiveTouchParamByUId(uint uid) {
		for(int i = 0; i < m_maxTouchNum; ++i) {
			if( !m_touches[i].isTouching )continue;
			if( m_touches[i].uniqueId == uid ) {
				return m_touches[i];
			}
		}
		return new TouchParam();
	}


	//-------------------------
	// 他

	// リセット
	public virtual void Reset(){
		// Returns each scanned slot to None with finger id -1, so every one of them is free for
		// new touches.
		for(int i = 0; i < m_maxTouchNum; ++i){
			m_touches[i].Reset();
		}
	}
}
