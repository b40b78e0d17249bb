/*
 * Adds two-finger pinch detection to the base touch tracker. Each Update first lets the base class
 * advance its slots, then updates the pinch when at least two slots are touching, or clears it
 * otherwise. The pinch follows two stored finger ids. When either one stops being a pinch touch,
 * the first two pinch-touching slots are taken instead and the pinch restarts at Begin. The
 * distance between the two fingers gives a per-call change and an accumulated change.
 */
using UnityEngine;

public class appTouchController : sysTouchController {
    // @brief ピンチ状態
    enum PinchPhase {
        None = 0,
        Begin,
        Stay,
        Move,
        End,
    }

    private const int PINCH_FINGER_NUM = 2;

    private const float ENABLE_PINCH_MOVE_WHEEL = 0.01f;
    private const float ENABLE_PINCH_MOVE_DIST = 10f;

    private PinchPhase m_pinchPhase;
    private int[] m_pinchFingerIds = new int[]{INVALID_FINGER_ID, INVALID_FINGER_ID};

    private float m_pinchLengthPre;
    private float m_pinchLength;
    private float m_pinchTotalLength;
    private float m_pinchDeltaLength;
    private bool m_isResetDisablePinch;

    public appTouchController() : this(false) {}

    //--------------
    // constructor
    public appTouchController(bool isResetDisablePinch) {
        // When true, a pinch that restarts after being in Move also moves the start point of each
        // pinch-touching slot to its current position.
        m_isResetDisablePinch = isResetDisablePinch;
    }
    
    // @brief プロパティ
    public bool isPinch{
        get { return m_pinchPhase == PinchPhase.Begin ||
                     m_pinchPhase == PinchPhase.Stay ||
                     m_pinchPhase == PinchPhase.Move; }
    }

    // 変化量(方向はなし)
    public float pinchLength{
        get { return m_pinchLength; }
    }

    // 変化量(方向あり::大きい方が+)
    public float pinchTotalLength{
        get { return m_pinchTotalLength; }
    }

    // 変化量(方向あり::大きい方が+)
    public float pinchDeltaLength{
        get { return m_pinchDeltaLength; }
    }

    //-------------
    // メソッド

    // @brief 更新
    public override void Update(){
        base.Update();
        // 2本指の判定
        if(activeTouchCount >= PINCH_FINGER_NUM) {
            // m_pinchPhase is assigned only after UpdatePinch returns, so inside UpdatePinch the
            // field still holds the previous call's phase.
            m_pinchPhase = UpdatePinch();
        } else {
            ResetPinch();
        }
    }

    // @brief 内部処理
    private PinchPhase UpdatePinch() {
        PinchPhase result = PinchPhase.End;

        Vector2[] vecs = {Vector2.zero, Vector2.zero};
        bool is_continue = true;
        for(int i = 0; i < PINCH_FINGER_NUM; ++i){
            // GetTouchFirstParam returns a copy. For an unknown id or INVALID_FINGER_ID it returns
            // a default TouchParam with phase None, which forces re-acquisition, as happens on the
            // first pinch frame.
            TouchParam param = GetTouchFirstParam(m_pinchFingerIds[i]);
            if(param.isPinchTouching){
                vecs[i] = param.currentPos;
            } else {
                is_continue = false;
                break;
            }
        }
        // ピンチ判定継続が駄目でやり直し
        if(!is_continue){
			// Zeroing here makes m_pinchLengthPre 0 for a restarted pinch.
			m_pinchLength = 0f;
            TouchParam[] paramArray = this.touchParams;
            int index = 0;
            for(int i = 0; i < maxTouchNum; ++i){
                // ピンチ判定をしたい方の指を見つけにいく
                if(paramArray[i].isPinchTouching){
                    vecs[index] = paramArray[i].currentPos;
                    m_pinchFingerIds[index] = paramArray[i].fingerId;
                    ++index;
                    // ピンチに処理したのでbreak
                    if(index >= vecs.Length){
                        break;
                    }
                }
            }
        }

        m_pinchLengthPre = m_pinchLength;
        m_pinchLength = Mathf.Abs(Vector2.Distance(vecs[0], vecs[1]));

        // 動いてないので始まりに戻す
        if(!is_continue){
            //ベクトル比較のresultじゃなくてタッチ判定が先
            result = PinchPhase.Begin;
            m_pinchDeltaLength = 0f;
            m_pinchTotalLength = 0f;

            // 無効であった場合に移動量・距離を0にする
            if(m_isResetDisablePinch && m_pinchPhase == PinchPhase.Move) {
                TouchParam[] paramArray = this.touchParams;
                for(int i = 0; i < maxTouchNum; ++i) {
                    // ピンチ判定をしたい方の指を見つけにいく
                    if(paramArray[i].isPinchTouching) {
                        // touchParams returns the stored array, so this call changes the
                        // controller's own slots rather than copies.
                        paramArray[i].ResetLength();
                    }
                }
            }

        } else {
            // 移動してる
            m_pinchDeltaLength = m_pinchLength - m_pinchLengthPre;
            m_pinchTotalLength += m_pinchDeltaLength;
            result = PinchPhase.Move;
            // 問次的なピンチに対応
            if(Mathf.Abs(m_pinchDeltaLength) < ENABLE_PINCH_MOVE_DIST){
                if(m_pinchPhase == PinchPhase.Begin){
                    result = PinchPhase.Stay;
                }
            }            
        }


        return result;
    }

	// @brief ピンチ情報のリセット
	private void ResetPinch() {
		m_pinchFingerIds[0] = INVALID_FINGER_ID;
		m_pinchFingerIds[1] = INVALID_FINGER_ID;
		m_pinchLengthPre = 0f;
		m_pinchLength = 0f;
		m_pinchTotalLength = 0f;
		m_pinchDeltaLength = 0f;
		m_pinchPhase = PinchPhase.None;
	}

	// @brief リセット時
	public override void Reset(){
		base.Reset();
		ResetPinch();
	}
}
