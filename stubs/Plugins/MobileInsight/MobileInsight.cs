// Stand-in for Yahoo! JAPAN's MobileInsight Unity SDK (MobileInsight): the component holds the app's id
// and secret; each Send*Event records the event and what it was given (SentEvents) and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class MobileInsight : MonoBehaviour
{
	/// <summary>One event as the game handed it to the SDK.</summary>
	public sealed class SentEvent
	{
		public readonly string Name;
		public readonly object[] Args;
		internal SentEvent(string name, object[] args) { Name = name; Args = args; }
		public override string ToString() { return Name + "(" + string.Join(", ", Args) + ")"; }
	}

	static readonly List<SentEvent> s_sent = new List<SentEvent>();

	public string Android_APP_ID;
	public string Android_APP_SECRET;

	/// <summary>The events sent so far, oldest first.</summary>
	public static IReadOnlyList<SentEvent> SentEvents { get { return s_sent; } }

	static void Record(string name, params object[] args)
	{
		s_sent.Add(new SentEvent(name, args));
	}

	public static void SendSessionStartEvent() { Record("SessionStart"); }

	public static void SendViewProductEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("ViewProduct", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendAddCartEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("AddCart", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendViewBasketEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("ViewBasket", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendCheckOutEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("CheckOut", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendPaymentInfoEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("PaymentInfo", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendAddFavoriteEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, bool newCustomer, string inDate, string outDate)
	{ Record("AddFavorite", currency, Copy(items), newCustomer, inDate, outDate); }

	public static void SendPurchaseEvent(MobileInsightCurrency currency, List<MobileInsightItem> items, string orderId, bool newCustomer, string inDate, string outDate)
	{ Record("Purchase", currency, Copy(items), orderId, newCustomer, inDate, outDate); }

	public static void SendSearchEvent(string query) { Record("Search", query); }

	public static void SendShareEvent(string method, string contentName, string contentType, MIEventContentType contentId)
	{ Record("Share", method, contentName, contentType, contentId); }

	public static void SendReviewEvent(int rate, string contentName, string contentType, string contentId)
	{ Record("Review", rate, contentName, contentType, contentId); }

	public static void SendLoginEvent(string method, bool success, string status) { Record("Login", method, success, status); }
	public static void SendInviteEvent(string method) { Record("Invite", method); }
	public static void SendStartLevelEvent(string eventName, int level) { Record("StartLevel", eventName, level); }
	public static void SendEndLevelEvent(string eventName, int achievement, bool success) { Record("EndLevel", eventName, achievement, success); }
	public static void SendTutorialEvent(string contentId, bool success) { Record("Tutorial", contentId, success); }

	public static void SendCustom1Event(string value1, string value2, string value3, string value4) { Record("Custom1", value1, value2, value3, value4); }
	public static void SendCustom2Event(string value1, string value2, string value3, string value4) { Record("Custom2", value1, value2, value3, value4); }
	public static void SendCustom3Event(string value1, string value2, string value3, string value4) { Record("Custom3", value1, value2, value3, value4); }

	static MobileInsightItem[] Copy(List<MobileInsightItem> items) { return items == null ? new MobileInsightItem[0] : items.ToArray(); }
}

/// <summary>Stand-in for the MobileInsight SDK's currencies.</summary>
public enum MICurrencyType
{
	JPY,
}

/// <summary>Stand-in for the MobileInsight SDK's content types of a share.</summary>
public enum MIEventContentType
{
	Others,
}
