// Stand-in for Tapjoy's Unity plugin (TapjoyUnity.Tapjoy): connects a frame after the game first listens
// for the connection (the SDK connects on its own at start) and reports OnConnectSuccess; keeps the user
// values and tracked events it is given; sends nothing anywhere.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();

		static OnConnectSuccessHandler s_onConnectSuccess;
		static bool s_connecting;
		static string s_userId;
		static int s_userLevel;
		static int s_friendCount;
		static readonly Dictionary<int, string> s_cohortVariables = new Dictionary<int, string>();
		static readonly List<string> s_tracked = new List<string>();

		public static bool IsConnected { get; private set; }

		public static event OnConnectSuccessHandler OnConnectSuccess
		{
			add
			{
				s_onConnectSuccess += value;
				if (IsConnected || s_connecting) return;
				s_connecting = true;
				PluginCallbacks.Later(() =>
				{
					s_connecting = false;
					IsConnected = true;
					s_onConnectSuccess?.Invoke();
				});
			}
			remove { s_onConnectSuccess -= value; }
		}

		/// <summary>
		/// This stub never raises OnConnectFailure, while the Tapjoy SDK raises it when connecting
		/// fails.
		/// </summary>
		public static event OnConnectFailureHandler OnConnectFailure;

		public static void SetUserID(string userId) { s_userId = userId; }
		public static void SetUserLevel(int userLevel) { s_userLevel = userLevel; }
		public static void SetUserFriendCount(int friendCount) { s_friendCount = friendCount; }
		public static void SetUserCohortVariable(int variableIndex, string value) { s_cohortVariables[variableIndex] = value; }

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			// campaignId is dropped here, while the Tapjoy plugin passes it on with the purchase.
			s_tracked.Add("purchase:" + productId + ":" + currencyCode + ":" + productPrice);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
		{
			s_tracked.Add("event:" + category + ":" + name + ":" + parameter1 + ":" + parameter2 + ":" + value);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
		{
			s_tracked.Add("event:" + category + ":" + name + ":" + parameter1 + ":" + parameter2 + ":"
				+ value1Name + "=" + value1 + "," + value2Name + "=" + value2 + "," + value3Name + "=" + value3);
		}
	}
}
