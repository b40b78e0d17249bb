/*
 * Shows an interstitial ad popup built from the shared `DB.mPureAdInterstitial` record. `Load`
 * sets the title, starts an asynchronous fetch of the ad sprite, and then hands over to
 * `PopupBase.Load`. The close button closes the popup through `PopupManager`. The banner button
 * opens the ad's redirect URL only when one is set.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ポップアップ Interstitial クラス
/// </summary>
public class Popup_Interstitial : PopupBase {

	//コンポーネントフィールド---------------------------------------------------------------------
	[SerializeField] private TextMeshProUGUI mTxtTitle;
	[SerializeField] private Image mImgAdInterstitial;

	//ローカルフィールド---------------------------------------------------------------------------

	//プロトタイプ宣言-----------------------------------------------------------------------------

	//プロパティ-----------------------------------------------------------------------------------

	//MonoBehaviourメソッド------------------------------------------------------------------------

	//PopupBaseオーバーライドメソッド--------------------------------------------------------------
	/// <summary>
	/// ロード.
	/// </summary>
	/// <param name="_param">引数リスト.</param>
	public override IEnumerator Load( params object[] _param ) {

		if ( this.mTxtTitle != null ) {
			this.mTxtTitle.text = DB.mPureAdInterstitial.title;
		}
		// The sprite callback can run after `Load` has returned. The image is filled and enabled
		// only when a sprite arrives and the image field is still assigned.
		StaticResourcePool.GetAsync_AdSprite(
			DB.mPureAdInterstitial.adId,
			DB.mPureAdInterstitial.imagePath,
			_spr =>
			{
				if (this.mImgAdInterstitial != null)
				{
					this.mImgAdInterstitial.sprite = _spr;
					this.mImgAdInterstitial.enabled = true;
				}
			}
		);

		// The base enumerator is returned rather than yielded, so opening the popup does not wait
		// for the ad sprite to load.
		return base.Load( _param );
	}
	

	//privateメソッド------------------------------------------------------------------------------

	//publicメソッド-------------------------------------------------------------------------------

	/// <summary>
	/// ×ボタン.
	/// </summary>
	public void OnPressClose()
	{
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// バナーリンクを開く
	/// </summary>
	public void OnPressRedirectUrl()
	{
		// A null or empty redirect URL makes the banner press do nothing.
		if (!string.IsNullOrEmpty(DB.mPureAdInterstitial.redirectUrl))
		{
			Application.OpenURL(DB.mPureAdInterstitial.redirectUrl);
		}
	}
}
