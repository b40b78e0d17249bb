/*
 * Shows the user's level before and after a level-up along with four fixed texts, plays the
 * level-up sound and sends the current user level to TapJoy. Closing plays the cancel sound, and
 * once the close finishes the caller's callback runs; Popup_JobGet uses this to swap in its
 * next-action button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

/// <summary>
/// レベルアップポップアップ
/// </summary>
public class Popup_LevelUp : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI m_BeforeUserLevel = null;
    [SerializeField]
    private TextMeshProUGUI m_AfterUserLevel = null;
    [SerializeField]
    private TextMeshProUGUI m_txtTitle1;
    [SerializeField]
    private TextMeshProUGUI m_txtMain1;
    [SerializeField]
    private TextMeshProUGUI m_txtTitle2;
    [SerializeField]
    private TextMeshProUGUI m_txtMain2;

    private UserData.AssetData mAssetData;
    private System.Action m_Action;

    public override IEnumerator Load(params object[] _param)
    {
        mAssetData = NullCheckUtil.GetDataFromObjectArray<UserData.AssetData>(_param, 0);
        m_Action = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);


        string levelText = StaticTextLoader.GetCommonText("Level");
        // The before level is addUserLevel - 1 and the after level addUserLevel, both through the
        // Level format; addUserLevel 5 shows 4 then 5.
        m_BeforeUserLevel.text = m_BeforeUserLevel != null ? string.Format(levelText, mAssetData.addUserLevel - 1) : "0";
        m_AfterUserLevel.text = m_AfterUserLevel != null ? string.Format(levelText, mAssetData.addUserLevel) : "0";

        m_txtTitle1.text = StaticTextLoader.GetCommonText("LevelUpTextTitle1");
        m_txtMain1.text = StaticTextLoader.GetCommonText("LevelUpTextMain1");
        m_txtTitle2.text = StaticTextLoader.GetCommonText("LevelUpTextTitle2");
        m_txtMain2.text = StaticTextLoader.GetCommonText("LevelUpTextMain2");

        // The level sent to TapJoy comes from DB.mUser, not from the asset data.
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_LEVELUP);

        //タップジョイのレベル送信
        TapJoyHelper.SetUserLevel(DB.mUser.level);
        return base.Load(_param);
    }

    /// <summary>
    /// 押した時
    /// </summary>
    public void OnPressClose()
    {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        // 閉じる.
        PopupManager.Instance.Close(this);
    }
    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        // Runs after the base close handling, so the caller acts once this popup is fully closed.
        if (m_Action != null)
            NullCheckUtil.Execute_Action(m_Action);
    }
}
