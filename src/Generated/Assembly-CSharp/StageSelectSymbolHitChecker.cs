/*
 * Turns touches into taps on 2D stage symbols. It is a plain class, so its owner must call Update
 * every frame after setting mainCamera, touchController and cb_shouldStopTap. Each frame the
 * active touch is mapped to world space, and Physics2D.OverlapPoint looks for a collider with a
 * StageSymbolTapReceiver. A touch start reports that symbol through cb_onTapBegin. A release that
 * moved less than MOVE_DIST calls its OnPress and then cb_onTap.
 */
using UnityEngine;

public class StageSelectSymbolHitChecker
{
    public System.Func<bool> cb_shouldStopTap;

    /// <summary>
    /// A release with a totalMoveDist of 39.9 still counts as a tap; 40 or more is treated as a
    /// drag and ignored.
    /// </summary>
    private readonly float MOVE_DIST = 40.0f;

    /// <summary> タッチコントローラ(実態は寿命管理していない) </summary>
    public sysTouchController touchController { get; set; }
    /// <summary> タップしたときに実行するアクション </summary>
    public System.Action<StageSymbolTapReceiver> cb_onTap { get; set; }
    /// <summary> タップはじめにアクション </summary>
    public System.Action<StageSymbolTapReceiver> cb_onTapBegin { get; set; }
    /// <summary> メインカメラ(実態は寿命管理していない) </summary>
    public Camera mainCamera { get; set; }

    public void Update()
    {
        if (mainCamera == null)
        {
            return;
        }

        if (IsStopTap())
        {
            return;
        }

        if (touchController == null)
        {
            return;
        }

        sysTouchController.TouchParam activeTouch = touchController.activeTouch;
        // Release is checked first, so a touch flagged as both begin and release in one frame is
        // handled only as a release.
        if (activeTouch.isRelease)
        {
            OnRelease(activeTouch);
        }
        else if (activeTouch.isBegin)
        {
            OnBegin(activeTouch);
        }
    }

    /// <summary> タッチ離したとき </summary>
    private void OnRelease(sysTouchController.TouchParam _activeTouch)
    {
        if (_activeTouch.totalMoveDist >= MOVE_DIST)
        {
            return;
        }

        StageSymbolTapReceiver hittedSymbol = GetTapSymbol(_activeTouch);

        if (hittedSymbol == null)
        {
            return;
        }

        hittedSymbol.OnPress();

        NullCheckUtil.Execute_Action(cb_onTap, hittedSymbol);
    }

    /// <summary> タッチ開始時 </summary>
    private void OnBegin(sysTouchController.TouchParam _activeTouch)
    {
        StageSymbolTapReceiver hittedSymbol = GetTapSymbol(_activeTouch);

        if (hittedSymbol == null)
        {
            return;
        }

        NullCheckUtil.Execute_Action(cb_onTapBegin, hittedSymbol);
    }

    /// <summary> タッチ地点にあるコライダーからシンボルの取得を試みる </summary>
    /// <returns> 取得成功した場合はシンボル、失敗した場合はnull </returns>
    private StageSymbolTapReceiver GetTapSymbol(sysTouchController.TouchParam _activeTouch)
    {
        // タッチ位置にあるコライダーをみて、シンボルを取得する
        Vector2 touchPosInWorld = mainCamera.ScreenToWorldPoint(_activeTouch.currentPos);
        // Assigning to a Vector2 drops z. Only the single returned collider is checked, so if it
        // lacks a StageSymbolTapReceiver the result is null.
        var hittedCollider = Physics2D.OverlapPoint(touchPosInWorld);
        if (hittedCollider == null)
        {
            return null;
        }
        var hittedSymbol = hittedCollider.GetComponent<StageSymbolTapReceiver>();
        return hittedSymbol;
    }

    /// <summary>
    /// タップを停止させる状態かどうか？
    /// 何かしらの演出中など
    /// </summary>
    private bool IsStopTap()
    {
        // With no callback assigned, taps stay blocked; cb_shouldStopTap must be set for any tap
        // to register.
        if (null == cb_shouldStopTap)
        {
            return true;
        }

        bool result = false;
        NullCheckUtil.Execute_Func(cb_shouldStopTap, out result);

        return result;
    }
}
