/*
 * Fills the gacha screen from GachaController.mSelectGacha and the player's gacha-ticket count.
 * Init stores the controller and calls UpdateUi. UpdateUi works out whether tickets cover a single
 * or a multi draw, writes prices for gold-egg or GP gachas, and calls SetGachaDrawBtn to choose
 * the draw button and the ticket or offer-button row. The ticket flags it sets are read back
 * through the two getter properties as the ticket item id or 0. UpdateUi reads mGachaController,
 * so Init must come first.
 */
using UnityEngine;
using System.Linq;
using TMPro;
using GameClass;
using static GameData;
using static UserData;

public class GachaUI : MonoBehaviour
{

	//ゲームオブジェクト
	[SerializeField] private GameObject mButtonObj;
	[SerializeField] private GameObject mTitleObj;
	[SerializeField] private GameObject mGachaNameObj;
	[SerializeField] private TextMeshProUGUI mTxtGachaName;
	[SerializeField] private GameObject mGoldGachaBtn;
	[SerializeField] private GameObject mGetGoldEggBtn;
	[SerializeField] private GameObject mTextPonTicketObj;
	[SerializeField] private TextMeshProUGUI mTextPonTicketAmount;

	[SerializeField] private TextMeshProUGUI mTxtSingleGoldGachaPrice;
	[SerializeField] private GameObject mImgSingleGoldEgg;
	[SerializeField] private GameObject mImgSingleTicket;

	[SerializeField] private TextMeshProUGUI mMultipeTxtGoldGachaPrice;
	[SerializeField] private TextMeshProUGUI mMultipeTxtGoldGachaDrawNum;
	[SerializeField] private GameObject mImgMultipeGoldEgg;
	[SerializeField] private GameObject mImgMultipeTicket;

	[SerializeField] private GameObject mGpGachaSingleBtn;
	[SerializeField] private GameObject mGpGachaSingleBtnGlayOut;
	[SerializeField] private TextMeshProUGUI mTxtGpGachaSinglePrice;
	[SerializeField] private GameObject mTxtGpGachaDrawRestObj;
	[SerializeField] private TextMeshProUGUI mTxtGpGachaDrawRestCount;

	[SerializeField] private GameObject mGpGachaRemainingInactiveObj;
	[SerializeField] private GameObject mGachaResult;

	//パラメータ
	private GachaController mGachaController;
	/// <summary>
	/// Holds the player's entry for the first item whose use category is GachaTicket; it is
	/// replaced on each UpdateUi.
	/// </summary>
	private UserItem mUserItem = new UserItem();			// ごってむぽんチケットの数
	private bool m_isEnableSingleTicket = false;
	private bool m_isEnableMultipeTicket = false;

	public int GetIsEnableSingleticket
	{
		// Returns the ticket item id when tickets can pay for the draw, otherwise 0.
		get { return m_isEnableSingleTicket ? mUserItem.itemId : 0; }
	}
	public int GetIsEnableMultipeTicket
	{
		get { return m_isEnableMultipeTicket ? mUserItem.itemId : 0; }
	}

	//コード
	public void Init(GachaController _GachaController)
	{
		mGachaController = _GachaController;

		//UIを更新
		UpdateUi();
	}
	/// <summary>
	/// The title is switched by its own flag, apart from the name and buttons; unassigned objects
	/// are skipped.
	/// </summary>
	public void SetActiveUiObj(bool is_enable, bool is_enable_tile)
	{
		if (mGachaNameObj != null)
		{
			mGachaNameObj.SetActive(is_enable);
		}

		if (mButtonObj != null)
		{
			mButtonObj.SetActive(is_enable);
		}
		if (mTitleObj != null)
		{
			mTitleObj.SetActive(is_enable_tile);
		}
	}

	public void SetActiveGachaResult(bool is_enable)
	{
		if (is_enable)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_TAMAGOPON_APPEAR_10_EGGS);
		}
		mGachaResult.gameObject.SetActive(is_enable);
	}

	public void UpdateUi()
	{
		// The flags are reset first, so when no GachaTicket item exists both stay false and egg
		// prices show.
		m_isEnableSingleTicket   = false;
		m_isEnableMultipeTicket = false;
		// チケログのチケットを見る
		var item_data = DB.mItemData.FirstOrDefault(x => x.useCategory == eItemUseCategory.GachaTicket);
		if (item_data != null)
		{
			mUserItem = DB.mUserItem == null ? null : DB.mUserItem.FirstOrDefault(x => x.itemId == item_data.itemId);
			if (mUserItem == null)
			{
				// DateBaseに存在してなかったので0で作る
				mUserItem = new UserItem() { itemId = item_data.itemId, amount = 0 };
			}
			// チケログのチケット数からチケットを使用するかを決める
			m_isEnableSingleTicket = mUserItem.amount > 0;
			// A multi draw needs one ticket fewer than its draw count; for example, a 10-draw
			// needs 9 tickets.
			m_isEnableMultipeTicket = mUserItem.amount >= (mGachaController.mSelectGacha.multipleDrawNum-1);
		}
		//ガチャの種類で表示するコンテンツを変更する
		switch (mGachaController.mSelectGacha.gachaType)
		{
			case eGatchaType.GOLD_EGG_ONLY:
				// A usable ticket shows a price of 1 with the ticket icon; otherwise singlePrice
				// shows with the egg icon.
				if(m_isEnableSingleTicket)
				{
					// チケットを使用する
					mTxtSingleGoldGachaPrice.text = "1";
				}
				else
				{
					mTxtSingleGoldGachaPrice.text = mGachaController.mSelectGacha.singlePrice.ToString();
				}
				mImgSingleGoldEgg.SetActive(!m_isEnableSingleTicket);
				mImgSingleTicket.SetActive(m_isEnableSingleTicket);

				// チケットを使用する
				if(m_isEnableMultipeTicket)
				{
					// Example: a 10-draw paid with tickets shows 9.
					mMultipeTxtGoldGachaPrice.text = (mGachaController.mSelectGacha.multipleDrawNum-1).ToString();
				}
				else
				{
					mMultipeTxtGoldGachaPrice.text   = mGachaController.mSelectGacha.multiplePrice.ToString();
				}
				mImgMultipeGoldEgg.SetActive(!m_isEnableMultipeTicket);
				mImgMultipeTicket.SetActive(m_isEnableMultipeTicket);
				//これはお得としての引ける数
				mMultipeTxtGoldGachaDrawNum.text = mGachaController.mSelectGacha.multipleDrawNum.ToString();

				break;
			case eGatchaType.GP_ONLY:
				// The GP price rises with today's draws: singlePrice 100 after 2 draws today shows
				// 300, and the remaining count is max minus 2.
				if (mGachaController.mSelectGacha.toDayGpDrawCount < mGachaController.mSelectGacha.oneDayGpDrawMax)
				{
					mTxtGpGachaSinglePrice.text = (mGachaController.mSelectGacha.singlePrice * (mGachaController.mSelectGacha.toDayGpDrawCount + 1)).ToString();
					mTxtGpGachaDrawRestCount.text = (mGachaController.mSelectGacha.oneDayGpDrawMax - mGachaController.mSelectGacha.toDayGpDrawCount).ToString();
				}
				else
				{
					// Once the daily limit is reached, the price shows "-", the remaining-count
					// text hides, and the inactive marker and grey-out overlay show.
					mTxtGpGachaSinglePrice.text = "-";
				}
				mTxtGpGachaDrawRestObj.SetActive(mGachaController.mSelectGacha.toDayGpDrawCount < mGachaController.mSelectGacha.oneDayGpDrawMax);
				mGpGachaRemainingInactiveObj.SetActive(mGachaController.mSelectGacha.toDayGpDrawCount >= mGachaController.mSelectGacha.oneDayGpDrawMax);
				mGpGachaSingleBtnGlayOut.SetActive(mGachaController.mSelectGacha.toDayGpDrawCount >= mGachaController.mSelectGacha.oneDayGpDrawMax);
				break;
			default:
				// An unknown type is only logged; the name and buttons below are still updated.
				Debug.LogError("不明なタイプのガチャ情報が来ました => " + mGachaController.mSelectGacha.gachaType);
				break;
		}

		mTxtGachaName.text = mGachaController.mSelectGacha.gachaName;

		SetGachaDrawBtn(mGachaController.mSelectGacha.gachaType == eGatchaType.GOLD_EGG_ONLY);
		SetActiveUiObj(true, true);
	}

	private void SetGachaDrawBtn(bool is_gold_gacha)
	{
		// ガチャ種別の表示切り替え
		mGoldGachaBtn.SetActive(is_gold_gacha);
		mGpGachaSingleBtn.SetActive(!is_gold_gacha);
		// With no ad settings, both the ticket amount and the get-egg button stay hidden.
		if (DB.mAdSetting != null)
		{
			// The ticket amount shows whenever a single ticket is usable, even for a GP gacha.
			// Otherwise the get-egg button shows only for a gold gacha whose ad setting enables
			// isOfferWallTapjoy.
			if (m_isEnableSingleTicket && (mUserItem != null))
			{
				// ちおぺんチケットの所持数を表示する
				mTextPonTicketAmount.text = string.Format(StaticTextLoader.GetCommonText("GachaPonTicketHaveAmount"), mUserItem.amount);
				GameObjectUtil.SetActiveWhenNeeded(mTextPonTicketObj, true);
				GameObjectUtil.SetActiveWhenNeeded(mGetGoldEggBtn, false);
			}
			else
			{
				GameObjectUtil.SetActiveWhenNeeded(mGetGoldEggBtn, is_gold_gacha && DB.mAdSetting.isOfferWallTapjoy);
				GameObjectUtil.SetActiveWhenNeeded(mTextPonTicketObj, false);
			}
		}
		else
		{
			GameObjectUtil.SetActiveWhenNeeded(mGetGoldEggBtn, false);
			GameObjectUtil.SetActiveWhenNeeded(mTextPonTicketObj, false);
		}
	}
}
