/*
 * Base for popups run by PopupManager: subclasses override the virtual lifecycle hooks, while this
 * class plays the Animator's Open and Close states and fires a one-shot callback when the played
 * state ends. AnimationOpen or AnimationClose stores that callback, and Update polls the
 * normalized time of layer 0 to run it; with no Animator the callback runs at once. PopupStart
 * registers the back button and OnPopupCloseBegin removes it, so overrides should call the base
 * versions. The popup's queue state is read through a delegate that SetGetStateFunc supplies from
 * outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBase : BackButtonBaseComponent
{
    /// <summary>
    /// Looks up the Animator on first use and caches it; when none is attached it logs an error on
    /// each access and returns null, which the animation methods treat as having no animation.
    /// </summary>
    protected Animator animator {
        get{
            if (mAnimator == null) {
                mAnimator = GetComponent<Animator>();
            }
            if (mAnimator == null) {
               Debug.LogError("Animatorが見つかりません。");
            }
            return mAnimator;
        }
    }
    private Animator mAnimator ;
    /// <summary>
    /// One-shot callback for the animation in progress; it is cleared after it runs or by
    /// RemoveOnEndAction, and replaced if a new animation starts before the old one ends.
    /// </summary>
    private Action OnEndAnimation;
    /// <summary>
    /// Set right after Play so the next Update skips its end check, since the state info can still
    /// describe the previous state until the Animator has updated.
    /// </summary>
    private bool mSkipAnimationCheck;
    private Coroutine animationCol;

    private Func<PopupQue.eState> mGetPopupState;

    /// <summary>
    /// バックボタン無効かどうか(チュートリアル中のみ機能).
    /// </summary>
    private bool m_is_backbtn_ignore_tutorial = false;

    public void SetGetStateFunc(Func<PopupQue.eState> _getPopupState) {
        mGetPopupState = _getPopupState;
    }
    public virtual void PopupAwake (){}
    public virtual IEnumerator Load(params object[] _param) {
        yield break;
    }

    public void RemoveOnEndAction(){
        OnEndAnimation = null;
    }

    public void AnimationOpen(Action _OnEnd) {
        OnEndAnimation = _OnEnd;
        if (animator == null) {
            ExecuteOnEndAnimation();
            return ;
        }
        mSkipAnimationCheck = true;
        // Plays the Open state on layer 0 from normalized time 0, so a repeated call restarts it
        // from the beginning.
        animator.Play("Open",0,0);

    }

    public virtual void PopupStart (){
        AddBackButton(m_is_backbtn_ignore_tutorial);
    }

    public virtual void PopupUpdate(){}

    public virtual void OnPopupOpenBegin(){}
    public virtual void OnPopupOpenEnd() { }

    public void AnimationClose(Action _OnEnd) {
        OnEndAnimation = _OnEnd;
        if (animator == null) {
            ExecuteOnEndAnimation();
            return;
        }
        mSkipAnimationCheck = true;
        animator.Play("Close", 0, 0f);
    }

    private void ExecuteOnEndAnimation() {
        if (OnEndAnimation == null) {
            return;
        }
        OnEndAnimation();
        OnEndAnimation = null;
    }

    /// <summary>
    /// Runs the end callback once the current layer-0 state reaches normalized time 1 or more, for
    /// example on the frame a 0.3 s clip finishes; it does nothing while no callback is pending.
    /// </summary>
    protected virtual void Update() {
        if (mSkipAnimationCheck) {
            mSkipAnimationCheck = false;
            return;
        }
        if (animator == null) {
            return;
        }
        if (OnEndAnimation == null) {
            return;
        }
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
            ExecuteOnEndAnimation();
        }
    }

    public virtual void OnPopupCloseBegin()
    {
        RemoveBackButton();
    }
    public virtual void OnPopupCloseEnd(){}

    protected override bool BackButtonInputEnable()
    {
        return base.BackButtonInputEnable();
    }

    /// <summary>
    /// The back button asks the manager to close this popup rather than destroying it directly.
    /// </summary>
    protected override bool OnPushBackButton()
    {
        PopupManager.Instance.Close(this);
        return true;
    }

    public virtual IEnumerator Dispose() {
        yield break;
    }

    /// <summary>
    /// Returns None until SetGetStateFunc has supplied a state source.
    /// </summary>
    public PopupQue.eState GetState()
    {
        if (mGetPopupState == null) {
            return PopupQue.eState.None;
        }
        return mGetPopupState();
    }
}
