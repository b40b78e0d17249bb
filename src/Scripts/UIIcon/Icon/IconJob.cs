/*
 * Shows a job as an icon with a job picture, a rarity mark, a frame, a job-type mark and a
 * background tint, plus an in-use marker and a not-owned overlay for deck-change screens. InitIcon
 * stores the data, ensures a resource pool exists and runs every setup step as soon as it is
 * called, since it contains no yield and simply hands back the base class enumerator. The job
 * picture comes from the icon's own resource pool keyed by job id, while the rarity, frame and
 * type sprites come from the shared static pool. Each callback checks that the icon and its target
 * image still exist before applying a non-null sprite. Rarity and job type fall back to 1 when no
 * job data was supplied.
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
    /// 汎用的な職業アイコンのベース
    /// </summary>
    public class IconJob : UiIconBase<int, Sprite, IconJob.IconJobData>
    {
        #region Class(IconJobData)
        /// <summary>
        /// Input for one job icon; job_data supplies rarity and job type and may be left null, in
        /// which case both read as 1.
        /// </summary>
        public class IconJobData
        {
            public int jobId;
            public bool isUseForDeckChange;
            public bool isUsing;

            public JobUnitData job_data = null;
        }
        #endregion
        #region Variables
        #endregion

        #region SerializeField
        [SerializeField]
        private Image m_backImage;
        [SerializeField]
        private Image m_jobImage;
        [SerializeField]
        private Image m_maskImage;
        [SerializeField]
        private Image m_rarityImage;
        [SerializeField]
        private Image m_frameImage;
        [SerializeField]
        private Image m_typeImage;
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

        /// <summary>
        /// Background tints indexed by the job type cast to int; with no job data the type reads as
        /// 1, so the tint is the second entry, Color32(255, 216, 86, 255).
        /// </summary>
        readonly Color[] m_icon_bg_color = new Color[] {
            new Color32(255, 255, 255, 255),
            new Color32(255, 216, 86, 255),
            new Color32(255, 109, 96, 255),
            new Color32(73, 211, 113, 255),
            new Color32(101, 135, 247, 255),
            new Color32(185, 105, 255, 255)
};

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
        /// Either assigned by the caller before InitIcon or created by InitIcon itself.
        /// </summary>
        public override ResourcePool<int, Sprite> resourcePool { get; set; }

        // IconUnitDataの取得
        public override IconJobData initData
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
        public override IEnumerator InitIcon(IconJobData _data)
        {
            m_initData = _data;
            if (this.resourcePool == null)
            {
                this.resourcePool = new ResourcePool<int, Sprite>();
                this.isSelfPool = true;
            }

            // All the helpers read id, rarity and job type from m_initData, so it is assigned
            // before any of them runs.
            InitIconSprite();
            InitBackSprite();
            InitUsingText();
            UpdateUsingActive();
            UpdateNewIconActive();

            return base.InitIcon(_data);
        }
        #region Sprite
        private void InitIconSprite()
        {
            if (m_jobImage == null)
            {
                return;
            }
            m_jobImage.sprite = null;
            m_jobImage.color = Color.clear;

            // With no data or a non-positive job id, the image stays transparent, no sprites are
            // requested and the not-owned overlay is hidden.
            if ((m_initData == null) || (m_initData.jobId <= 0))
            {
                if (m_notHavingObj)
                {
                    m_notHavingObj.gameObject.SetActive(false);
                }

                return;
            }
            StartSetJobSpriteOrNotHaving();
        }

        /// <summary>
        /// In deck-change mode an unowned job gets only the not-owned overlay and no sprite
        /// requests, so its job image stays transparent from InitIconSprite; outside deck-change
        /// mode every sprite is loaded whether or not the job is owned.
        /// </summary>
        private void StartSetJobSpriteOrNotHaving()
        {
            bool isHaving = DB.IsHavingJob(GetInitDataId());

            if (m_initData.isUseForDeckChange)
            {
                if (isHaving)
                {
                    StartSetJobSprite();
                    StartSetRaritySprite();
                    StartSetFrameSprite();
                    StartSetJobTypeSprite();
                    SetActiveNotHavingObject(false);
                }
                else
                {
                    SetActiveNotHavingObject(true);
                }
            }
            else
            {
                StartSetJobSprite();
                StartSetRaritySprite();
                StartSetFrameSprite();
                StartSetJobTypeSprite();
                SetActiveNotHavingObject(false);
            }
        }

        /// <summary>
        /// Showing the not-owned overlay also hides the rarity and type marks, and hiding it shows
        /// them again.
        /// </summary>
        private void SetActiveNotHavingObject(bool _active)
        {
            {
                if (!m_notHavingObj)
                {
                    return;
                }

                m_notHavingObj.SetActive(_active);

                GameObjectUtil.SetActiveWhenNeeded(m_rarityImage.gameObject, !_active);
                GameObjectUtil.SetActiveWhenNeeded(m_typeImage.gameObject, !_active);
            }
        }
        private void StartSetJobSprite()
        {
            int id = GetInitDataId();

            string spriteName = GameDataWarehouse.GetJobIconSpriteName(id);
            // Registers the job sprite under the job id and then fetches it by the same key;
            // SetSpriteToItemImage receives the result.
            this.resourcePool.Load_Add(id, GameDataWarehouse.JOB_ICON_SPRITE_PATH, spriteName);
            this.resourcePool.GetAsync(id, SetSpriteToItemImage);
        }

        private void SetSpriteToItemImage(Sprite _sprite)
        {
            // Unity's boolean check on this turns false once the component is destroyed, which can
            // happen before the load returns.
            if (!this)
            {
                return;
            }
            if (_sprite == null)
            {
                return;
            }
            if (!m_jobImage)
            {
                return;
            }

            // The image was made transparent in InitIconSprite, so it only becomes visible once a
            // non-null sprite arrives.
            m_jobImage.sprite = _sprite;
            m_jobImage.color = Color.white;
        }

        private void StartSetRaritySprite()
        {
            
            // Rarity 1 is used when job data is missing; the callback applies the sprite only if
            // the icon and rarity image still exist.
            StaticResourcePool.GetAsync_FontSprite(GameDataWarehouse.GetRarityFontSpriteName(GetInitDataRarity()), (_sprite) =>
            {
                if (!this)
                {
                    return;
                }
                if (_sprite == null)
                {
                    return;
                }
                if (!m_rarityImage)
                {
                    return;
                }

                m_rarityImage.sprite = _sprite;
                m_rarityImage.color = Color.white;
            });
        }

        private void StartSetFrameSprite()
        {

            // The frame sprite is chosen from the same rarity value as the rarity mark, but it is
            // fetched through the static pool's job-type sprite loader.
            StaticResourcePool.GetAsync_JobTypeSprite(GameDataWarehouse.GetJobIconFrameSpriteName(GetInitDataRarity()), (_sprite) =>
            {
                if (!this)
                {
                    return;
                }
                if (_sprite == null)
                {
                    return;
                }
                if (!m_frameImage)
                {
                    return;
                }

                m_frameImage.sprite = _sprite;
                m_frameImage.color = Color.white;
            });
        }

        private void StartSetJobTypeSprite()
        {
            StaticResourcePool.GetAsync_JobTypeSprite(GameDataWarehouse.GetJobTypeSpriteName(GetInitDataJobType()), (_sprite) =>
            {
                if (!this)
                {
                    return;
                }
                if (_sprite == null)
                {
                    return;
                }
                if (!m_typeImage)
                {
                    return;
                }

                m_typeImage.sprite = _sprite;
                m_typeImage.color = Color.white;
            });

            // The background tint is set right away, while the type sprite requested above may
            // arrive later.
            m_backImage.color = m_icon_bg_color[GetInitDataJobType()];
        }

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
        }
        #endregion
        #region Message

        private void InitUsingText()
        {
            if (m_usingText)
            {
                m_usingText.text = "使用中";
            }
        }
        #endregion
        #region Control Active
        private void UpdateUsingActive()
        {
            // The in-use marker shows only in deck-change mode for a job flagged as in use; null
            // data hides it.
            bool isActive = ((m_initData != null) && m_initData.isUseForDeckChange && m_initData.isUsing);
            if (!m_usingObject)
            {
                return;
            }
            // Skips SetActive when the marker already has the wanted state.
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
        /// Without a button nothing changes, and isEnableButton then reports false.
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
        /// Toggles the mask image's object directly, without the already-in-state check used for
        /// the other markers.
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
        /// Only touches the new marker when its active state differs from the request.
        /// </summary>
        public void SetEnableFontNew(bool _enable)
        {
            if (!m_newIcon)
            {
                return;
            }
            if (m_newIcon.activeSelf == _enable)
            {
                return;
            }

            m_newIcon.SetActive(_enable);
        }

        /// <summary>
        /// Returns 0 when no data is set; InitIconSprite treats ids of 0 or less as nothing to
        /// show.
        /// </summary>
        private int GetInitDataId()
        {
            if (m_initData == null)
            {
                return 0;
            }
            return m_initData.jobId;
        }

        private int GetInitDataRarity()
        {
            if (m_initData == null || m_initData.job_data == null)
            {
                return 1;
            }
            return m_initData.job_data.rarity;
        }

        private int GetInitDataJobType()
        {
            if (m_initData == null || m_initData.job_data == null)
            {
                return 1;
            }
            return ((int)(m_initData.job_data.jobType));
        }
        #endregion


    }
}
