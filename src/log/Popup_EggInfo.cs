/*
 * Shows the user's purchased gold eggs, free gold eggs and silver eggs from DB.mUser, with a close
 * button. The counts are read once at Load without a null check, so DB.mUser must be set
 * beforehand, and they do not refresh while the popup stays open.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// ポップアップ：ゴールド卵の数
public class Popup_EggInfo : PopupBase
{
    [SerializeField] TextMeshProUGUI m_txtPurchaseGoldEggNum;   // 購入したゴールド卵の数
    [SerializeField] TextMeshProUGUI m_txtFreeGoldEggNum;     // 無料で貰ったゴールド卵の数
    [SerializeField] TextMeshProUGUI m_TxtSilverEgg;            // シルバー卵の数

    public override IEnumerator Load(params object[] _param)
    {
        // ユーザーの持つ卵の数を参照
        m_txtPurchaseGoldEggNum.text = DB.mUser.goldEgg.ToString();
        m_txtFreeGoldEggNum.text = DB.mUser.freeGoldEgg.ToString();
        m_TxtSilverEgg.text = DB.mUser.silverEgg.ToString();

        return base.Load(_param);
    }


    // 閉じる
    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        PopupManager.Instance.Close(this);
    }
}
