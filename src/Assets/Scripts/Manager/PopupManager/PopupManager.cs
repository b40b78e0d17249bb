/*
 * Singleton that owns the queue of open popups. Open and OpenError create a PopupQue under the
 * normal or the error parent and return a handler, and the close methods only ask matching entries
 * to close. Each frame, Update drives every live entry, drops entries that report they have ended,
 * and keeps each parent transform active only while some entry belongs to it. CreateCommonPopup
 * builds a standard dialog whose buttons close it through that same handler path before running
 * the caller's actions. DestroyAll is the only path that tears popups down immediately and empties
 * the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameDataWarehouse;

public class PopupManager : MonoBehaviour
{
    private static PopupManager mInstance;
    public static PopupManager Instance { 
        get { 
            return mInstance; 
        }
    }

    [SerializeField]
    private Transform parentTrans;
    [SerializeField]
    private Transform parentTransError;
    [SerializeField]
    private Transform parentTransAllScreen;
    /// <summary>
    /// Normal popups go under parentTrans when it is set, otherwise under the full-screen parent;
    /// SetNormalPopupParent changes this for later Open calls.
    /// </summary>
    private Transform ParentTrans
    {
        get {
            if (parentTrans != null) {
                return parentTrans;
            }
            return parentTransAllScreen;
        }
    }

    /// <summary>
    /// Entries are kept in opening order, so the last one is the newest, and the loops below walk
    /// from the end backwards.
    /// </summary>
    private List<IMangePopupQue> mPopupList = new List<IMangePopupQue>(); 

	// Use this for initialization
	void Awake () {
        // A second instance removes only this component and leaves the first as Instance;
        // DestroyImmediate on a component keeps its GameObject.
        if (mInstance != null)
        {
            DestroyImmediate(this);
            return;
        }
        mInstance = this;
	}

    public void SetNormalPopupParent(Transform _parent)
    {
        parentTrans = _parent;
    }

    /// <summary>
    /// Popupの生成
    /// </summary>
    /// <returns>Popupの制御ハンドル</returns>
    /// <typeparam name="T">PopupBase継承クラス</typeparam>
    public PopupQueHander OpenError<T>(params object[] _param)where T : PopupBase
    {
        // Error popups always go under parentTransError and are flagged true, which Update and
        // IsErrorPopup use to keep them apart from normal popups.
        var que = new PopupQue(this, this.parentTransError, typeof(T), _param, true);
        this.mPopupList.Add(que);
        return new PopupQueHander(que);
    }

    public PopupQueHander Open<T>(params object[] _param)where T : PopupBase
    {

        var que = new PopupQue(this, this.ParentTrans, typeof(T), _param, false);
        this.mPopupList.Add(que);
        return new PopupQueHander(que);
    }

    /// <summary>
    /// Requests a close on every entry that holds this popup, not only the first match; an unknown
    /// popup does nothing. The entry is removed later, in Update, once it reports that it has
    /// ended.
    /// </summary>
    public void Close(PopupBase _popup)
    {
        for (int i = mPopupList.Count - 1; i >= 0; i--) {
            if (mPopupList[i].GetPopup() == _popup) {
                mPopupList[i].RequestClose();
            }
        }
    }

    /// <summary>
    /// ポップアップメニューを全て閉じる
    /// </summary>
    public void CloseAll ()
    {

        // Only requests closes, leaving the list intact so each entry can finish closing before
        // Update removes it.
        for (int i = mPopupList.Count - 1; i >= 0; i--) {
            mPopupList[i].RequestClose();
        }
    }
	/// <summary>
    /// ポップアップメニューを全て即時削除する
	/// </summary>
	public void DestroyAll()
	{

        for (int i = mPopupList.Count - 1; i >= 0; i--)
        {
            // Skips entries whose popup or GameObject is already gone, destroys the rest at once,
            // and then clears the list whatever each entry held.
            if (mPopupList[i] != null
               && mPopupList[i].GetPopup() != null 
               && mPopupList[i].GetPopup().gameObject != null
            ){
                GameObject.DestroyImmediate(mPopupList[i].GetPopup().gameObject);
            }
        }
        mPopupList.Clear();
	}
    public void Close(PopupQueHander _handler)
    {
        var popup = _handler.GetPopup();
        Close(popup);
    }
    /// <summary>
    /// Answers for the newest entry holding the popup; returns false for null or for a popup not in
    /// the list.
    /// </summary>
    public bool IsErrorPopup(PopupBase _popup)
    {
        if (_popup == null)return false;

        for (int i = mPopupList.Count - 1; i >= 0; i--)
        {
            if (mPopupList[i].GetPopup() == _popup)
            {
                return mPopupList[i].IsErrorPopup();
            }
        }
        return false;
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        // Walking backwards lets RemoveAt drop null or ended entries without skipping the entry
        // after them.
        for (int i = mPopupList.Count - 1; i >= 0; i--)
        {
            if (mPopupList[i] == null || mPopupList[i].IsEnd ())
            {
                mPopupList.RemoveAt(i);
            }else{
                mPopupList[i].Update();
            
            }
        }
        // Each parent is active only while at least one matching entry remains; for example, with
        // only an error popup queued, parentTrans is switched off and parentTransError on.
        if (parentTrans)
        {
            bool isActive = false; 
            foreach(var poppup in mPopupList)
            {
                if(poppup.IsErrorPopup() == false)
                {
                    isActive = true;
                    break;
                }
            }
            parentTrans.gameObject.SetActive(isActive);
        }
        if (parentTransError)
        {
            bool isActive = false;
            foreach(var poppup in mPopupList)
            {
                if(poppup.IsErrorPopup() == true)
                {
                    isActive = true;
                    break;
                }
            }
            parentTransError.gameObject.SetActive(isActive);
        }

        // The full-screen parent counts only normal entries whose GetParent is that transform, so
        // it stays off while normal popups use parentTrans.
        if (parentTransAllScreen)
        {
            bool isActive = false;
            foreach (var poppup in mPopupList)
            {
                if (poppup.IsErrorPopup() == false && poppup.GetParent() == parentTransAllScreen)
                {
                    isActive = true;
                    break;
                }
            }
            parentTransAllScreen.gameObject.SetActive(isActive);
        }
    }


    public PopupQueHander GetCurrent()
    {
        // Returns null when the list is null or empty; otherwise a new handler for the newest
        // entry, whose queue is null if that entry is not a PopupQue.
        if (NullCheckUtil.IsNullOrEmpty_Collection(mPopupList))
        {
            return null;
        }
        return new PopupQueHander(mPopupList[mPopupList.Count - 1] as PopupQue);
    }

    /// <summary>
    /// 共通ポップアップを表示.
    /// </summary>
    /// <param name="_windowText">Window text.</param>
    /// <param name="buttonType">Button type.</param>
    /// <param name="okAction">Ok action.</param>
    /// <param name="cancelAction">Cancel action.</param>
    /// <param name="isError">If set to <c>true</c> is error.</param>
    /// <param name="onClosed">Actionをコール後、ポップアップ閉じた時のコールバック</param>
    public void CreateCommonPopup(
        s_window_text.Record _windowText,
        Popup_Common.eButtonType _btnType = Popup_Common.eButtonType.OkOnly,
        Action _okAction = null,
        Action _cancelAction = null,
        bool _isError = false,
        Action<bool> _onClosed = null)
    {
        // The handler starts empty so the button lambdas can capture it; it is filled by
        // OverrideQue below, so by the time a button handler runs it refers to this popup's queue
        // entry.
        var handler = new PopupQueHander();
        var popupParam = new Popup_Common.PopupCommonParam
        {
            enableWarningIcon = false,
            title = _windowText.title,
            content = _windowText.content,
            buttonType = _btnType,
            onPressOk = () =>
            {
                // The close is requested before the caller's OK action runs, so an action that
                // opens another popup queues it after this close request.
                Instance.Close(handler);

                if (_okAction != null)
                {
                    NullCheckUtil.Execute_Action(_okAction);
                }
            },
            onPressCancel = () =>
            {
                Instance.Close(handler);

                if (_cancelAction != null)
                {
                    NullCheckUtil.Execute_Action(_cancelAction);
                }
            },
            onClosed = _onClosed
        };

        // 表示
        if (_isError)
        {
            handler.OverrideQue(Instance.OpenError<Popup_Common>(popupParam));
        }
        else
        {
            handler.OverrideQue(Instance.Open<Popup_Common>(popupParam));
        }
    }
}
