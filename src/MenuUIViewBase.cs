/*
 * Base behaviour for a slide-in menu panel: it opens and closes by playing named Animator states,
 * shows a child mask button on open, and registers with the back-button system while open.
 * Subclasses call InitializeButtonDictionary with an enum type so that buttons and their "Notice"
 * badges are keyed by the enum's integer values; SetActiveNotice only finds badges after that has
 * run. Each frame Update advances the touch controller and, while input is active and the open
 * state is playing, checks for a rightward flick. The activeInput flag gates both flick handling
 * and the back button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuUIViewBase : BackButtonBaseComponent
{
    //MEMO.メニューのルートをタップすることで閉じることを防ぐ用
    

	protected Animator m_animator;
    protected CustomUButton m_mask_button;

    #region Button
    protected Dictionary<int, CustomUButton> m_button_dictionary = new Dictionary<int, CustomUButton>();
    #endregion

    #region Notice
    protected Dictionary<int, GameObject> m_notice_dictionary = new Dictionary<int, GameObject>();
    #endregion

    //スワイプを扱うために必要
    protected sysTouchController m_touch_controller = new sysTouchController();
    //MEMO.入力を受け付けるかどうか
    protected Boolean m_activeInput = true;
    #region MonoBehaviour
    /// <summary>
    /// Looks up the Animator on this GameObject once and caches it; stays null if none exists, so
    /// every caller null-checks.
    /// </summary>
    protected virtual Animator GetAnimator()
    {
        if(m_animator == null)
        {
            m_animator = GetComponent<Animator>();
        }
        return m_animator;
    }

    /// <summary>
    /// Looks for a child named "Mask" and caches the CustomUButton found on it or beneath it; if
    /// none is found, the search repeats on each call.
    /// </summary>
    protected virtual CustomUButton GetMaskButton()
    {
        if(m_mask_button == null)
        {
            Transform mask_T = transform.Find("Mask");
            if (mask_T != null)
            {
                m_mask_button = mask_T.FindComponentChildrenWithSelf<CustomUButton>(true);
            }
        }
        return m_mask_button;
    }
    #endregion

    protected virtual void PlayPressSound()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    /// <summary>
    /// Plays the open state from its start on layer 0, which Update relies on to allow flicks.
    /// </summary>
    public virtual void Open()
    {
        AddBackButton(false);

        if(GetMaskButton() != null)
        {
            GetMaskButton().gameObject.SetActive(true);
        }
        if(GetAnimator() != null)
        {
            GetAnimator().Play("UI_Menu_Open", 0, 0);
        }
    }

    /// <summary>
    /// Leaves the mask's active state unchanged.
    /// </summary>
    public virtual void Close()
    {
        RemoveBackButton();

        if(GetAnimator() != null)
        {
            GetAnimator().Play("UI_Menu_Close", 0, 0);
        }
    }

    public virtual Boolean activeInput
    {
        get
        {
            return m_activeInput;
        }
        set
        {
            m_activeInput = value;
        }
    }

    /// <summary>
    /// Each child whose name parses as a value of enum T has its button stored under that value's
    /// integer, e.g. a child named after a member equal to 3 goes to key 3. Children without a
    /// button or with unparsable names are skipped.
    /// </summary>
    protected virtual void InitializeButtonDictionary<T>(Transform buttons_parent)where T : struct
    {
        if (buttons_parent == null)
        {
            Debug.LogError("メニューの初期化に失敗しました。ボタンの親オブジェクトがNULLです。");
            return;
        }
        System.Array keys = null;
        Boolean isSuccess = EnumUtil.TryGetValues<T>(out keys);
        if (!isSuccess || keys == null)
        {
            Debug.LogError("メニューの初期化に失敗しました。キーがenumで無い可能性があります。");
            return;
        }
        Int32 childCount = buttons_parent.childCount;
        for (Int32 i = 0; i < childCount; i++)
        {
            Transform child = buttons_parent.GetChild(i);
            if (child == null)
            {
                continue;
            }
            CustomUButton btn = child.FindComponentChildrenWithSelf<CustomUButton>(true);
			if(btn == null){
				continue;
			}

            T key;
            key = default(T);
            isSuccess = EnumUtil.TryParse(child.name, out key);
            if(!isSuccess){
                Debug.Log("キーのパースに失敗");
                continue;
            }

            Int32 int_key = 0;
            if (!ConvertKey(key, out int_key))
            {
                continue;
            }

            try
            {
                int_key = Convert.ToInt32(key);
            }
            catch(Exception e)
            {
                Debug.LogError(e.ToString());
                Debug.LogError("ボタン辞書のキー変換に失敗");
                continue;
            }
            // A repeated key replaces the earlier button, so the last matching child wins.
            Boolean isExsitsKey = m_button_dictionary.ContainsKey(int_key);
            if (isExsitsKey)
            {
                m_button_dictionary[int_key] = btn;
            }
            else 
            {
                m_button_dictionary.Add(int_key,btn);
            }

            //Noticeも探しに行く
            Transform notice_t = btn.transform.Find("Notice");
            if (notice_t != null)
            {
                m_notice_dictionary.AddOrUpdateDictionary(int_key, notice_t.gameObject);
            }
        }
    }

    protected virtual void Update()
    {
        // Runs even when input is inactive, so touch deltas stay current.
        m_touch_controller.Update();

        if(activeInput)
        {
             
            if (GetAnimator() != null)
            {
                // No flick is checked during the close animation or any other state.
                if (GetAnimator().GetCurrentAnimatorStateInfo(0).IsName("UI_Menu_Open"))//open状態の時だけフリック出来る様に
                {
                    CheckFlickClose();
                }
            }
        }
    }

    protected virtual void CheckFlickClose()
    {
        if (ConditionForButtonPressUtil.CanCommonPress(transform) == false)
        {
            return;
        }

        // Only a rightward move of the first touch longer than the threshold counts; resetting
        // afterwards stops the same swipe firing again on the next frame.
        if (m_touch_controller.GetActiveTouchParam(0).deltaMoveVec.x > GameDataWarehouse.MENU_FLICK_LENGTH)
        {
            OnFlickRight();
            m_touch_controller.Reset();
        }
    }

    /// <summary>
    /// Empty hook for subclasses to react to the flick.
    /// </summary>
    protected virtual void OnFlickRight()
    {

    }

    protected override Boolean BackButtonInputEnable()
    {
        // Turning off activeInput also disables the back button.
        if (activeInput == false)
        {
            return false;
        }
        return base.BackButtonInputEnable();
    }

    #region Notice
    protected virtual void SetActiveNotice<T>(T _key,Boolean _active)where T : struct
    {
        Int32 int_key = 0;
        if (!ConvertKey(_key, out int_key))
        {
            return;
        }
        GameObject target = m_notice_dictionary.GetDataFromDictionary(int_key);
        // The UnityEngine.Object bool conversion also treats a destroyed object as missing.
        if (!(bool)target)
        {
            return;
        }
        target.SetActiveWhenNeeded(_active);
    }

    /// <summary>
    /// Returns false and leaves the result at 0 if the key cannot convert to Int32, logging the
    /// exception.
    /// </summary>
    Boolean ConvertKey<T>(T _key,out Int32 _convertedKey)where T : struct{
        Boolean isError = false;
        _convertedKey = 0;
        try
        {
            _convertedKey = Convert.ToInt32(_key);
        }
        catch (Exception e)
        {
            isError = true;
            Debug.LogError(e.ToString());
            Debug.LogError("ボタン辞書のキー変換に失敗");
        }
        return !isError;
    }
    #endregion
}
