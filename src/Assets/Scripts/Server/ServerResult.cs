/*
 * Defines the result code strings a server response can carry and static helpers that read single
 * fields out of a JSON response with MiniJSON. Each getter deserializes the raw text on its own
 * and falls back to a fixed default when the input is null, the parse yields null, or the key is
 * absent. ServerErrorManager.Setup switches on these constants to choose a popup layout. Only
 * IsSuccess tolerates text before the JSON object; the other getters parse the whole string as
 * given.
 */
using System.Collections;
using MiniJSON;
using UnityEngine;

public class ServerResult : MonoBehaviour
{
    public const string SUCCESS = "SUCCESS";
    public const string FAILED = "FAILED";
    public const string LIMIT_OVER = "LIMIT_OVER";
    public const string EVENT_DURATION_OVER = "EVENT_DURATION_OVER";
    public const string MAINTENANCE = "MAINTENANCE";
    public const string IS_BANNED = "IS_BANNED";
    public const string USER_EXPORT_COMPLETE = "USER_EXPORT_COMPLETE";
    public const string FRIEND_APPLY_SELF = "FRIEND_APPLY_SELF";
    public const string ERROR_FOLLOW_MAX = "ERROR_FOLLOW_MAX";
    public const string TARGET_FRIEND_MAX = "TARGET_FRIEND_MAX";
    public const string ERROR_REGISTERED = "ERROR_REGISTERED";
    public const string FAILED_UPDATE_USER = "FAILED_UPDATE_USER";
    public const string FAILED_APPLY_USER = "FAILED_APPLY_USER";
    public const string DB_ERROR_NOT_SERIAL_CODE = "DB_ERROR_NOT_SERIAL_CODE";
    public const string DB_ERROR_REGISTERED_SERIAL_CODE = "DB_ERROR_REGISTERED_SERIAL_CODE";
    public const string ACHIEVEMENT_LIMIT_OVER = "ACHIEVEMENT_LIMIT_OVER";
    public const string JEWEL_SHORTAGE = "JEWEL_SHORTAGE";
    public const string STAMINA_SHORTAGE = "STAMINA_SHORTAGE";
    public const string MONEY_SHORTAGE = "MONEY_SHORTAGE";
    public const string COMPANION_PREVIOUSLY_APPLIED = "COMPANION_PREVIOUSLY_APPLIED";
    public const string LIMIT_OVER_JEWEL = "LIMIT_OVER_JEWEL";
    public const string NOT_ELAPSED_TIME = "NOT_ELAPSED_TIME";
    public const string TODAY_LIMIT_OVER = "TODAY_LIMIT_OVER";
    public const string CAN_NOT_PLAY_QUEST = "CAN_NOT_PLAY_QUEST";
    public const string NEED_GAURD_RANK_SHORTAGE = "NEED_GAURD_RANK_SHORTAGE";
    public const string GACHA_EVENT_LIMIT_OVER = "GACHA_EVENT_LIMIT_OVER";
    public const string PRESENT_FAILURE_RECEIVE = "PRESENT_FAILURE_RECEIVE";
    public const string NOT_CLEAR_ACHIEVEMENT = "NOT_CLEAR_ACHIEVEMENT";
    public const string NOT_FOUND_EXCHANGE_DATA = "NOT_FOUND_EXCHANGE_DATA";
    public const string TUTORIAL_ERROR = "TUTORIAL_ERROR";
    /// <summary>
    /// PURCHASE_COUNT_MAX has no case in ServerErrorManager.Setup, so it takes the default branch
    /// and uses the caller's or the server's button type.
    /// </summary>
    public const string PURCHASE_COUNT_MAX = "PURCHASE_COUNT_MAX";
    public const string GACHA_MAINTENANCE = "GACHA_MAINTENANCE";
    public const string PURCHASE_MAINTENANCE = "PURCHASE_MAINTENANCE";

    /// <summary>
    /// Keys looked up in the top-level JSON object; NAME_RESULT holds both the success flag and the
    /// error code.
    /// </summary>
    private const string NAME_RESULT = "result";
    private const string NAME_ERROR_TIEL = "error_title";
    private const string NAME_ERROR_MESSAGE = "error_message";
    private const string NAME_ERROR_BTN_TYPE = "server_btn_type";
    private const string NAME_ERROR_OTHER = "error_other";

		public ServerResult()
	{
	}

		public static bool IsSuccess(string res_str)
	{
		if (res_str == null)
		{
			return false;
		}
		// For "Notice{\"result\":\"SUCCESS\"}", jsonStart is 6, so "Notice" is logged as an error
		// and the remaining text parses to true.
		int jsonStart = res_str.IndexOf('{');
		if (jsonStart > 0)
		{
			Debug.LogError(res_str.Substring(0, jsonStart));
		}
		// No opening brace at all means the response is not JSON; it is logged as a warning and
		// treated as failure.
		if (jsonStart < 0)
		{
			Debug.LogWarning(res_str);
			return false;
		}
		res_str = res_str.Substring(jsonStart);
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_RESULT] == null)
		{
			return false;
		}
		return json[NAME_RESULT].ToString() == SUCCESS;
	}

		/// <summary>
		/// Reads the same field as GetErrorCode but falls back to FAILED instead of null, so
		/// callers always get a comparable code.
		/// </summary>
		public static string GetResult(string res_str)
	{
		if (res_str == null)
		{
			return FAILED;
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_RESULT] == null)
		{
			return FAILED;
		}
		return json[NAME_RESULT].ToString();
	}

		public static string GetErrorTitle(string res_str)
	{
		if (res_str == null)
		{
			return "通信エラー";
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_ERROR_TIEL] == null)
		{
			return "通信エラー";
		}
		// The value is URL-unescaped first, then each literal backslash-n pair becomes a real
		// newline, so "a%20b\\nc" turns into "a b", a line break, then "c".
		return WWW.UnEscapeURL(json[NAME_ERROR_TIEL].ToString()).Replace("\\n", "\n");
	}

		public static string GetErrorMessage(string res_str)
	{
		if (res_str == null)
		{
			return "通信エラーが発生しました。";
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_ERROR_MESSAGE] == null)
		{
			return "通信エラーが発生しました。";
		}
		return WWW.UnEscapeURL(json[NAME_ERROR_MESSAGE].ToString()).Replace("\\n", "\n");
	}

		/// <summary>
		/// The -1 fallback matches the ErrorData default, which Setup reads as "no server
		/// override".
		/// </summary>
		public static int GetErrorBtnType(string res_str)
	{
		if (res_str == null)
		{
			return -1;
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_ERROR_BTN_TYPE] == null)
		{
			return -1;
		}
		// A value such as "2" parses to 2, which is YES_RETRY; a non-numeric value makes int.Parse
		// throw a FormatException.
		return int.Parse(json[NAME_ERROR_BTN_TYPE].ToString());
	}

		/// <summary>
		/// Returns null rather than FAILED when the result is missing, letting callers tell an
		/// absent code from a FAILED one.
		/// </summary>
		public static string GetErrorCode(string res_str)
	{
		if (res_str == null)
		{
			return null;
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_RESULT] == null)
		{
			return null;
		}
		return json[NAME_RESULT].ToString();
	}

		/// <summary>
		/// Falls back to an empty string, which matches the ErrorData constructor's default for
		/// this field.
		/// </summary>
		public static string GetErrorOther(string res_str)
	{
		if (res_str == null)
		{
			return string.Empty;
		}
		IDictionary json = (IDictionary)Json.Deserialize(res_str);
		if (json == null || json[NAME_ERROR_OTHER] == null)
		{
			return string.Empty;
		}
		return WWW.UnEscapeURL(json[NAME_ERROR_OTHER].ToString()).Replace("\\n", "\n");
	}
}
