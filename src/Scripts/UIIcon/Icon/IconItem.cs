/*
 * Shows a single item as an icon. Given an item id and count, it looks up the item and its text
 * record and fills the count label as "x" plus the count. It shows a required-level label only for
 * map-category items tied to a stage, and it loads the item sprite asynchronously through a
 * resource pool. InitIcon is an iterator, so none of this setup runs until the caller enumerates
 * it, and it finishes by yielding the base class initialisation. The sprite callback applies the
 * result only if the icon still shows the same item, because a later InitIcon may have replaced
 * the data while the load was pending.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameData;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace UIIcon
{
    /// <summary>
    /// 汎用的なアイテムアイコンのベース
    /// カウントはTMproのTextMeshProUGUIでつけているため、TextMeshProUGUIが設定されていない場合はアクティブOFFを行わない。
    /// </summary>
    public class IconItem : UiIconBase<int, Sprite, IconItem.IconItemData>
    {
        #region Class(IconItemData)
        public class IconItemData
        {
            public int itemId { get; set; }
            public int itemCount { get; set; }
        }
        #endregion


        #region SerializeField
        [SerializeField]
        private Image m_itemImage;
        [SerializeField]
        private TextMeshProUGUI m_countText;
        [SerializeField]
        private CustomUButton m_button;
        [SerializeField]
        private GameObject m_mask;
        [SerializeField]
        private TextMeshProUGUI m_treasureHunt_Rank;
        #endregion

        #region Unity methods
        private void Awake()
        {
        }
        #endregion

        #region other methods
        public override bool isEnableButton
        {
            get
            {
                return m_button       ? m_button.interactable : false;
            }
        }
        public override IEnumerator InitIcon(IconItemData _data)
        {
            m_initData = _data;
            // When no pool was supplied, the icon creates its own and marks it as self-owned
            // through isSelfPool.
            if (this.resourcePool == null)
            {
                this.resourcePool = new ResourcePool<int, Sprite>();
                this.isSelfPool = true;
            }

            GameData.ItemData item = DB.GetItemData(_data.itemId);
            s_item_text.Record itemText = StaticTextLoader.GetItemText(_data.itemId);

            InitTreasureLevel(item, itemText);

            if (m_countText)
            {
                // For a count of 3 the label reads "x3".
                m_countText.text = m_initData == null ? string.Empty : "x" + m_initData.itemCount;
            }

            InitIconSprite(itemText);

            yield return base.InitIcon(_data);
        }

        public override void PressIcon()
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
            base.PressIcon();
        }

        public void SetActiveCount(bool _active)
        {
            if (!m_countText)
            {
                return;
            }
            GameObjectUtil.SetActiveWhenNeeded(m_countText.gameObject, _active);
        }
        #region Private
        /// <summary>
        /// The level label is shown only for items with a positive id in the Map category whose
        /// stage lookup succeeds; if that lookup finds no stage, the label keeps whatever text and
        /// visibility it had before.
        /// </summary>
        private void InitTreasureLevel(GameData.ItemData _item, s_item_text.Record _itemText)
        {
            if (!m_treasureHunt_Rank)
            {
                return;
            }

            if (_item != null
                && _item.itemId > 0
                && _item.category == GameClass.eItemCategory.Map)
            {
                GameData.StageData useStageData = DB.FindUseItemStage(_item.itemId);
                if (useStageData == null)
                {
                    return;
                }
                m_treasureHunt_Rank.text = string.Format(StaticTextLoader.GetCommonText("StageNeedLevel"), useStageData.needLevel);
                GameObjectUtil.SetActiveWhenNeeded(m_treasureHunt_Rank.gameObject, true);
            }
            else
            {
                GameObjectUtil.SetActiveWhenNeeded(m_treasureHunt_Rank.gameObject, false);
            }
        }

        private void InitIconSprite(s_item_text.Record _itemText)
        {
            if (m_itemImage == null)
            {
                return;
            }
            // Clearing the sprite and making the image transparent first means an item with no
            // text record or no positive image id shows an empty slot instead of a previous item's
            // picture.
            m_itemImage.sprite  = null;
            m_itemImage.color   = Color.clear;

            if (_itemText == null)
            {
                return;
            }

            if (_itemText.image_id <= 0)
            {
                return;
            }

            // スプライトのロード
            int item_id = _itemText.id;
            string spriteName = GameDataWarehouse.GetItemIconSpriteName(_itemText.image_id);
            // The pool entry is keyed by the item id, and the same key is used to fetch it back.
            this.resourcePool.Load_Add(m_initData.itemId, GameDataWarehouse.ITEM_SPRITE_PATH, spriteName);
            this.resourcePool.GetAsync(m_initData.itemId, (_spr) =>
            {
                SetSpriteToItemImage(_spr, item_id);
            });
        }

        void SetSpriteToItemImage(Sprite _sprite, int _item_id)
        {
            // Unity's boolean check on this is false once the component is destroyed, which can
            // happen before the async load calls back.
            if (!this)
            {
                return;
            }

            if (_sprite == null)
            {
                return;
            }
            if (!m_itemImage)
            {
                return;
            }
            // Drops the sprite if the icon was disposed (data cleared) or re-initialised with a
            // different item since the load began.
            if (initData == null
            ||  _item_id != initData.itemId)
            {
                return;
            }

            m_itemImage.sprite  = _sprite;
            m_itemImage.color   = Color.white;            
        }

        #endregion
        #region Dispose
        /// <summary>
        /// Clears the image reference and the data before the base disposal, so a sprite load still
        /// in flight finds no image or null data and is dropped.
        /// </summary>
        public override IEnumerator DisposeIcon()
        {
            if (m_itemImage)
            {
                m_itemImage = null;
            }
            m_initData = null;

            yield return base.DisposeIcon();
        }
        #endregion
        #region Control Enable
        public override void SetEnableButton(bool _enable)
        {
            if (!m_button)
            {
                return;
            }

            if (m_button.interactable == _enable)
            {
                return;
            }
            m_button.interactable = _enable;
        }
        #endregion
        #region Control Active
        public override void SetActiveMask(bool _active)
        {
            if (!m_mask)
            {
                return;
            }

            GameObjectUtil.SetActiveWhenNeeded(m_mask, _active);
        }
        #endregion
        #endregion


        #region not implementd Unity methods
        /// <summary>
        /// 毎Update
        /// </summary>
        private void Update()
        {
        }

        void OnDisable()
        {
        }
        void OnEnable()
        {
        }

        #endregion
    }
}
