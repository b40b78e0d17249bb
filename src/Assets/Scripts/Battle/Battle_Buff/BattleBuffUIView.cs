/*
 * Shows one up or down arrow icon each for attack, defense and time-scale buffs. Start clones the
 * template icon once per eBuffType and hides the template. Each Update, the view pulls the current
 * BuffChangeParam through callback_GetBuffChangeParam and shows an icon only for a non-zero
 * change, choosing its sprite by the sign. With no callback result, every icon is hidden. The
 * sprite table is built lazily from the serialized list the first time a sprite is needed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Battle中のバフ状態のViewクラス
/// </summary>
public class BattleBuffUIView : MonoBehaviour
{
    /// <summary>
    /// バフの種類
    /// </summary>
    public enum eBuffType
    {
        Atk,
        Def,
        TimeScale,
    }

    /// <summary>
    /// アイコン毎の上下矢印のスプライトデータ情報
    /// </summary>
    [Serializable]
    public class BattleBuffIconSpriteData
    {
        /// <summary>
        /// バフの種類
        /// </summary>
        public eBuffType buffType;

        /// <summary>
        /// 上向き矢印のスプライト
        /// </summary>
        public Sprite upSprite;

        /// <summary>
        /// 下向き矢印のスプライト
        /// </summary>
        public Sprite downSprite;
    }


    /// <summary>
    /// ひな形となるアイコン
    /// </summary>
    [SerializeField]
    private BattleBuffIcon m_originalIcon;

    /// <summary>
    /// 生成するアイコンの親
    /// </summary>
    [SerializeField]
    private Transform m_iconParent;

    /// <summary>
    /// アイコンスプライトの上下情報
    /// </summary>
    [SerializeField]
    private List<BattleBuffIconSpriteData> m_spriteData;

    /// <summary>
    /// 保持しているアイコン個数(初期化で決まる)
    /// </summary>
    private int m_iconCount = 0;

    /// <summary>
    /// アイコンスプライトの上下情報
    /// </summary>
    private Dictionary<eBuffType, BattleBuffIconSpriteData> m_spriteDataDic;

    /// <summary>
    /// 生成したアイコンの一覧
    /// </summary>
    private Dictionary<eBuffType, BattleBuffIcon> m_icons = new Dictionary<eBuffType, BattleBuffIcon>();



    /// <summary>
    /// バフ情報を取得する際に実行されるコールバック
    /// </summary>
    public Func<BattleBuffModel.BuffChangeParam> callback_GetBuffChangeParam { get; set; }



    /// <summary>
    /// アイコンスプライトの上下情報
    /// </summary>
    private Dictionary<eBuffType, BattleBuffIconSpriteData> spriteDataDic
    {
        get
        {
            // Built on first access, so changes to m_spriteData after that are not picked up.
            if (m_spriteDataDic == null) { CreateSpriteData(); }
            return m_spriteDataDic;
        }
    }



    /// <summary>
    /// アイコンスプライトの上下情報をDicityonaryの形式で作成
    /// </summary>
    private void CreateSpriteData()
    {
        m_spriteDataDic = new Dictionary<eBuffType, BattleBuffIconSpriteData>();

        // When the list has the same buff type twice, the later entry replaces the earlier one,
        // and null entries are skipped.
        foreach (BattleBuffIconSpriteData _item in m_spriteData)
        {
            if (_item == null) { continue; }

            if (!m_spriteDataDic.ContainsKey(_item.buffType))
            {
                m_spriteDataDic.Add(_item.buffType, _item);
            }
            else
            {
                m_spriteDataDic[_item.buffType] = _item;
            }
        }
    }

    /// <summary>
    /// バフの情報を取得する
    /// </summary>
    /// <returns>バフ情報</returns>
    private BattleBuffModel.BuffChangeParam GetBuffChangeParam()
    {
        BattleBuffModel.BuffChangeParam _result = null;
        NullCheckUtil.Execute_Func(callback_GetBuffChangeParam, out _result);

        return _result;
    }


    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // One clone is made per enum value, three in all, and each is counted so that Update does
        // nothing until Start has run.
        foreach (eBuffType _type in Enum.GetValues(typeof(eBuffType)))
        {
            BattleBuffIcon _temp = Instantiate(m_originalIcon, m_iconParent);
            _temp.gameObject.SetActive(false);

            m_icons.Add(_type, _temp);
            ++m_iconCount;
        }

        // Only the clones are used from here on, so the template is hidden to keep it from showing
        // as an extra icon.
        m_originalIcon.gameObject.SetActive(false);
    }

    /// <summary> 
    /// Buff情報から対象のアイコンを表示、非表示
    /// </summary>
    private void Update()
    {
        // Guards Update frames before Start has created the icons.
        if(m_iconCount <= 0)
        {
            return;
        }

        BattleBuffModel.BuffChangeParam _changeParam = GetBuffChangeParam();
        if(_changeParam == null)
        {
            // A null parameter hides every icon instead of leaving the last state on screen.
            HideAllIcons();
            return;
        }

        // The changes are ints, so any non-zero value passes. A negative value picks the down
        // sprite; for example, -20 shows a down arrow.
        if (Mathf.Abs(_changeParam.changeAtkPercent) > 0.001f)
        {
            m_icons[eBuffType.Atk].ShowIcon(
                GetSpriteFromDic(eBuffType.Atk, _changeParam.changeAtkPercent < 0)
            );
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.Atk].gameObject, true);
        }
        else
        {
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.Atk].gameObject, false);
        }

        if (Mathf.Abs(_changeParam.changeDefPercent) > 0.001f)
        {
            m_icons[eBuffType.Def].ShowIcon(
                GetSpriteFromDic(eBuffType.Def, _changeParam.changeDefPercent < 0)
            );
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.Def].gameObject, true);
        }
        else
        {
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.Def].gameObject, false);
        }

        // Same rule for time scale, with its own threshold; any non-zero int still passes.
        if (Mathf.Abs(_changeParam.changeTimeScalePercent) > 0.0001f)
        {
            m_icons[eBuffType.TimeScale].ShowIcon(
                GetSpriteFromDic(eBuffType.TimeScale, _changeParam.changeTimeScalePercent < 0)
            );
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.TimeScale].gameObject, true);
        }
        else
        {
            GameObjectUtil.SetActiveWhenNeeded(m_icons[eBuffType.TimeScale].gameObject, false);
        }
    }

    /// <summary>
    /// 生成したアイコンをすべて非表示にする
    /// </summary>
    private void HideAllIcons()
    {
        foreach (KeyValuePair<eBuffType, BattleBuffIcon> _item in m_icons)
        {
            // ShowIcon(null) makes the image transparent before the icon is deactivated.
            _item.Value.ShowIcon(null);
            GameObjectUtil.SetActiveWhenNeeded(_item.Value.gameObject, false);
        }
    }


    #region getterとsetter

    /// <summary>
    /// アイコンスプライトが上向きか下向きかからSpriteを取得
    /// </summary>
    /// <param name="_type">状態の種類</param>
    /// <param name="_isDown">falseなら上向き</param>
    /// <returns>指定のスプライト</returns>
    private Sprite GetSpriteFromDic(eBuffType _type, bool _isDown)
    {
        BattleBuffIconSpriteData _data = spriteDataDic[_type];
        if (_data == null) { return null; }

        // The down sprite is used for decreases; zero never gets here, because Update hides the
        // icon first.
        if (_isDown)
        {
            return _data.downSprite;
        }

        return _data.upSprite;
    }

    #endregion  //getterとsetter

}
