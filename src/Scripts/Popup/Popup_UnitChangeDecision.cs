/*
 * Shows a confirmation popup for putting a unit into a given slot. Load reads the slot index, unit
 * id, selection callback, close-begin callback and voice player from the parameter array. It then
 * fills the name, description, correction and skill texts from static data and requests the unit
 * sprite asynchronously. Once the popup starts, PlayVoice prepares the unit's voice, waits until
 * all sounds are loaded, then plays the line and shows its text. Yes hands the index and unit id
 * to the caller, No closes the popup, and both hide the speech bubble.
 */
using System.Collections;
using System.Collections.Generic;
using GameClass;
using static GameData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_UnitChangeDecision : PopupBase
{   
    private System.Action<int,int> m_onSelect;
    private System.Action m_onCloseStart;

    private int m_unitId;
    private int m_index;

    [SerializeField]
    private TextMeshProUGUI m_name;
    [SerializeField]
    private TextMeshProUGUI m_desc;
    [SerializeField]
    private Image m_image;

    [SerializeField]
    private TextMeshProUGUI m_correction;

    [SerializeField]
    private TextMeshProUGUI m_skillName;
    [SerializeField]
    private TextMeshProUGUI m_skillDesc;

    [SerializeField]
    private TextMeshProUGUI m_serif;
    [SerializeField]
    private Animator m_serifAnimation;
    private SerifVoice m_unit_voice = null;

    public override IEnumerator Load(params object[] _param)
    {
        // The parameter order is fixed: 0 slot index, 1 unit id, 2 selection callback, 3
        // close-begin callback, 4 voice player.
        m_index = NullCheckUtil.GetDataFromObjectArray<int>(_param, 0);
        m_unitId = NullCheckUtil.GetDataFromObjectArray<int>(_param, 1);
        m_onSelect = NullCheckUtil.GetDataFromObjectArray<System.Action<int,int>>(_param, 2);
        m_onCloseStart = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 3);
        m_unit_voice = NullCheckUtil.GetDataFromObjectArray<SerifVoice>(_param, 4);

        UnitData unitData = DB.GetUnitData(m_unitId);
        s_unit_text.Record unitText = StaticTextLoader.GetUnitText(m_unitId);   // ユニット情報
        // With no unit data, skill id 0 is looked up, and the null checks below blank the skill
        // texts if no skill is found.
        UnitSkill unitSkill = StaticTextLoader.GetUnitSkill(unitData == null ? 0 : unitData.skillId);  // ユニットスキル情報

        if(m_name)
        {
            m_name.text = unitText.name;
        }

        if(m_desc)
        {
            m_desc.text = unitText.description;
        }

        if(m_image)
        {
            // The image stays transparent until SetSpriteToImage turns it white, so without unit
            // data it never becomes visible.
            m_image.color = Color.clear;
            if(unitData != null)
            {
                StaticResourcePool.GetAsync_UnitSprite(m_unitId, SetSpriteToImage);
            }
        }

        SetCorrectionText(unitData);

        if(m_skillName)
        {
            m_skillName.text = unitSkill == null ? string.Empty : unitSkill.name;
        }

        if(m_skillDesc)
        {
            m_skillDesc.text = unitSkill == null ? string.Empty : unitSkill.description;
        }

        return base.Load(_param);
    }

    public override void PopupStart()
    {
        base.PopupStart();

        // The voice starts only after the popup starts, so Load has already stored the voice
        // player and unit id.
        StartCoroutine( PlayVoice(m_unitId) );
    }

    private void SetCorrectionText(UnitData _unitData)
    {
        if(!m_correction)
        {
            return;
        }

        if(_unitData == null)
        {
            m_correction.text = string.Empty;
            return;
        }

        // Type None blanks the text; otherwise the value fills {0} of the localized format, so a
        // format of "+{0}" with value 1.5 gives "+1.5".
        eUnitCorrectionType type = UnitDataUtil.GetUnitCorrectionType(_unitData);
        if(type == eUnitCorrectionType.None)
        {
            m_correction.text = string.Empty;
            return;
        }

        string format = StaticTextLoader.GetUnitCorrectionText(type);
        float correctionValue = UnitDataUtil.GetUnitCorrectionValue(_unitData, type);

        m_correction.text = string.Format(format, correctionValue);
    }

    private void SetSpriteToImage(Sprite _sp)
    {
        // The sprite can arrive after the popup is destroyed, and Unity's overloaded equality
        // makes a destroyed object compare equal to null, so these checks stop the callback
        // touching it.
        if(this == null)
        {
            return;
        }

        if(gameObject == null)
        {
            return;
        }

        if(!m_image)
        {
            return;
        }

        m_image.sprite = _sp;
        m_image.color = Color.white;
    }

    public void OnPressYes()
    {
        m_serifAnimation.SetTrigger("hide");

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        // The caller receives the slot index first and the unit id second.
        NullCheckUtil.Execute_Action(m_onSelect, m_index, m_unitId);
    }

    public void OnPressNo()
    {
        m_serifAnimation.SetTrigger("hide");

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }

    public override void OnPopupCloseBegin()
    {
        // The caller's callback runs before the base close logic, so it learns of the close as
        // soon as closing begins.
        NullCheckUtil.Execute_Action(m_onCloseStart);
        base.OnPopupCloseBegin();
    }

    private IEnumerator PlayVoice(int unit_id)
    {
        // サウンドテーブルの同一検索ボスキャラクターを確認
        int unit_voice_id = StaticTextLoader.GetSameSoundBossInfo(unit_id);
        // An id of 0 means there is no shared boss entry, so the unit's own id is used.
        if(unit_voice_id == 0)
        {
            // サウンドテーブルが見つからなければ自身のID
            unit_voice_id = unit_id;
        }

        // The id is wrapped in a one-element list because the voice preparation call takes a list.
        List<int> unit_voice_id_list = new List<int>{unit_voice_id};

        // キャラクター音声の再生準備
        m_unit_voice.StartReadyUnitVoicesAdd(unit_voice_id_list);
        // Waits one frame after the request before polling SoundManager.IsLoadedAll.
        yield return null;

        // 音声ファイルの読み込みが全て終了するまで待機
        while(!SoundManager.IsLoadedAll)
        {
            yield return null;
        }
        
        // キャラクター音声が存在しているかの確認
        if(m_unit_voice.IsExistUnitVoiceFile(unit_voice_id))
        {
            // キャラクター音声の再生
            m_unit_voice.Play(unit_voice_id, SerifVoice.VoiceType.unit_voice, false);

            // キャラクター音声のテキストを表示
            m_serif.text = StaticTextLoader.GetUnitVoice(unit_voice_id).message;

            // The bubble is shown only when a voice file exists; otherwise the serif text and
            // bubble are left as they were.
            m_serifAnimation.SetTrigger("show");
        }
    }
}
