/*
 * Shows rotating ad banners from the mPureAdBanner array. Init prefetches the sprite of each entry
 * and enables rotation only when there is more than one entry. SetFooterPureAdBannerActive shows
 * or hides the parent object and, when showing, loads the current sprite. While active, Update
 * advances the index every mUpdateTime seconds and wraps it back to 0. A tap opens the current
 * entry's redirect URL if it has one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PureAdBanner : MonoBehaviour
{
    [SerializeField]
    private GameObject mParentObj;
    [SerializeField]
    private Image mImgBanner;

    private bool mIsInitialized;
    private bool mIsActive;
    private bool mIsUpdate;
    
    private DateTime mStartTime;
    private int mSelectIndex;
    
    /// <summary>
    /// Rotation interval in seconds; Init replaces it with the pureBannerRotation setting when ad
    /// settings exist.
    /// </summary>
    private int mUpdateTime = 60;

    public void Init()
    {
        if(DB.mPureAdBanner == null || DB.mPureAdBanner.Length <= 0)
        {
            return;
        }

        if (DB.mAdSetting != null)
        {
            mUpdateTime = DB.mAdSetting.pureBannerRotation;
        }

        mIsUpdate = DB.mPureAdBanner.Length > 1;
        for (var i = 0; i < DB.mPureAdBanner.Length; i++)
        {
            StaticResourcePool.GetAsync_AdSprite(DB.mPureAdBanner[i].adId
                , DB.mPureAdBanner[i].imagePath, null);
        }
        mIsInitialized = true;
   }

    public void SetFooterPureAdBannerActive(bool is_enable)
    {
        mIsActive = is_enable;
        if (mIsActive)
        {
            SetSprite();
        }
        GameObjectUtil.SetActiveWhenNeeded(this.mParentObj
            , mIsActive);
    }

    private void Update()
    {
        if(!mIsInitialized || !mIsActive || !mIsUpdate)
        {
            return;
        }
        // mStartTime is reset in SetSprite, so the interval counts from the last shown banner;
        // with 60, the banner advances once more than 60 seconds have passed.
        if((DateTime.Now - mStartTime).TotalSeconds > mUpdateTime)
        {
            mSelectIndex++;
            if(mSelectIndex >= DB.mPureAdBanner.Length)
            {
                mSelectIndex = 0;
            }
            SetSprite();
        }
    }

    private void SetSprite()
    {
        mStartTime = DateTime.Now;
        StaticResourcePool.GetAsync_AdSprite(DB.mPureAdBanner[mSelectIndex].adId
            , DB.mPureAdBanner[mSelectIndex].imagePath
            , (Sprite _spr) =>
            {
                if (mImgBanner != null)
                {
                    mImgBanner.sprite = _spr;
                }
            });
    }

    public void OnPressRedirectUrl()
    {
        if(!string.IsNullOrEmpty(DB.mPureAdBanner[mSelectIndex].redirectUrl))
        {
            UnityEngine.Application.OpenURL(DB.mPureAdBanner[mSelectIndex].redirectUrl);
        }
    }
}
