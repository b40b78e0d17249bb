/*
 * Shows a character as an icon. It has a unit portrait loaded through the icon's resource pool and
 * a background sprite chosen by the unit's skill category. For deck-change screens it also has an
 * in-use marker and a not-owned overlay. InitIcon has no yield, so storing the data, creating a
 * pool when none was supplied and starting every load all happen as soon as it is called; the base
 * class enumerator is returned afterward. Sprite callbacks check that the icon and target image
 * still exist before applying, since loads may finish after the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static GameData;
using System.Collections;
using System.Collections.Generic;

namespace UIIcon
{
    /// <summary>
    /// 汎用的なキャラクターアイコンのベース
    /// </summary>
    public class IconUnit : UiIconBase<int, Sprite, IconUnit.IconUnitData>
    {
        #region Class(IconUnitData)

        /// <summary>
        /// Input for one unit icon; isUseAddBackground only affects the empty background used when
        /// the unit has no data.
        /// </summary>
        public class IconUnitData
        {
            public int unitId;
            public bool isUseForDeckChange;
            public bool isUsing;
            public bool isUseAddBackground;
        }


        #endregion

        #region SerializeField
        [SerializeField]
        private Image m_backImage;
        [SerializeField]
        private Image m_unitImage;
        [SerializeField]
        private Image m_maskImage;
        [SerializeField]
        private GameObject m_notHavingObj;
        [SerializeField]
        private GameObject m_usingObject;
        [SerializeField]
        private TextMeshProUGUI m_usingText;
        [SerializeField]
        private GameObject m_newIcon;
        [SerializeField]
        private CustomUButton m_button;
        #endregion

        #region Properties
        public override bool isEnablePress
        {
            get
            {
                return base.isEnablePress;
            }
        }

        public override bool isEnableLongPress
        {
            get
            {
                return base.isEnableLongPress;
            }
        }

        public override bool isEnableButton
        {
            get
            {
                return m_button ? m_button.interactable : false;
            }
        }
        /// <summary>
        /// Either set by the caller before InitIcon or created there, in which case isSelfPool is
        /// set.
        /// </summary>
        public override ResourcePool<int, Sprite> resourcePool { get; set; }
        public override IconUnitData initData
        {
            get
            {
                return base.initData;
            }
        }
        #endregion

        #region Unity methods
        #endregion

        #region other methods
        public override IEnumerator InitIcon(IconUnitData _data)
        {
            m_initData = _data;
            if (this.resourcePool == null)
            {
                this.resourcePool = new ResourcePool<int, Sprite>();
                this.isSelfPool = true;
            }

            // Portrait and background are requested separately, so either may appear first.
            InitIconSprite();
            InitBackSprite();
            UpdateUsingActive();
            UpdateNewIconActive();

            return base.InitIcon(_data);
        }
        #region Sprite
        private void InitIconSprite()
        {
            if (m_unitImage == null)
            {
                return;
            }
            m_unitImage.sprite = null;
            m_unitImage.color = Color.clear;

            // No data or an id of 0 or less leaves the portrait transparent, requests nothing and
            // hides the not-owned overlay.
            if ((m_initData == null) || (GetInitDataId() <= 0))
            {
                if (m_notHavingObj)
                {
                    m_notHavingObj.gameObject.SetActive(false);
                }

                return;
            }
            StartSetUnitSpriteOrNotHaving();
        }

        /// <summary>
        /// In deck-change mode an unowned unit shows only the not-owned overlay with no portrait
        /// request; outside that mode the portrait is loaded whether or not the unit is owned.
        /// </summary>
        private void StartSetUnitSpriteOrNotHaving()
        {
            bool isHaving = DB.IsHavingUnit(GetInitDataId());

            if (m_initData.isUseForDeckChange)
            {
                if (isHaving)
                {
                    StartSetUnitSprite();
                    SetActiveNotHavingObject(false);
                }
                else
                {
                    SetActiveNotHavingObject(true);
                }
                return;
            }

            StartSetUnitSprite();
            SetActiveNotHavingObject(false);
        }

        private void SetActiveNotHavingObject(bool _active)
        {
            {
                if (!m_notHavingObj)
                {
                    return;
                }

                m_notHavingObj.SetActive(_active);
            }
        }
        /// <summary>
        /// The portrait is found through the unit's text record: its image_id names the sprite and
        /// is also the pool key, so a record with image_id 0 or less loads nothing and the portrait
        /// stays transparent.
        /// </summary>
        private void StartSetUnitSprite()
        {
            int id = GetInitDataId();

            s_unit_text.Record unitText = StaticTextLoader.GetUnitText(id);
            if (unitText.image_id <= 0)
            {
                return;
            }

            string spriteName = GameDataWarehouse.GetUnitIconSpriteName(unitText.image_id);
            this.resourcePool.Load_Add(unitText.image_id, GameDataWarehouse.UNIT_ICON_SPRITE_PATH, spriteName);
            this.resourcePool.GetAsync(unitText.image_id, SetSpriteToItemImage);
        }

        private void SetSpriteToItemImage(Sprite _sprite)
        {
            if (!this)
            {
                return;
            }
            if (_sprite == null)
            {
                return;
            }
            if (!m_unitImage)
            {
                return;
            }

            m_unitImage.sprite = _sprite;
            m_unitImage.color = Color.white;
        }

        /// <summary>
        /// With unit data the background follows the unit's skill category, falling back to SUPPORT
        /// if the skill is not found. Without data, or with a unit id of 0 or less, an empty
        /// background is used: the lobby variant when isUseAddBackground is set and OTHER
        /// otherwise.
        /// </summary>
        private void InitBackSprite()
        {
            if (!m_backImage)
            {
                return;
            }
            if (m_initData == null)
            {
                return;
            }
            GameData.UnitData unitData = DB.GetUnitData(GetInitDataId());
            // The background stays transparent until the async sprite arrives, so no stale picture
            // shows in between.
            m_backImage.color = Color.clear;
            if (unitData == null || unitData.unitId <= 0)
            {
                StaticResourcePool.GetAsync_UnitIconBackEmptySprite(m_initData.isUseAddBackground ? GameDataWarehouse.eUnitEmptyType.FOR_LOBBY : GameDataWarehouse.eUnitEmptyType.OTHER, SetSpriteToBackImage);
                return;
            }

            GameData.UnitSkill skill = StaticTextLoader.GetUnitSkill(unitData.skillId);

            StaticResourcePool.GetAsync_UnitIconBackSprite(skill == null ? GameClass.eTypeSkillCategory.SUPPORT : skill.typeCategory, SetSpriteToBackImage);
        }

        private void SetSpriteToBackImage(Sprite _sprite)
        {
            // A false result means the component was destroyed before the load finished.
            if (!this)
            {
                return;
            }
            if (_sprite == null)
            {
                return;
            }
            if (!m_backImage)
            {
                return;
            }

            m_backImage.sprite = _sprite;
            m_backImage.color = Color.white;
        }
        #endregion
        #region Control Active
        private void UpdateUsingActive()
        {
            // The marker is visible only when the data exists, is in deck-change mode and is
            // flagged as in use.
            bool isActive = ((m_initData != null) && m_initData.isUseForDeckChange && m_initData.isUsing);
            if (!m_usingObject)
            {
                return;
            }
            // Avoids calling SetActive when nothing would change.
            if (m_usingObject.activeSelf == isActive)
            {
                return;
            }

            m_usingObject.gameObject.SetActive(isActive);
        }
        private void UpdateNewIconActive()
        {
        }

        #endregion
        #region Dispose
        public override IEnumerator DisposeIcon()
        {
            return base.DisposeIcon();
        }
        #endregion
        #region Press
        public override void PressIcon()
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
            base.PressIcon();
        }

        public override void LongPressIcon()
        {
            base.LongPressIcon();
        }
        #endregion
        #region Control Active

        public override void SetActive(bool _active)
        {
            
            base.SetActive(_active);
        }
        #endregion

        #region Control Enable

        /// <summary>
        /// Sets interactable only when it differs from the request; with no button the call is
        /// ignored and isEnableButton reads false.
        /// </summary>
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
        #region Control Mask
        /// <summary>
        /// Toggles the mask image's object directly without comparing it to its current state.
        /// </summary>
        public override void SetActiveMask(bool _active)
        {
            if (!m_maskImage)
            {
                return;
            }

            m_maskImage.gameObject.SetActive(_active);
        }
        #endregion

        /// <summary>
        /// アイコン更新. InitIconと同じ処理
        /// </summary>
        public override void UpdateIcon()
        {
            base.UpdateIcon();
        }

        /// <summary>
        /// 0 stands for no data; InitIconSprite treats ids of 0 or less as nothing to show.
        /// </summary>
        private int GetInitDataId()
        {
            if (m_initData == null)
            {
                return 0;
            }
            return m_initData.unitId;
        }

        #endregion
    }
}
