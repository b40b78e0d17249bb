/*
 * Forwards analytics calls from Unity C# to an Android Java SDK through JNI proxies. Every public
 * method creates short-lived Java objects or class handles, calls into the SDK, and releases the
 * proxies through nested using blocks so that no JNI reference outlives the call. Event methods
 * build an SDK event object, fill it through setters with values passed through
 * MobileInsightBindingUtil, and hand it to SendEvent. User methods read the SDK's user data with
 * GetUser, change it, and write it back with the private SetUser. Two static flags make StartTrack
 * and the OpenBrowser pair run at most once; no other method reads them, so callers decide the
 * order of calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Binding On Android.
/// </summary>
public class MobileInsightBindingAndroid
{
	/// <summary>
	/// Set on the first StartTrack call. Every later call returns without touching Java, so the app
	/// ID and secret from the first call are the only ones init ever receives.
	/// </summary>
	private static bool isStartTrack = false;

	#region Public Method

	/// <summary>
	/// Initializes the SDK with the app's Application object, reached through
	/// UnityPlayer.currentActivity, together with the given ID and secret.
	/// </summary>
	public static void StartTrack(string appID, string appSecret)
	{
		// The flag flips before the JNI calls run, so it records that init was attempted rather
		// than that it finished.
		if (!isStartTrack) {
			isStartTrack = true;

			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					// getApplication yields the application-level context, and init receives that
					// rather than the activity. The using blocks release the class, activity and
					// application proxies in reverse order once init returns.
					using (AndroidJavaObject applicationContext = jo.Call<AndroidJavaObject>("getApplication")) {
						using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
							miJavaClass.CallStatic("init", applicationContext, appID, appSecret);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shared by both OpenBrowser overloads. Once either overload has run, calls to both become
	/// no-ops.
	/// </summary>
	private static bool isOpenBrowser;

	/// <summary>
	/// Opens the SDK browser flow with the current activity as the only argument.
	/// </summary>
	public static void OpenBrowser()
	{
		if (!isOpenBrowser) {
			isOpenBrowser = true;

			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
						miJavaClass.CallStatic("openBrowser", jo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as the overload above, but it also passes urlSchemeHost, which selects the Java
	/// openBrowser that takes a String after the activity.
	/// </summary>
	public static void OpenBrowser(string urlSchemeHost)
	{
		if (!isOpenBrowser) {
			isOpenBrowser = true;

			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
						miJavaClass.CallStatic("openBrowser", jo, urlSchemeHost);
					}
				}
			}
		}
	}

	/// <summary>
	/// The start-session event carries no fields, so it goes straight to SendEvent.
	/// </summary>
	public static void SendStartSessionEvent()
	{
		using (AndroidJavaObject miStartSessionObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIStartSessionEvent")) {
			SendEvent(miStartSessionObj);
		}
	}

	/// <summary>
	/// Builds a view-listing event by running currency, all items, the new-customer flag and the in
	/// and out dates through setters before sending it. The same shape repeats for the
	/// view-product, add-cart, view-basket, check-out, payment-info and add-favorite events.
	/// </summary>
	public static void SendViewListingEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIViewListingEvent")) {
			// The brace-less using scopes currencyObj around the single setCurrency call. The
			// reference returned by the setter is disposed at once, and only the call's effect on
			// miEventObj is kept.
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			// A null or empty itemList still yields an empty java.util.ArrayList, so addItem
			// always receives a list object.
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			// Both date strings pass through ValidateDateString before they reach the Java setters
			// setIn and setOut.
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the view-product event class.
	/// </summary>
	public static void SendViewProductEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIViewProductEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the add-cart event class.
	/// </summary>
	public static void SendAddCartEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIAddCartEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the view-basket event class.
	/// </summary>
	public static void SendViewBasketEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIViewBasketEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the check-out event class.
	/// </summary>
	public static void SendCheckOutEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MICheckOutEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// A purchase event needs at least one item, because its Java constructor takes the currency
	/// and the first item as arguments. The remaining items are added afterward.
	/// </summary>
	public static void SendPurchaseEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, string orderID, bool newCustomer, string inDate, string outDate)
	{
		// With a null or empty list this method logs an error and sends nothing. The setter-based
		// item events send an empty list in the same case.
		if (itemList == null || itemList.Count < 1) {
			Debug.LogError("MobileInsightItem object is nothing!");
			return;
		}

		// The results of CreateCurrency and CreateItem go straight into the constructor as
		// arguments, with no setCurrency call.
		using (AndroidJavaObject miEventObj =
			   new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIPurchaseEvent", CreateCurrency(currency), CreateItem(itemList[0]))) {
			// Example: with three items, item 0 already went to the constructor, and GetRange(1,
			// 2) yields items 1 and 2 for addItem. With one item this step is skipped, so no empty
			// list is added.
			if (itemList.Count > 1) {
				using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList.GetRange(1, itemList.Count - 1))) {
					using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
				}
			}
			// orderID becomes the event's id through setId after string validation.
			using (miEventObj.Call<AndroidJavaObject>("setId", MobileInsightBindingUtil.ValidateString(orderID))) { }
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the payment-info event class.
	/// </summary>
	public static void SendPaymentInfoEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIPaymentInfoEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendViewListingEvent, on the add-favorite event class.
	/// </summary>
	public static void SendAddFavoriteEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, bool newCustomer, string inDate, string outDate)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIAddFavoriteEvent")) {
			using (AndroidJavaObject currencyObj = CreateCurrency(currency))
				using (miEventObj.Call<AndroidJavaObject>("setCurrency", currencyObj)) { }
			using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList)) {
				using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
			}
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// The search event carries only the query string.
	/// </summary>
	public static void SendSearchEvent(string query)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MISearchEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setQuery", MobileInsightBindingUtil.ValidateString(query))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// contentID is an int here, so setContentId is resolved with a Java int argument.
	/// SendReviewEvent and SendTutorialEvent pass a string to the same setter name.
	/// </summary>
	public static void SendShareEvent(string method, string contentName, string contentType, int contentID)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIShareEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setMethod", MobileInsightBindingUtil.ValidateString(method))) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentName", MobileInsightBindingUtil.ValidateString(contentName))) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentType", MobileInsightBindingUtil.ValidateString(contentType))) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentId", contentID)) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// rate is passed unchanged as an int. Only the string fields go through ValidateString.
	/// </summary>
	public static void SendReviewEvent(int rate, string contentName, string contentType, string contentID)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIReviewEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setRate", rate)) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentName", MobileInsightBindingUtil.ValidateString(contentName))) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentType", MobileInsightBindingUtil.ValidateString(contentType))) { }
			using (miEventObj.Call<AndroidJavaObject>("setContentId", MobileInsightBindingUtil.ValidateString(contentID))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Sign-up and login call the same three setters (method, success flag, status) and differ only
	/// in the Java event class they create.
	/// </summary>
	public static void SendSignUpEvent(string method, bool success, string status)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MISignUpEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setMethod", MobileInsightBindingUtil.ValidateString(method))) { }
			using (miEventObj.Call<AndroidJavaObject>("setSuccess", success)) { }
			using (miEventObj.Call<AndroidJavaObject>("setStatus", MobileInsightBindingUtil.ValidateString(status))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same field sequence as SendSignUpEvent, on the login event class.
	/// </summary>
	public static void SendLoginEvent(string method, bool success, string status)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MILoginEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setMethod", MobileInsightBindingUtil.ValidateString(method))) { }
			using (miEventObj.Call<AndroidJavaObject>("setSuccess", success)) { }
			using (miEventObj.Call<AndroidJavaObject>("setStatus", MobileInsightBindingUtil.ValidateString(status))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// The invite event records only the method string.
	/// </summary>
	public static void SendInviteEvent(string method)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIInviteEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setMethod", MobileInsightBindingUtil.ValidateString(method))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// The event string is validated, while level goes to setUiLevel with no range check on the C#
	/// side.
	/// </summary>
	public static void SendStartLevelEvent(string eventStr, int level)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIStartLevelEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setEvent", MobileInsightBindingUtil.ValidateString(eventStr))) { }
			using (miEventObj.Call<AndroidJavaObject>("setUiLevel", level)) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// After the event string, achievement goes to setUiAchievement and success goes to setSuccess.
	/// </summary>
	public static void SendEndLevelEvent(string eventStr, int achievement, bool success)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIEndLevelEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setEvent", MobileInsightBindingUtil.ValidateString(eventStr))) { }
			using (miEventObj.Call<AndroidJavaObject>("setUiAchievement", achievement)) { }
			using (miEventObj.Call<AndroidJavaObject>("setSuccess", success)) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// contentID is a string here and is validated before setContentId, unlike the int form in
	/// SendShareEvent.
	/// </summary>
	public static void SendTutorialEvent(string contentID, bool success)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MITutorialEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setContentId", MobileInsightBindingUtil.ValidateString(contentID))) { }
			using (miEventObj.Call<AndroidJavaObject>("setSuccess", success)) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// The scheme argument is passed to setDeepLinkUri as the whole deep-link value.
	/// </summary>
	public static void SendDeeplinkEvent(string scheme)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIDeepLinkEvent")) {
			using (miEventObj.Call<AndroidJavaObject>("setDeepLinkUri", MobileInsightBindingUtil.ValidateString(scheme))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// value1 through value4 map in order to setKey1 through setKey4. The three custom event
	/// methods differ only in the Java class they create.
	/// </summary>
	public static void SendCustom1Event(string value1, string value2, string value3, string value4)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MICustomEvent1")) {
			using (miEventObj.Call<AndroidJavaObject>("setKey1", MobileInsightBindingUtil.ValidateString(value1))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey2", MobileInsightBindingUtil.ValidateString(value2))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey3", MobileInsightBindingUtil.ValidateString(value3))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey4", MobileInsightBindingUtil.ValidateString(value4))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same key mapping as SendCustom1Event, on the second custom event class.
	/// </summary>
	public static void SendCustom2Event(string value1, string value2, string value3, string value4)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MICustomEvent2")) {
			using (miEventObj.Call<AndroidJavaObject>("setKey1", MobileInsightBindingUtil.ValidateString(value1))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey2", MobileInsightBindingUtil.ValidateString(value2))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey3", MobileInsightBindingUtil.ValidateString(value3))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey4", MobileInsightBindingUtil.ValidateString(value4))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Uses the same key mapping as SendCustom1Event, on the third custom event class.
	/// </summary>
	public static void SendCustom3Event(string value1, string value2, string value3, string value4)
	{
		using (AndroidJavaObject miEventObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MICustomEvent3")) {
			using (miEventObj.Call<AndroidJavaObject>("setKey1", MobileInsightBindingUtil.ValidateString(value1))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey2", MobileInsightBindingUtil.ValidateString(value2))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey3", MobileInsightBindingUtil.ValidateString(value3))) { }
			using (miEventObj.Call<AndroidJavaObject>("setKey4", MobileInsightBindingUtil.ValidateString(value4))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Mirrors SendPurchaseEvent. It applies the same item-count guard, puts the first item in the
	/// constructor and adds the remaining items through addItem, then sets the id, the customer
	/// flag and the dates.
	/// </summary>
	public static void SendReservationEvent(MobileInsightCurrency currency, List<MobileInsightItem> itemList, string orderID, bool newCustomer, string inDate, string outDate)
	{
		if (itemList == null || itemList.Count < 1) {
			Debug.LogError("MobileInsightItem object is nothing!");
			return;
		}

		using (AndroidJavaObject miEventObj =
			   new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIReservationEvent", CreateCurrency(currency), CreateItem(itemList[0]))) {
			if (itemList.Count > 1) {
				using (AndroidJavaObject itemListObj = CreateItemArrayList(itemList.GetRange(1, itemList.Count - 1))) {
					using (miEventObj.Call<AndroidJavaObject>("addItem", itemListObj)) { }
				}
			}
			using (miEventObj.Call<AndroidJavaObject>("setId", MobileInsightBindingUtil.ValidateString(orderID))) { }
			using (miEventObj.Call<AndroidJavaObject>("setNewCustomer", newCustomer)) { }
			using (miEventObj.Call<AndroidJavaObject>("setIn", MobileInsightBindingUtil.ValidateDateString(inDate))) { }
			using (miEventObj.Call<AndroidJavaObject>("setOut", MobileInsightBindingUtil.ValidateDateString(outDate))) { }
			SendEvent(miEventObj);
		}
	}

	/// <summary>
	/// Follows a read-modify-write pattern: GetUser fetches the SDK's user object, the four setters
	/// change it in Java, and the object is written back through setUserData.
	/// </summary>
	public static void SetUser(int gender, string customerID, int birthYear, string attribute)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setGender", gender);
			miUserObj.Call("setId", MobileInsightBindingUtil.ValidateString(customerID));
			miUserObj.Call("setBirth", birthYear);
			miUserObj.Call("setAttribute", MobileInsightBindingUtil.ValidateString(attribute));
			// Resolves by argument type to the private SetUser(AndroidJavaObject), not to this
			// four-argument method.
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// Changes only the gender. Other fields keep whatever getUserData returned.
	/// </summary>
	public static void SetUserGender(int gender)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setGender", gender);
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// The customer ID is validated before setId, and the user is then written back.
	/// </summary>
	public static void SetUserCustomerID(string customerID)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setId", MobileInsightBindingUtil.ValidateString(customerID));
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// birthYear goes to setBirth unchanged as an int.
	/// </summary>
	public static void SetUserBirthYear(int birthYear)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setBirth", birthYear);
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// Sets the single attribute value. The two-argument overload below writes keyed attributes
	/// instead.
	/// </summary>
	public static void SetUserAttribute(string attribute)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setAttribute", MobileInsightBindingUtil.ValidateString(attribute));
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// Stores a keyed attribute through setAttributes, with both the key and the value validated.
	/// </summary>
	public static void SetUserAttribute(string key, string attribute)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setAttributes", MobileInsightBindingUtil.ValidateString(key), MobileInsightBindingUtil.ValidateString(attribute));
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// Removes the keyed attribute named by key through deleteAttributes, then writes the user
	/// back.
	/// </summary>
	public static void DeleteUserAttribute(string key)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("deleteAttributes", MobileInsightBindingUtil.ValidateString(key));
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// The mail address is validated before setMailAddress, and the user is then written back.
	/// </summary>
	public static void SetUserMailAddress(string mailAddress)
	{
		using (AndroidJavaObject miUserObj = GetUser()) {
			miUserObj.Call("setMailAddress", MobileInsightBindingUtil.ValidateString(mailAddress));
			SetUser(miUserObj);
		}
	}

	/// <summary>
	/// Toggles the SDK debug flag with a static call that does not read isStartTrack.
	/// </summary>
	public static void SetDebug(bool isDebug)
	{
		using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
			miJavaClass.CallStatic("setDebug", isDebug);
		}
	}

	#endregion Public Method

	#region Private Method

	/// <summary>
	/// Maps the C# currency to a Java currency object through the static soft or hard factory,
	/// chosen by IsSoft. The caller owns the returned proxy.
	/// </summary>
	private static AndroidJavaObject CreateCurrency(MobileInsightCurrency currency)
	{
		AndroidJavaObject currencyObj;
		using (AndroidJavaClass miCurrencyJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MICurrency")) {
			// A null currency falls back to the hard factory with an empty string instead of
			// skipping the currency.
			if (currency != null)
				currencyObj = currency.IsSoft ?
				miCurrencyJavaClass.CallStatic<AndroidJavaObject>("soft", MobileInsightBindingUtil.ValidateCurrencyType(currency.Currency)) :
				miCurrencyJavaClass.CallStatic<AndroidJavaObject>("hard", MobileInsightBindingUtil.ValidateCurrencyType(currency.Currency));
			else
				currencyObj = miCurrencyJavaClass.CallStatic<AndroidJavaObject>("hard", string.Empty);
		}
		// Only the class handle is disposed on leaving the using block. currencyObj is a separate
		// reference and stays usable by the caller.
		return currencyObj;
	}

	/// <summary>
	/// Builds a Java event item, and for a null item it returns one that keeps its constructor
	/// defaults.
	/// </summary>
	private static AndroidJavaObject CreateItem(MobileInsightItem item)
	{
		// The constructor needs an id, a price and a quantity, so it is seeded with an empty id,
		// 0.0 and 0. The explicit casts select the Java (String, double, int) signature.
		AndroidJavaObject itemObj = new AndroidJavaObject("jp.co.yahoo.android.mobileinsight.defaultevent.MIEventItems",
				string.Empty, (double)0, (int)0);
		// For a null item the seeded defaults are what gets sent.
		if (item != null) {
			using (itemObj.Call<AndroidJavaObject>("setId", MobileInsightBindingUtil.ValidateItemID(item.ItemID))) { }
			// Price is cast to double to match the Java parameter of setPrice.
			using (itemObj.Call<AndroidJavaObject>("setPrice", (double)item.Price)) { }
			using (itemObj.Call<AndroidJavaObject>("setQuantity", item.Quantity)) { }
		}
		return itemObj;
	}

	/// <summary>
	/// Converts each item through CreateItem into a new java.util.ArrayList and returns the list
	/// for the caller to dispose.
	/// </summary>
	private static AndroidJavaObject CreateItemArrayList(List<MobileInsightItem> itemList)
	{
		AndroidJavaObject itemListObj = new AndroidJavaObject("java.util.ArrayList");
		if (itemList != null) {
			for (int i = 0; i < itemList.Count; i++) {
				// Each item proxy is disposed right after add. The Java list holds its own
				// reference, so the item stays in the list.
				using (AndroidJavaObject itemObj = CreateItem(itemList[i])) {
					itemListObj.Call<bool>("add", itemObj);
				}
			}
		}
		return itemListObj;
	}

	/// <summary>
	/// Every event passes through here to the SDK's static addEvent once its fields are filled.
	/// </summary>
	private static void SendEvent(AndroidJavaObject miEvent)
	{
		using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
			miJavaClass.CallStatic("addEvent", miEvent);
		}
	}

	/// <summary>
	/// Returns the SDK's current user object. The caller owns the proxy, which is why every user
	/// method wraps it in using.
	/// </summary>
	private static AndroidJavaObject GetUser()
	{
		AndroidJavaObject user;
		using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
			user = miJavaClass.CallStatic<AndroidJavaObject>("getUserData");
		}
		return user;
	}

	/// <summary>
	/// Writes a modified user object back with setUserData and pairs with GetUser.
	/// </summary>
	private static void SetUser(AndroidJavaObject miUser)
	{
		using (AndroidJavaClass miJavaClass = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
			miJavaClass.CallStatic("setUserData", miUser);
		}
	}

	#endregion Private Method
}
