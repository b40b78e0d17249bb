/*
 * Plain class, driven by the caller's Update, that cycles through a sprite array. It holds each
 * sprite for onceSpriteSec seconds and reports the new one through cb_onChangeActiveSprite.
 * Replacing the array wraps the current index to the new length and reports the sprite again.
 */
using System;
using UnityEngine;

public class SimpleSpriteTimeChanger
{
    #region variable
    public Action<Sprite> cb_onChangeActiveSprite { get; set; }
    private float mOnceSpriteSec = 0f;
    private Sprite[] mSprites;
    private int mActiveIndex = -1;
    #endregion //variable

    #region accessor
    public float onceSpriteSec {
        get {
            return mOnceSpriteSec;
        }
        set {
            mOnceSpriteSec = value;
        }
    }

    float mSec { get; set; }

    public int activeIndex 
    {
        get {
            return mActiveIndex;
        }
        set {
            // Mathf.Repeat wraps the index into the sprite count; with 3 sprites, 3 gives 0 and -1
            // gives 2. Every set reports the sprite, even if the index is unchanged.
            mActiveIndex = (int)Mathf.Repeat(value, this.spriteLength);
            this.OnChangeActiveSprite();
        }
    }

    int spriteLength { get; set; }

    public Sprite[] sprites {
        get {
            return mSprites;
        }
        set {
            mSprites = value;
            this.OnChangeSpriteArray();
        }
    }
    #endregion //accessor

    #region public method
    /// <summary>
    /// 毎フレーム指定の秒で1スプライト変更しアタッチされた画像をそれに応じて変更していくコントローラ
    /// </summary>
    public void Update()
    {
        this.Update_Sec();
    }
    #endregion //public method

    #region private method
    private void OnChangeSpriteArray()
    {
        if (this.sprites == null) {
            this.spriteLength = 0;
            this.activeIndex = -1;
            return;
        }

        this.spriteLength = this.sprites.Length;
        // Assigning through the setter wraps the old index for the new length and reports the
        // sprite at it.
        this.activeIndex = this.activeIndex;
    }

    private void OnChangeActiveSprite()
    {
        Sprite spr = NullCheckUtil.GetDataFromList(this.sprites, this.activeIndex);
        NullCheckUtil.Execute_Action(this.cb_onChangeActiveSprite, spr);
    }

    private void Update_Sec()
    {
        //画像変更時間0なら処理しない
        if (this.onceSpriteSec <= 0f) {
            return;
        }

        //スプライトが無いなら処理しない
        if (this.spriteLength <= 0) {
            return;
        }

        // Elapsed time is capped at onceSpriteSec, so one long frame advances only one sprite; at
        // 0.5 s per sprite, the switch comes once 0.5 s has built up.
        this.mSec = Mathf.Clamp(this.mSec + Time.deltaTime, 0f, this.onceSpriteSec);
        if (this.mSec < this.onceSpriteSec) {
            return;
        }

        this.activeIndex++;
        this.mSec = 0f;
    }
    #endregion //private method
}
