/*
 * Drives the roulette screen's view. ChangeUIView picks one of four notice states, each setting
 * the item button, the two notice objects and the start-tap animator. Screen and item presses are
 * forwarded to the onPressScreen and onPressItem callbacks, and the lock methods toggle those
 * inputs. ChangeUnit loads a unit icon into the enemy image asynchronously. The back button is
 * registered while the object is enabled and acts as an item press when the item button is
 * interactable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RouletteViewUI : BackButtonBaseComponent
{
    /// <summary>
    /// Each value maps to one private ChangeNotice method through ChangeUIView.
    /// </summary>
    public enum eViewKey
    {
        None,
        StartTap,
        WaitStopTap,
        Stopping,
    }

    //----- params -----
    public Action onPressScreen = null;
    /// <summary>
    /// Invoked by OnPressItem after its sound effect, and also reached through the back button.
    /// </summary>
    public Action onPressItem = null;
    //----- field -----
    [SerializeField]
    private Button m_screen_button = null;
    [SerializeField]
    private UnityEngine.EventSystems.EventTrigger m_screen_trigger = null;
    [SerializeField]
    private Button m_item_button = null;

    [SerializeField]
    private Animator m_start_tap_animator = null;
    [SerializeField]
    private GameObject m_wait_stop_notice = null;
    [SerializeField]
    private GameObject m_stopping_notice = null;
    [SerializeField]
    private Image m_enemy_image = null;
    [SerializeField]
    private GameObject m_successedObject = null;
    [SerializeField]
    private GameObject m_rollViewUIObject = null;

    //===== public =====
    /// <summary>
    /// 敵イメージ表示切替
    /// </summary>
    /// <param name="_active"></param>
    public void SetActiveEnemy(bool _active)
    {
        if (!m_enemy_image) return;
        m_enemy_image.gameObject.SetActive(_active);
    }
    /// <summary>
    /// ロールUI表示切替
    /// </summary>
    /// <param name="_active"></param>
    public void SetActiveRollView(bool _active)
    {
        if (!m_rollViewUIObject) return;
        GameObjectUtil.SetActiveWhenNeeded(m_rollViewUIObject, _active);
    }
    /// <summary>
    /// ユニットイメージ設定
    /// </summary>
    /// <param name="_bread_id"></param>
    public void ChangeUnit(int _bread_id, bool _having)
    {
        // The sprite arrives later through the callback, so the image reference is checked again
        // inside it before assigning.
        StaticResourcePool.GetAsync_UnitIconSprite(_bread_id, (_sprite) =>
                {
                    if (m_enemy_image == null) return;

                    m_enemy_image.sprite = _sprite;
                });

        // The success marker is shown only when _having is true, independently of when the sprite
        // finishes loading.
        GameObjectUtil.SetActiveWhenNeeded(m_successedObject, _having);
    }

    /// <summary>
    /// スクリーンボタンとアイテムボタンの入力制御
    /// </summary>
    /// <param name="_is_lock"></param>
    public void SetLockAllInput(bool _is_lock)
    {
        // Both inputs receive the same value, so screen and item input always end up in the same
        // state after this call.
        SetLockScreenButton(_is_lock);
        SetLockItemButton(_is_lock);
    }
    /// <summary>
    /// スクリーンボタン入力制御
    /// </summary>
    /// <param name="_is_lock"></param>
    public void SetLockScreenButton(bool _is_lock)
    {
        if (m_screen_button)
        {
            // The value is applied directly: true makes the button interactable and false disables
            // it.
            m_screen_button.interactable = _is_lock;
        }
        if (m_screen_trigger)
        {
            // The event trigger is switched together with the button so pointer events on the
            // screen follow the same state.
            m_screen_trigger.enabled = _is_lock;
        }
    }
    /// <summary>
    /// アイテムボタン入力制御
    /// </summary>
    /// <param name="_is_lock"></param>
    public void SetLockItemButton(bool _is_lock)
    {
        if (m_item_button)
        {
            m_item_button.interactable = _is_lock;
        }
    }
    /// <summary>
    /// アイテムボタンを押したとき
    /// </summary>
    public void OnPressItem()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        // The sound effect plays before the callback is invoked.
        NullCheckUtil.Execute_Action(onPressItem);
    }
    /// <summary>
    /// スクリーンボタンを押したとき
    /// </summary>
    public void OnPressScreen()
    {
        NullCheckUtil.Execute_Action(onPressScreen);
    }
    /// <summary>
    /// Values outside the four listed cases fall through the switch and change nothing.
    /// </summary>
    public void ChangeUIView(eViewKey _key)
    {
        switch (_key)
        {
            case eViewKey.StartTap: ChangeNotice_StartTop(); break;
            case eViewKey.WaitStopTap: ChangeNotice_WaitStopTap(); break;
            case eViewKey.Stopping: ChangeNotice_Stopping(); break;
            case eViewKey.None: ChangeNotice_None(); break;
        }
    }

    //==============================
    //===== private method
    /// <summary>
    /// Startに下のTap!アニメーション
    /// </summary>
    private void ChangeNotice_StartTop()
    {
        // it is more pretty for item button to be interaractable through to idle state
        if (m_item_button) m_item_button.interactable = true;

        if (m_wait_stop_notice) m_wait_stop_notice.gameObject.SetActive(false);
        if (m_stopping_notice) m_stopping_notice.gameObject.SetActive(false);
        if (m_start_tap_animator)
        {
            // Rebind resets the animator before "Start" plays from normalized time 0, so the tap
            // animation restarts from its beginning on every call.
            m_start_tap_animator.Rebind();
            m_start_tap_animator.Play("Start", 0, 0f);
        }
    }
    /// <summary>
    /// 停止タップ待ち表示
    /// </summary>
    private void ChangeNotice_WaitStopTap()
    {
        // Of the four states, only StartTap leaves the item button interactable.
        if (m_item_button) m_item_button.interactable = false;
        
        if (m_wait_stop_notice) m_wait_stop_notice.gameObject.SetActive(true);
        if (m_stopping_notice) m_stopping_notice.gameObject.SetActive(false);
        if (m_start_tap_animator)
        {
            // The start-tap animator returns to "Idle" from its beginning while the wait-stop
            // notice is shown.
            m_start_tap_animator.Play("Idle", 0, 0f);
        }
    }
    /// <summary>
    /// 停止中表示
    /// </summary>
    private void ChangeNotice_Stopping()
    {
        if (m_item_button) m_item_button.interactable = false;

        if (m_wait_stop_notice) m_wait_stop_notice.gameObject.SetActive(false);
        if (m_stopping_notice) m_stopping_notice.gameObject.SetActive(true);
        if (m_start_tap_animator)
        {
            m_start_tap_animator.Play("Idle", 0, 0f);
        }
    }
    /// <summary>
    /// アイドル時（下のボタン類なし）
    /// </summary>
    private void ChangeNotice_None()
    {
        // With both notices hidden and the item button disabled, no input prompts remain on
        // screen.
        if (m_item_button) m_item_button.interactable = false;

        if (m_wait_stop_notice) m_wait_stop_notice.gameObject.SetActive(false);
        if (m_stopping_notice) m_stopping_notice.gameObject.SetActive(false);
        if (m_start_tap_animator)
        {
            m_start_tap_animator.Play("Idle", 0, 0f);
        }
    }
    private void OpenItemWindow()
    {
    }
    //=======
    // Unity methods
    //=======
    void OnDisable()
    {
        // Removal here pairs with AddBackButton in OnEnable, so the back button is registered only
        // while this view is enabled.
        RemoveBackButton();
    }

    void OnEnable()
    {
        AddBackButton(false);
    }

    //=======
    // Back button
    //=======
    protected override bool OnPushBackButton()
    {
        // A back press acts as an item press only while the item button is interactable, and the
        // method returns false in every case.
        if(m_item_button.interactable) OnPressItem();

        return false;
    }
}
