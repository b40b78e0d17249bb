/*
 * Presents a newly obtained unit and lets the player share a screenshot of it. Load takes the
 * asset data and a callback, fills the unit's texts, loads its sprite asynchronously and sets up
 * the share button with the current share-bonus state. Sharing moves m_eState from Standby to
 * Share and swaps the visible objects to the share layout. It then captures the full screen in
 * memory, restores the layout and opens a bonus or no-bonus SNS share popup, whose callback
 * returns the state to Standby. The stored callback runs once the close animation has finished.
 */
using System.Collections;
using GameClass;
using static GameData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_UnitGet : PopupBase
{
    // ユニットImg
    [SerializeField]
    private Image m_imgUnit;

    // ユニット名
    [SerializeField]
    private TextMeshProUGUI m_txtUnitName;

    // ユニット紹介
    [SerializeField]
    private TextMeshProUGUI m_txtUnitDesc;

    [SerializeField]
    private TextMeshProUGUI m_txtCorrection;

    // ユニットスキル名
    [SerializeField]
    private TextMeshProUGUI m_txtskillName;

    // ユニットスキル説明
    [SerializeField]
    private TextMeshProUGUI m_txtskillDesc;

    // 描画用画像カメラ
    [SerializeField]
    private CaptureScreen m_CaptureScreen;

    // シェアオブジェ
    [SerializeField]
    private GameObject mObjShareBtn;
    [SerializeField]
    private GameObject mObjShare;
    [SerializeField]
    private ShareButton mShareBtn;

    [SerializeField]
    private GameObject mObjOkBtn;
    [SerializeField]
    private GameObject mObjUnitGetTitle;

    /// <summary>
    /// This name is joined to LocalSaveData.CacheDataPath to build the path handed to the share
    /// popup.
    /// </summary>
    private static readonly string CAPURE_FILE_NAME = "CaptureShareResult.png";
    /// <summary>
    /// The component is added on the first share and reused on later shares.
    /// </summary>
    private CaptureFullScreen m_captureFullScreen;

    private enum eState
    {
        Standby,
        Share,
    }

    private eState m_eState;
    /// <summary>
    /// The value is read again on every access, so Load, the capture callback and the share popup's
    /// return each see the current bonus state.
    /// </summary>
    private bool IsBonus
    {
        get { return DB.GetTimeBonusIsEnable(eTimeType.Share); }
    }

    private UserData.AssetData mAssetData;
    private System.Action m_Action;
    private GameData.UnitData m_unitData;

    public override IEnumerator Load(params object[] _param)
    {
        mAssetData = NullCheckUtil.GetDataFromObjectArray<UserData.AssetData>(_param, 0);
        m_Action = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);
        // The asset's id is the key used to look up the unit data.
        m_unitData = DB.GetUnitData(mAssetData.id);

        // 画像を読み込むまで非表示
        m_imgUnit.enabled = false;
        // The lambda checks the image for null because the sprite may arrive after the popup has
        // been destroyed.
        StaticResourcePool.GetAsync_UnitSprite(m_unitData.unitId, (Sprite _asset) =>
        {
            if (null == m_imgUnit)
            {
                return;
            }

            m_imgUnit.sprite = _asset;
            m_imgUnit.enabled = true;
        });

        // 名前
        s_unit_text.Record unitText = StaticTextLoader.GetUnitText(m_unitData.unitId);
        m_txtUnitName.text = unitText.name;
        // 紹介文
        m_txtUnitDesc.text = unitText.description;
        // スキル名
        GameData.UnitSkill skill = StaticTextLoader.GetUnitSkill(m_unitData.skillId);
        // Without a skill record, the skill texts are left untouched and keep what the prefab
        // holds.
        if (skill != null)
        {
            m_txtskillName.text = skill.name;
            m_txtskillDesc.text = skill.description;
        }

        SetCorrectionText(m_unitData);

        // The share button gets OnPressSnsShare as its handler and the bonus flag to pick its
        // look.
        mShareBtn.Init(OnPressSnsShare, IsBonus);

        return base.Load(_param);
    }

    private void SetCorrectionText(GameData.UnitData _unitData)
    {
        if(null == m_txtCorrection)
        {
            return;
        }

        if (_unitData == null)
        {
            m_txtCorrection.text = string.Empty;
            return;
        }

        eUnitCorrectionType type = UnitDataUtil.GetUnitCorrectionType(_unitData);
        if (type == eUnitCorrectionType.None)
        {
            m_txtCorrection.text = string.Empty;
            return;
        }

        string format = StaticTextLoader.GetUnitCorrectionText(type);
        float correctionValue = UnitDataUtil.GetUnitCorrectionValue(_unitData , type);

        m_txtCorrection.text = string.Format(format , correctionValue);
    }

    public override void OnPopupCloseEnd()
    {
        if (m_Action != null)
        {
            NullCheckUtil.Execute_Action(m_Action);
        }
        base.OnPopupCloseEnd();
    }

    public void OnPressClose()
    {
        // Close is ignored while a share is in progress, so the popup stays open under the capture
        // and share popup.
        if (m_eState != eState.Standby)
        {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        PopupManager.Instance.Close(this);
    }

    public void OnPressSnsShare()
    {
        if (m_eState != eState.Standby)
        {
            return;
        }

        m_eState = eState.Share;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        
        // The share button, OK button and title are hidden and the share-only object is shown, so
        // the capture contains the share layout.
        GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjOkBtn, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjUnitGetTitle, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjShare, true);

        if (!m_captureFullScreen)
        {
            m_captureFullScreen = gameObject.AddComponent<CaptureFullScreen>();
        }
        // The capture runs asynchronously, and the share layout stays up until
        // OnCapturedFullScreen restores the buttons.
        m_captureFullScreen.Async_MemoryScreenShot(OnCapturedFullScreen);
    }

    private void OnCapturedFullScreen(Texture2D _ssTexture)
    {
        // 描画が終わり次第
        GameObjectUtil.SetActiveWhenNeeded(mObjOkBtn, true);
        GameObjectUtil.SetActiveWhenNeeded(mObjShare, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, true);

        // The share popup receives this path together with the in-memory texture.
        string filePath = string.Format("{0}/{1}", LocalSaveData.CacheDataPath, CAPURE_FILE_NAME);
        
        // ポップアップ起動
        if (IsBonus)
        {
            // Both popup types get the same arguments: share type, file path, completion callback
            // and texture. The callback unlocks the state and re-reads IsBonus so the button
            // reflects the state after sharing.
            PopupManager.Instance.Open<Popup_SNSShare>(Popup_SNSShare.eSharetype.Unit, filePath, (System.Action)(() =>
            {
                m_eState = eState.Standby;

                mShareBtn.ChangeView(IsBonus);
            }), _ssTexture);
        }
        else
        {
            PopupManager.Instance.Open<Popup_SNSShare_NoBonus>(Popup_SNSShare.eSharetype.Unit, filePath, (System.Action)(() =>
            {
                m_eState = eState.Standby;

                mShareBtn.ChangeView(IsBonus);
            }), _ssTexture);
        }
    }
}
