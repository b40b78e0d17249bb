/*
 * Drives a popup where the player picks how many of a battle item to use and sees the effect
 * before confirming. Load reads a UseItemDataParam from its first argument and wires the buttons.
 * It asks the param's checker for the usable maximum, then fills the name, description, icon, held
 * count and before-and-after preview. The UseCount setter is the single path that refreshes the
 * count text, the add and subtract button states and the preview, so Load and the stepper buttons
 * both change the count through it. OK hands the selected count to the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using GameClass;
using static GameData;

public class Popup_UseBattleItem : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI m_title;
	
	[SerializeField]
	private TextMeshProUGUI m_itemNameText;
	
	[SerializeField]
	private TextMeshProUGUI m_contentText;
	
	[SerializeField]
	private CustomUButton m_okButton;

    [SerializeField]
    private CustomUButton m_cancelButton;

    // アイテムアイコン
    [SerializeField]
    private Image m_iconImage;
    
    // アイテム所持数
    [SerializeField]
    private TextMeshProUGUI m_itemCountText;
    [SerializeField]
    private GameObject m_itemCountObj;

    // 加算ボタン
    [SerializeField]
    private CustomUButton m_addButton;
    // 加算ボタンのマスク
    [SerializeField]
    private GameObject m_addButtonMask;

    // 減算ボタン
    [SerializeField]
    private CustomUButton m_subButton;
    // 減算ボタンのマスク
    [SerializeField]
    private GameObject m_subButtonMask;

    // 使用数
    [SerializeField]
    private GameObject m_useCountObj;
    [SerializeField]
    private TextMeshProUGUI m_useCountText;

    // 使用結果の表示
    [SerializeField]
    private GameObject m_resultValueObj;
    [SerializeField]
    private TextMeshProUGUI m_resultValueTitle;
    [SerializeField]
    private TextMeshProUGUI m_fromToResultText;

    // バトル装備ステータス最大HP
	[SerializeField]
	private TextMeshProUGUI m_maxHpText;

    // バトル装備ステータス最大盾数
	[SerializeField]
	private TextMeshProUGUI m_maxShieldText;

    /// <summary>
    /// Arguments passed to Load as its first parameter. onPressOk receives the count selected when
    /// OK is pressed, and preUseChecker supplies the maximum usable count, max HP and shield, and
    /// the preview values.
    /// </summary>
    public class UseItemDataParam
    {
        public UIIcon.IconItem.IconItemData iconItemData;
        public System.Action<int> onPressOk;
        public System.Action onPressCancel;
        public IUseBattleItemCheck preUseChecker;

        public UseItemDataParam(UIIcon.IconItem.IconItemData _iconItemData, System.Action<int> _onPressOk, System.Action _onPressCancel, IUseBattleItemCheck _preUseChecker)
        {
            this.iconItemData = _iconItemData;
            this.onPressOk = _onPressOk;
            this.onPressCancel = _onPressCancel;
            this.preUseChecker = _preUseChecker;
        }
    }

    private UseItemDataParam m_param;
    private int m_useCount = 0;
    /// <summary>
    /// Looked up in Load only after the initial UseCount assignment, so a preview computed by that
    /// assignment on a first load sees null and shows 0 → 0.
    /// </summary>
    private GameData.ItemData m_itemData;

    /// <summary>
    /// Assigning through this property rather than m_useCount is what keeps the count text, button
    /// states and preview in sync.
    /// </summary>
    public int UseCount
    {
        get
        {
            return m_useCount;
        }
        set
        {
            m_useCount = value;
           
            OnChangeUseCount();
        }
    }
    /// <summary>
    /// Returns 0 when no param or icon data is present, and Load treats 0 as having no icon to
    /// fetch.
    /// </summary>
    private int ItemId
    {
        get
        {
            if(m_param == null)
            {
                return 0;
            }

            if(m_param.iconItemData == null)
            {
                return 0;
            }
            
            return m_param.iconItemData.itemId;
        }
    }
    private int ItemCount
    {
        get
        {
            if(m_param == null)
            {
                return 0;
            }
            
            if(m_param.iconItemData == null)
            {
                return 0;
            }
            
            return m_param.iconItemData.itemCount;
        }       
    }

    /// <summary>
    /// Lowest selectable count is 1 when at least one use is allowed, otherwise 0, so an unusable
    /// item holds the count at 0. With MaxCount 3 the range is 1 to 3.
    /// </summary>
    private int MinCount
    {
        get
        {
            return MaxCount <= 0 ? 0 : 1;
        }
    }

    /// <summary>
    /// Set only in Load from the checker. Without a checker it keeps its previous value, which is 0
    /// on a first load.
    /// </summary>
    private int m_maxUseCount = 0;
    private int MaxCount 
    {
        get 
        {
            return m_maxUseCount;
        }
    }

    public override IEnumerator Load(params object[] _param)
    {   
        // If no UseItemDataParam is obtained, loading stops before any button or text is set.
        m_param = NullCheckUtil.GetDataFromObjectArray<UseItemDataParam>(_param, 0);
        if(m_param == null)
        {
            yield break;
        }
        
        // ボタン系の設定
        SetButtons();

        // 現在のHPMP設定
        if(m_param.preUseChecker != null)
        {
            m_maxUseCount = m_param.preUseChecker == null ? 0 : m_param.preUseChecker.Safe_ItemCount_MaxUse(ItemId);
        }
        // The setter runs OnChangeUseCount, which sets the button states. Its preview depends on
        // m_itemData, which is read further down, so the preview is recomputed at the end of Load.
        UseCount = MinCount;
        SetMaxTexts();

        if (m_title)
        {
            m_title.text = StaticTextLoader.GetCommonText("Popup_UseBattleItem_Title");
        }
        
        // アイテム情報
        s_item_text.Record itemText = StaticTextLoader.GetItemText(ItemId);
        m_itemData = DB.GetItemData(ItemId);

        // アイテム名
        if(m_itemNameText)
        {
            m_itemNameText.text = itemText.name;
        }
        
        // アイテム説明
        if(m_contentText)
        {
            m_contentText.text = itemText.description;
        }
        
        if (m_iconImage)
        {
            // The icon stays transparent until the sprite arrives asynchronously, and
            // SetSpriteToImage then makes it white. An item id of 0 never requests a sprite, so
            // the icon stays hidden.
            m_iconImage.color = Color.clear;

            if (ItemId > 0)
            {
                int iconId = itemText.image_id;
                StaticResourcePool.GetAsync_ItemSprite(iconId, SetSpriteToImage);
            }
        }

        // 所持アイテム数
        if(m_itemCountText)
        {
            m_itemCountText.text = ItemCount.ToString();
        }

        // 所持アイテム数のActive
        if(m_itemCountObj)
        {
            // The held-count display is shown only when at least one is held.
            GameObjectUtil.SetActiveWhenNeeded(m_itemCountObj, ItemCount > 0);
        }

        // These run after m_itemData is loaded, and the last call replaces the preview produced by
        // the UseCount assignment above.
        UpdateActiveUseCountObj(m_itemData);
        UpdateActiveUseResultObj(m_itemData);
        UpdateResultTitle(m_itemData);
        UpdateResultValue(m_itemData, UseCount);
    }

    /// <summary>
    /// Callback for the async sprite load, which can finish after the popup is destroyed. Unity's
    /// overloaded null comparison on this and gameObject catches that case before the image is
    /// touched.
    /// </summary>
    private void SetSpriteToImage(Sprite _itemSprite)
    {
        if(this == null)
        {
            return;
        }

        if(gameObject == null)
        {
            return;
        }

        if(!m_iconImage)
        {
            return;
        }

        m_iconImage.sprite = _itemSprite;
        m_iconImage.color = Color.white;
    }

    private void SetButtons()
    {
        // Listeners are cleared before adding, so loading a reused popup again does not stack
        // duplicate handlers. A button whose callback is null keeps whatever listeners it already
        // had.
        if(m_param.onPressOk != null && m_okButton)
        {
            m_okButton.onClick.RemoveAllListeners();
            System.Action soundAction = () => {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
                // Reads UseCount at click time, so the callback gets the count the player last
                // selected.
                m_param.onPressOk.Invoke(UseCount);
            };
            m_okButton.onClick.AddListener(soundAction.Invoke);
        }

        if(m_param.onPressCancel != null && m_cancelButton)
        {
            m_cancelButton.onClick.RemoveAllListeners();
            System.Action soundAction = () => {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
            };
            // Cancel calls the caller's callback first and plays its sound second, the reverse of
            // OK's order.
            m_cancelButton.onClick.AddListener(() => {
                m_param.onPressCancel.Invoke();
            });
            m_cancelButton.onClick.AddListener(soundAction.Invoke);
        }

        if(m_addButton)
        {
            m_addButton.onClick.RemoveAllListeners();
            m_addButton.onClick.AddListener(OnPressAddCount);
        }

        if(m_subButton)
        {
            m_subButton.onClick.RemoveAllListeners();
            m_subButton.onClick.AddListener(OnPressSubCount);
        }
    }

    /// <summary>
    /// Shows the checker's maximum HP and shield. It is called right after the maximum use count is
    /// read.
    /// </summary>
    private void SetMaxTexts()
    {
        if(m_maxHpText)
        {
            m_maxHpText.text = m_param.preUseChecker.Safe_MaxHp().ToString();
        }

        if(m_maxShieldText)
        {
            m_maxShieldText.text = m_param.preUseChecker.Safe_MaxShield().ToString();
        }
    }

    private void UpdateActiveUseCountObj(GameData.ItemData _itemData)
    {
        if(m_useCountObj)
        {
            // The stepper appears only with a checker, more than one selectable count, and a heal
            // or shield-heal item. For example, MaxCount 1 gives MinCount 1, so the stepper is
            // hidden.
            bool isActive = m_param.preUseChecker != null
                && MinCount < MaxCount
                && _itemData != null && (_itemData.useCategory == eItemUseCategory.BattleAndFieldHeal || _itemData.useCategory == eItemUseCategory.BattleAndFieldShieldHeal);
            m_useCountObj.SetActive(isActive);
        }
    }

    private void UpdateActiveUseResultObj(GameData.ItemData _itemData)
    {
        if(m_resultValueObj)
        {
            // This uses the same checker and category test as the stepper but omits the range
            // check, so a single-use heal still shows its preview.
            bool isActive = m_param.preUseChecker != null
                && _itemData != null && (_itemData.useCategory == eItemUseCategory.BattleAndFieldHeal || _itemData.useCategory == eItemUseCategory.BattleAndFieldShieldHeal);
            GameObjectUtil.SetActiveWhenNeeded(m_resultValueObj, isActive);
        }
    }

    private void UpdateResultTitle(GameData.ItemData _itemData)
    {
        // Other categories, or no item data, leave the title empty.
        string title = string.Empty;
        if(_itemData != null)
        {
            if(_itemData.useCategory == eItemUseCategory.BattleAndFieldHeal)
            {
                title = "残りNP";
            }
            else if(_itemData.useCategory == eItemUseCategory.BattleAndFieldShieldHeal)
            {
                title = "残り盾数";
            }
        }

        if(m_resultValueTitle)
        {
            m_resultValueTitle.text = title;
        }
    }

    private void UpdateResultValue(GameData.ItemData _itemData, int _useCount)
    {
        // Both values stay 0 unless the checker fills them, so an unsupported item or a missing
        // checker shows 0 → 0.
        int beforeValue = 0;
        int afterValue = 0;
        if(_itemData != null)
        {
            if(_itemData.useCategory == eItemUseCategory.BattleAndFieldHeal)
            {
                if(m_param != null && m_param.preUseChecker != null)
                {
                    m_param.preUseChecker.Safe_GetPreResult_UseHealItem(
                        ItemId,
                        _useCount,
                        out beforeValue,
                        out afterValue
                    );
                }
            }
            else if(_itemData.useCategory == eItemUseCategory.BattleAndFieldShieldHeal)
            {
                if(m_param != null && m_param.preUseChecker != null)
                {
                    m_param.preUseChecker.Safe_GetPreResult_UseShieldHealItem(
                        ItemId,
                        _useCount,
                        out beforeValue,
                        out afterValue
                    );
                }
            }
        }
        
        // A before value of 40 and an after value of 70 render as "40 → 70".
        string format =  "{0} → {1}";
        if(m_fromToResultText)
        {
            m_fromToResultText.text = string.Format(format, beforeValue, afterValue);
        }
    }

    private void OnChangeUseCount()
    {
        if(m_useCountText)
        {
            m_useCountText.text = m_useCount.ToString();
        }

        // Add is enabled while the count is below the maximum, and subtract while it is above the
        // minimum. Each mask shows exactly when its button is disabled. With MaxCount 3 and
        // UseCount 3, add is disabled and its mask is shown.
        bool addIsAlive = UseCount < MaxCount;
        bool subIsAlive = UseCount > MinCount;

        if(m_addButton)
        {
            m_addButton.interactable = addIsAlive;
        }

        if(m_addButtonMask)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_addButtonMask, !addIsAlive);
        }

        if(m_subButton)
        {
            m_subButton.interactable = subIsAlive;
        }

        if(m_subButtonMask)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_subButtonMask, !subIsAlive);
        }

        // Recomputes the preview for the new count on every change.
        UpdateResultValue(m_itemData, UseCount);
    }

    private void OnPressAddCount()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        
        AddCount();
    }

    private void OnPressSubCount()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        
        SubCount();   
    }

    private void AddCount()
    {
        // Clamp keeps the count within MinCount and MaxCount. When MaxCount is 0, both bounds are
        // 0 and the count stays 0.
        UseCount = Mathf.Clamp(UseCount + 1, MinCount, MaxCount);
    }

    private void SubCount()
    {
        // Same clamp as AddCount, so pressing subtract at the minimum leaves the count unchanged.
        UseCount = Mathf.Clamp(UseCount - 1, MinCount, MaxCount);
    }

    /// <summary>
    /// Drops the icon's sprite reference when the popup is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if(!m_iconImage)
        {
            return;
        }

        m_iconImage.sprite = null;
    }
}
