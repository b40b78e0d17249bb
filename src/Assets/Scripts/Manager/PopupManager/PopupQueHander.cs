/*
 * Lightweight handle around one PopupQue that callers keep in order to reach the popup, its state
 * and its update flag, and that compares equal by the queue it wraps.
 */
using UnityEngine;

public class PopupQueHander : System.IEquatable<PopupQueHander>
{
    /// <summary>
    /// Null until a queue is given. GetPopup and GetIsEnableUpdate need it set, while GetState and
    /// GetHashCode treat null as None and 0.
    /// </summary>
    private PopupQue que;

    public PopupQueHander (PopupQue _que)
    {
        que = _que;
    }

    public PopupQueHander()
    {
    }

    public PopupQueHander(PopupQueHander _handler)
    {
        OverrideQue(_handler);
    }
    public void OverrideQue(PopupQue _que){
        SetQue (_que);
    }
    public void SetQue(PopupQue _que)
    {
        que = _que;
    }

    public void OverrideQue(PopupQueHander _handler)
    {
        que = _handler.que;
    }

    public PopupBase GetPopup ()
    {
        return que.GetPopup();
    }

    public bool GetIsEnableUpdate() {
        return que.IsEnableUpdate();
    }

    public TPopup GetPopup<TPopup>() where TPopup : PopupBase
    {
        return GetPopup() as TPopup;
    }

    public bool Equals (PopupQueHander _hander)
    {
        return Equals((object)_hander);
    }
    public override bool Equals (object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        var s = obj as PopupQueHander;
        // Two handlers are equal when they wrap the same queue object, and this includes two empty
        // handlers.
        return s != null && this.que == s.que;
    }
    public override int GetHashCode ()
    {
        return que == null ? 0 : que.GetHashCode ();
    }

    public PopupQue.eState GetState ()
    {
        return que == null ? PopupQue.eState.None : que.GetState ();
    }
}
