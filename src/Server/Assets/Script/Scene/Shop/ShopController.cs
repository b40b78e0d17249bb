/*
 * Runs the shop scene. Load points the main canvas at the UI camera, and Init sorts the shop
 * catalogue into a limited-item list and a coin list, keeping only entries that pass the
 * purchase-limit and event checks. Each shop button plays a sound and, when its shop has entries,
 * moves m_eState off Standby and opens that shop's popup with SetStateStandby as the close
 * callback; otherwise it shows a common not-implemented popup. Init must run before any button
 * press, because it creates the lists the buttons read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene_Shop Controller.
/// </summary>
public class ShopController : MonoBehaviour
{
	/// <summary>
	/// 状態.
	/// </summary>
	private enum eState
	{
		/// <summary>
		/// Standby is the enum's zero value, so m_eState already reads Standby before Init sets it;
		/// the shop buttons react only in this state.
		/// </summary>
		Standby,

		/// <summary> ゴールドエッグショップ. </summary>
		GoldEggShop,

		/// <summary> 期間限定商品ショップ. </summary>
		LimititemShop,

		/// <summary> グーコインショップ. </summary>
		GudeCoinShop,
	}

	//------------------------------------------------------

	[SerializeField]
	private Canvas m_main_canvas;

	/// <summary>
	/// Shown only while the coin shop list has entries; this is set in Init and again each time the
	/// coin shop closes.
	/// </summary>
	[SerializeField]
	private GameObject m_itemExchange;

	/// <summary>
	/// Scene状態管理EnumID.
	/// </summary>
	private eState m_eState;

	// voice
	private SerifVoice m_system_voice = new SerifVoice();

	/// <summary> 期間限定アイテムショップリスト. </summary>
	private List<SystemData.ShopData> m_LimititemShopList;

	/// <summary> グーコインショップリスト. </summary>
	private List<SystemData.ShopData> m_GudeCoinShopList;

	/// <summary> 未実装ポップアップキー. </summary>
	private static readonly string POPUP_NOT_IMPLEMENTED_KEY = "NotImplemented";

	/// <summary>
	/// Load this instance.
	/// </summary>
	/// <returns>The load.</returns>
	public IEnumerator Load()
	{
		this.SetCamera(Singleton<GameManager>.Instance.GetUICamera());

		yield break;
	}

	/// <summary>
	/// Inits this instance.
	/// </summary>
	/// <returns>The init.</returns>
	public void Init()
	{
		this.m_LimititemShopList = new List<SystemData.ShopData>();
		this.m_GudeCoinShopList = new List<SystemData.ShopData>();

		// With no catalogue both lists stay empty, so the item and coin buttons fall through to
		// the not-implemented popup.
		if (DB.mShopData == null)
		{
			return;
		}

		for (int i = 0; i < DB.mShopData.Length; i++)
		{
			// 購入制限チェック、イベント表示チェック
			if (!DB.IsShopPurchaseLimit(DB.mShopData[i].id, DB.mShopData[i].limit) ||
				(DB.mShopData[i].eventId > 0 && !EventCalendar.IsEnableEvent(DB.mShopData[i].eventId)))
			{
				// An entry is dropped when DB.IsShopPurchaseLimit returns false, or when it names
				// an event (eventId above zero) that EventCalendar reports as not enabled; an
				// eventId of zero skips the event check.
				continue;
			}

			switch (DB.mShopData[i].paymentType)
			{
				// Money and GoldEgg priced entries go to the limited-item shop, Item priced
				// entries go to the coin shop, and any other payment type is left out of both.
				case GameClass.eAssetType.Money:
				case GameClass.eAssetType.GoldEgg:
					this.m_LimititemShopList.Add(DB.mShopData[i]);
					break;

				case GameClass.eAssetType.Item:
					this.m_GudeCoinShopList.Add(DB.mShopData[i]);
					break;
				default:
					break;
			}
		}

		GameObjectUtil.SetActiveWhenNeeded(this.m_itemExchange, this.m_GudeCoinShopList.Count > 0);

		this.m_eState = eState.Standby;
	}

	/// <summary>
	/// Raises the press goldegg shop event.
	/// </summary>
	public void OnPressGoldEggShop()
	{
		if (this.m_eState != eState.Standby)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// The gold egg shop reads DB.mPaymentShopData rather than either list built in Init.
		if (DB.mPaymentShopData != null && DB.mPaymentShopData.Length > 0)
		{
			// The state changes before the popup opens, so further shop presses are ignored until
			// the popup calls SetStateStandby.
			this.m_eState = eState.GoldEggShop;

			PopupManager.Instance.Open<Popup_Shop_Goldegg>(new object[]
			{
				new Action(SetStateStandby)
			});
		}
		else
		{
			// 未実装
			var noIconPopupParam = StaticTextLoader.GetWindowText(POPUP_NOT_IMPLEMENTED_KEY);
			PopupManager.Instance.CreateCommonPopup(noIconPopupParam,
				Popup_Common.eButtonType.OkOnly, null, null, false, null);
		}
	}

	/// <summary>
	/// Raises the press item shop event.
	/// </summary>
	public void OnPressItemShop()
	{
		if (this.m_eState != eState.Standby)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		if (this.m_LimititemShopList.Count > 0)
		{
			this.m_eState = eState.LimititemShop;

			PopupManager.Instance.Open<Popup_Shop_Limititem>(new object[]
			{
				this.m_LimititemShopList,
				new Action(SetStateStandby)
			});
		}
		else
		{
			// 未実装
			var popupParam = StaticTextLoader.GetWindowText(POPUP_NOT_IMPLEMENTED_KEY);
			PopupManager.Instance.CreateCommonPopup(popupParam,
				Popup_Common.eButtonType.OkOnly, null, null, false, null);
		}
	}

	/// <summary>
	/// Raises the press gude coin shop event.
	/// </summary>
	public void OnPressGudeCoinShop()
	{
		if (this.m_eState != eState.Standby)
		{
			return;
		}

		// ボタンを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		if (this.m_GudeCoinShopList.Count > 0)
		{
			this.m_eState = eState.GudeCoinShop;

			PopupManager.Instance.Open<Popup_Shop_GudeCoin>(new object[]
			{
				this.m_GudeCoinShopList,
				new Action(SetStateStandby)
			});
		}
		else
		{
			// 未実装
			s_window_text.Record noIconPopupParam = StaticTextLoader.GetWindowText(POPUP_NOT_IMPLEMENTED_KEY);
			PopupManager.Instance.CreateCommonPopup(noIconPopupParam,
				Popup_Common.eButtonType.OkOnly, null, null, false, null);
		}
	}

	/// <summary>
	/// Sets the state standby.
	/// </summary>
	private void SetStateStandby()
	{
		// Only after the coin shop closes is its list filtered again with the same checks as Init,
		// so entries that reached their purchase limit or whose event stopped being enabled while
		// it was open drop out; the limited-item list keeps its Init contents.
		if (this.m_eState == eState.GudeCoinShop)
		{
			// 購入制限チェック、イベント表示チェック
			List<SystemData.ShopData> l_newlist = new List<SystemData.ShopData>();
			for (int i = 0; i < this.m_GudeCoinShopList.Count; i++)
			{
				if (!DB.IsShopPurchaseLimit(this.m_GudeCoinShopList[i].id, this.m_GudeCoinShopList[i].limit) ||
					(this.m_GudeCoinShopList[i].eventId > 0 && !EventCalendar.IsEnableEvent(this.m_GudeCoinShopList[i].eventId)))
				{
					continue;
				}

				l_newlist.Add(this.m_GudeCoinShopList[i]);
			}
			this.m_GudeCoinShopList = l_newlist;

			GameObjectUtil.SetActiveWhenNeeded(this.m_itemExchange, this.m_GudeCoinShopList.Count > 0);
		}

		this.m_eState = eState.Standby;
	}

	/// <summary>
	/// Raises the press back scene event.
	/// </summary>
	public void OnPressBackScene()
	{
		// キャンセルを押したSE
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

		// Returns to whatever scene SceneManager holds as the previous one, regardless of
		// m_eState.
		Singleton<SceneManager>.Instance.ChangeScene(Singleton<SceneManager>.Instance.PrevScene);
	}

	/// <summary>
	/// カメラをシーンに適用する.
	/// </summary>
	/// <param name="_camera">カメラ.</param>
	private void SetCamera(Camera _camera)
	{
		if (this.m_main_canvas != null)
		{
			this.m_main_canvas.worldCamera = _camera;
			this.m_main_canvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
	}
}
