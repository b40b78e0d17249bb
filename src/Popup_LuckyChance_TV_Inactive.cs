/*
 * Tells the user how many whole hours remain until the ad reward can be played again, and closes
 * once on the cancel button.
 */
using System.Collections;
using UnityEngine;

public class Popup_LuckyChance_TV_Inactive : global::PopupBase
{
    [SerializeField]
    TMPro.TextMeshProUGUI m_TxtDesc;

    public enum eState{
        StandBy = 0,
        Close,
    }
    eState m_eState = eState.StandBy;

    readonly string TV_MAIN_INACTIVE_TXT_KEY = "TvTextMain_Inactive";

    public override IEnumerator Load( params object[] _param )
    {
        // Seconds until updateSec, rounded up to hours: 5400 s becomes 1.5 and shows 2, 1 s shows
        // 1, and a time already passed gives 0 or less.
        int offset_sec = DB.mUserTvData.updateSec - (int)TimeManager.serverTime;
        int rest_sec = Mathf.CeilToInt( (float)offset_sec / 3600f );

        m_TxtDesc.text = string.Format( StaticTextLoader.GetCommonText(TV_MAIN_INACTIVE_TXT_KEY) , rest_sec );

        m_eState = eState.StandBy;

        return base.Load( _param );
    }

    public void OnPressClose()
    {
        // The StandBy check makes repeated presses close the popup only once.
        if( m_eState != eState.StandBy ){
            return;
        }
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );

        m_eState = eState.Close;

        PopupManager.Instance.Close(this);
    }
}
