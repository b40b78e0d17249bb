/*
 * Shows a character slot on the stage information screen in one of three states. When scouted, the
 * unit portrait is shown with the got marker; when encountered, the enemy portrait is shown with
 * no marker; otherwise only the unknown marker is shown. InitIcon first runs InitIconView and then
 * the base class initialisation, both as yielded enumerators. The background sprite is requested
 * from the unit's skill category whatever the state, and portraits come from the shared static
 * pool.
 */
using UnityEngine;
using System.Collections;
using UIIcon;
using UnityEngine.UI;
using static GameData;

/// <summary>
/// ステージ情報画面のキャラクターアイコン
/// </summary>
public class IconUnit_StageClear : UiIconBase<int, Sprite, IconUnit_StageClear.IconUnitStageClearData>
{
    #region Class(IconUnitData)
    /// <summary>
    /// isScouted wins over isEncountered when both are set; in those two states isLoadSprite also
    /// requests the portrait that is not shown.
    /// </summary>
    public class IconUnitStageClearData
    {
        public int unitId;
        public int enemyImgId;
        public bool isScouted;
        public bool isEncountered;
        public bool isLoadSprite;
    }
    #endregion

    #region SerializeField
    [SerializeField]
    private Image m_characterImage;
    [SerializeField]
    private Image m_backImage;
    [SerializeField]
    private Image m_maskImage;
    [SerializeField]
    private CustomUButton m_button;
    [SerializeField]
    private GameObject m_unknownObject;
    [SerializeField]
    private GameObject m_gotObject;

    #endregion

    #region Properties
    public override bool isEnableButton
    {
        get
        {
            return m_button       ? m_button.interactable : false;
        }
    }

    public override void SetEnableButton(bool _enable)
    {
        if(!m_button)
        {
            return;
        }

        if(m_button.interactable == _enable)
        {
            return;
        }
        m_button.interactable = _enable;
    }

    public override void SetActiveMask(bool _active)
    {
        if(!m_maskImage)
        {
            return;
        }

        m_maskImage.gameObject.SetActive(_active);
    }
    #endregion
    #region Unity methods
    #endregion

    #region other methods
    public override IEnumerator InitIcon(IconUnitStageClearData _data)
    {
        yield return InitIconView(_data);
        yield return base.InitIcon(_data);
    }

    private IEnumerator InitIconView(IconUnitStageClearData _data)
    {
        m_initData = _data;

        // The portrait is cleared and made transparent first so a previous slot's picture is not
        // left behind while the new one loads.
        if(m_characterImage != null)
        {
            m_characterImage.color = Color.clear;
            m_characterImage.sprite = null;
        }

        // Null data passes unit id 0 to the background lookup.
        InitBackSprite(_data == null ? 0 : _data.unitId);

        // With null data both markers keep their previous state.
        if(_data == null)
        {
            yield break;
        }

        if(_data.isScouted)
        {
            InitScouted(_data);
            yield break;
        }

        if(_data.isEncountered)
        {
            InitSomeEncounter(_data);
            yield break;
        }

        if(m_unknownObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_unknownObject, true);
        }
        if(m_gotObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_gotObject, false);
        }
    }

    private void InitScouted(IconUnitStageClearData _data)
    {
        if(_data.unitId > 0)
        {
            // A unit id of 0 or less requests nothing, leaving the portrait transparent.
            StaticResourcePool.GetAsync_UnitIconSprite(_data.unitId, SetCharacterSprite);
        }
        if(_data.isLoadSprite
        && _data.enemyImgId > 0)
        {
            // With isLoadSprite set, the enemy sprite is also requested but with no callback, so
            // nothing from it is shown here.
            StaticResourcePool.GetAsync_EnemyIconSprite(_data.enemyImgId, null);
        }

        if(m_unknownObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_unknownObject, false);
        }
        if(m_gotObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_gotObject, true);
        }
    }

    private void InitSomeEncounter(IconUnitStageClearData _data)
    {
        if(_data.enemyImgId > 0)
        {
            StaticResourcePool.GetAsync_EnemyIconSprite(_data.enemyImgId, SetCharacterSprite);
        }
        if(_data.isLoadSprite
        && _data.unitId > 0)
        {
            // Mirrors InitScouted: the unit sprite is requested without a callback only when
            // isLoadSprite is set.
            StaticResourcePool.GetAsync_UnitIconSprite(_data.unitId, null);
        }

        if(m_unknownObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_unknownObject, false);
        }
        if(m_gotObject)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_gotObject, false);
        }
    }

    private void SetCharacterSprite(Sprite _sprite)
    {
        // The load may return after the component is destroyed; Unity's boolean check then reads
        // false.
        if(!this)
        {
            return;
        }
        if(!gameObject)
        {
            return;
        }
        if(!m_characterImage)
        {
            return;
        }
        m_characterImage.sprite = _sprite;
        m_characterImage.color = Color.white;
    }
    #region Sprite
    /// <summary>
    /// With no unit data, the skill is looked up with id 0, and if no skill is found the SUPPORT
    /// background is used. The image stays transparent until the sprite arrives.
    /// </summary>
    private void InitBackSprite(int _unitId)
    {
        if(!m_backImage)
        {
            return;
        }
        GameData.UnitData unitData = DB.GetUnitData(_unitId);
        m_backImage.color = Color.clear;
        GameData.UnitSkill skill = StaticTextLoader.GetUnitSkill(unitData == null ? 0 : unitData.skillId);

        StaticResourcePool.GetAsync_UnitIconBackSprite(skill == null ? GameClass.eTypeSkillCategory.SUPPORT : skill.typeCategory, SetSpriteToBackImage);
    }

    private void SetSpriteToBackImage(Sprite _sprite)
    {
        if(!this)
        {
            return;
        }
        // A null sprite is ignored, leaving the background transparent.
        if(_sprite == null)
        {
            return;
        }
        if(!m_backImage)
        {
            return;
        }

        m_backImage.sprite = _sprite;
        m_backImage.color = Color.white;
    }
    #endregion
    #endregion
}
