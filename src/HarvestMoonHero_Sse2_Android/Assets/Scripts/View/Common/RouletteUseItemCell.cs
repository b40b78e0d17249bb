/*
 * UI cell for choosing how many of one item to use. Init stores the item data and the change
 * callback, resets the count, and sets the name and mask. It then fetches an icon prefab, which is
 * instantiated once under the icon parent and initialized in a coroutine. The add and sub buttons
 * change the count only while both active and activeInput are set. Each count change is clamped to
 * the owned amount, refreshes the texts and the toggle, and reports the new count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UIIcon;
using UnityEngine;
using UnityEngine.UI;

public class RouletteUseItemCell : MonoBehaviour
{
    [SerializeField]
    private GameObject m_mask;
    [SerializeField]
    private Toggle m_toggle;
    [SerializeField]
    private RectTransform m_iconParent;
    [SerializeField]
    private TextMeshProUGUI m_itemText;
    [SerializeField]
    private TextMeshProUGUI m_countText;
    [SerializeField]
    private TextMeshProUGUI m_countMaxText;
    [SerializeField]
    private CustomUButton m_addButton;
    [SerializeField]
    private CustomUButton m_subButton;

    private Action<int> m_onChangeCount;
    private IconItem.IconItemData m_itemData;
    private IconItem m_iconItem;
    private IEnumerator m_iconInitCoroutine;
    private int m_count;

    public int count {
        get {
            return m_count;
        }

        set {
            // Clamped to 0..maxCount; with 3 owned, setting 5 stores 3. The callback fires on
            // every set, even when the value is unchanged, including the reset in Init.
            m_count = Mathf.Clamp(value, 0, this.maxCount);

            this.UpdateCountText();
            this.UpdateMaxCountText();
            this.UpdateToggle();
            NullCheckUtil.Execute_Action(this.m_onChangeCount, m_count);
        }
    }

    /// <summary>
    /// Owned amount from the item data, 0 when none is set.
    /// </summary>
    public int maxCount {
        get {
            return (m_itemData == null) ? 0 : m_itemData.itemCount;
        }
    }

    /// <summary>
    /// Amount left after the chosen count and shown in the max text; with 5 owned and 2 chosen it
    /// shows 3.
    /// </summary>
    public int maxCountWithUsed {
        get {
            return this.maxCount - this.count;
        }
    }

    public IconItem.IconItemData itemData {
        get {
            return m_itemData;
        }
    }

    public bool activeInput { get; set; }
    public bool active { get; set; }

    private bool activeAndActiveInput {
        get {
            return this.active && this.activeInput;
        }
    }

    #region UpdateUi

    void UpdateCountText()
    {
        if (!m_countText) {
            return;
        }

        m_countText.text = this.count.ToString();
    }

    void UpdateMaxCountText()
    {
        if (!m_countMaxText) {
            return;
        }

        m_countMaxText.text = this.maxCountWithUsed.ToString();
    }

    void UpdateToggle()
    {
        if (!m_toggle) {
            return;
        }

        // The toggle only displays whether any count is chosen; Awake makes it non-interactable.
        m_toggle.isOn = this.count > 0;
    }

    void UpdateMaskActive(){

        if (!m_mask) {
            return;
        }

        // The mask covers the cell when nothing is owned; SetActive is skipped if the mask is
        // already in that state.
        bool is_active = (this.maxCount <= 0);
        if (m_mask.activeSelf == is_active) {
            return;
        }

        m_mask.SetActive(is_active);
    }

    void UpdateItemName()
    {
        if (!m_itemText) {
            return;
        }

        var record = StaticTextLoader.GetItemText((m_itemData == null) ? 0 : m_itemData.itemId);
        m_itemText.text = record.name;
    }
    #endregion //UpdateUi

    #region unity event
    void Awake()
    {
        if (m_addButton) {
            m_addButton.onClick.RemoveAllListeners();
            m_addButton.onClick.AddListener(OnPressAdd);
        }

        if (m_subButton) {
            m_subButton.onClick.RemoveAllListeners();
            m_subButton.onClick.AddListener(OnPressSub);
        }

        if (m_toggle) {
            // Detached from any group and made non-interactable, so only UpdateToggle sets its
            // state.
            m_toggle.group = null;
            m_toggle.interactable = false;
        }
    }
    #endregion

    #region public method
    public void Init(IconItem.IconItemData _data, Action<int> _onChangeCount)
    {
        m_itemData = _data;
        m_onChangeCount = _onChangeCount;

        // Setting the count through the property refreshes all count texts and fires the callback
        // with 0.
        this.count = 0;
        this.UpdateItemName();
        this.UpdateMaskActive();

        this.StartLoadAndCreateIcon();
    }
    #endregion //public method

    #region private method

    void StartLoadAndCreateIcon()
    {
        if ((m_itemData == null) || (m_itemData.itemId <= 0)) {
            return;
        }

        if (!m_iconParent) {
            return;
        }

        // StartCreateAndInitIcon runs as the load callback, so it first checks that this component
        // and the icon parent still exist.
        StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem
            , StartCreateAndInitIcon);
    }


    void StartCreateAndInitIcon(GameObject _original)
    {
        if (!this) {
            return;
        }

        if (!this.gameObject) {
            return;
        }

        if (!m_iconParent) {
            return;
        }

        // The icon is instantiated only once; later loads reuse it and only rerun its
        // initialization.
        if (m_iconItem == null) {

            GameObject instance = GameObject.Instantiate(_original, m_iconParent);
            if (!instance) {
                return;
            }

            m_iconItem = instance.GetComponent<IconItem>();
            if (!m_iconItem) {
                GameObject.Destroy(instance);
                return;
            }

            GameObjectUtil.SetActiveWhenNeeded(m_iconItem.gameObject, true);
            m_iconItem.SetEnableButton(true);
            m_iconItem.onPressIcon = this.OnPressIconItem;
            m_iconItem.SetActiveMask(false);
            m_iconItem.SetActiveCount(false);
        }

        //load
        if (m_iconInitCoroutine != null) {
            this.StopCoroutine(m_iconInitCoroutine);
            m_iconInitCoroutine = null;
        }

        m_iconInitCoroutine = this.InitIcon();
        // Coroutines cannot start on an inactive object; the enumerator is kept, and OnEnable
        // starts it later.
        if (this.gameObject.activeInHierarchy) {
            this.StartCoroutine(m_iconInitCoroutine);
        }
    }

    IEnumerator InitIcon()
    {
        if (!m_iconItem) {
            m_iconInitCoroutine = null;
            yield break;
        }

        yield return m_iconItem.InitIcon(m_itemData);

        // Clearing the field marks the load finished, so OnEnable does not start it again.
        m_iconInitCoroutine = null;
    }
    #endregion

    #region unity event
    void OnEnable()
    {
        //load
        if (m_iconInitCoroutine != null) {
            this.StartCoroutine(m_iconInitCoroutine);
        }
    }

    void OnDestroy()
    {
        if (m_iconInitCoroutine != null) {
            this.StopCoroutine(m_iconInitCoroutine);
        }

        if (m_iconItem) {
            GameObject.Destroy(m_iconItem);
            m_iconItem = null;
        }

        m_onChangeCount = null;
    }
    #endregion //unity event

    #region ui event
    void OnPressAdd()
    {
        if (!this.activeAndActiveInput) {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        this.count++;
    }

    void OnPressSub()
    {
        if (!this.activeAndActiveInput) {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        this.count--;
    }

    void OnPressIconItem(IconItem.IconItemData _data)
    {
        PopupManager.Instance.Open<Popup_ItemDetail>(m_itemData.itemId);
    }
    #endregion
}
