/*
 * Turns a failed server response into an error popup, choosing the buttons and callbacks from the
 * result code. Setup is the single public entry point: it fills in a generic communication error
 * when given no data, lets a non-negative server button type replace the caller's, and then routes
 * by error code. The private openers hand everything to PopupManager as an untyped argument array
 * for Popup_ServerError.
 */
using UnityEngine;

public class ServerErrorManager : MonoBehaviour
{
	public delegate void OkMethod();
    public delegate void RetryMethod();

    public class ErrorData
    {
        public string error_code;
        public string error_title;
        public string error_message;
        public int server_btn_type;
        public string error_other;

        public ErrorData(string code, string title, string message, int btn_type = -1, string other = "")
        {
            error_code = code;
            error_title = title;
            error_message = message;
            server_btn_type = btn_type;
            error_other = other;
        }
    }

    /// <summary>
    /// Values run from 0 to 5 in this order; Setup casts the server's integer straight to this
    /// enum, so 3 becomes APP_RESTART.
    /// </summary>
    public enum eButtonType
    {
        YES = 0,
        RETRY,
        YES_RETRY,
        APP_RESTART,
        APP_QUIT,
        CLOSE
    }

		public ServerErrorManager()
	{
	}

		public static void Setup(ErrorData error_data, eButtonType btn_type, RetryMethod _retryMethod = null, OkMethod _yesMethod = null)
	{
		if (error_data == null)
		{
			error_data = new ErrorData(ServerResult.FAILED, "通信エラー", "通信エラーが発生しました。", -1, string.Empty);
		}
		// The server's choice overrides the caller's only where the code does not fix a type,
		// which is the default branch.
		if (error_data.server_btn_type >= 0)
		{
			btn_type = (eButtonType)error_data.server_btn_type;
		}
		switch (error_data.error_code)
		{
		// Maintenance drops both callbacks and always shows APP_QUIT.
		case ServerResult.MAINTENANCE:
			Debug.LogError("メンテナンス中");
			PopupMaintenance(error_data);
			break;
		case ServerResult.IS_BANNED:
			OpenCommonError(error_data, eButtonType.APP_QUIT, null, null);
			break;
		// Codes in this group always show a single YES button; any retry callback the caller
		// supplied is discarded.
		case ServerResult.FRIEND_APPLY_SELF:
		case ServerResult.ERROR_FOLLOW_MAX:
		case ServerResult.TARGET_FRIEND_MAX:
		case ServerResult.ERROR_REGISTERED:
		case ServerResult.FAILED_UPDATE_USER:
		case ServerResult.FAILED_APPLY_USER:
		case ServerResult.DB_ERROR_NOT_SERIAL_CODE:
		case ServerResult.DB_ERROR_REGISTERED_SERIAL_CODE:
		case ServerResult.JEWEL_SHORTAGE:
		case ServerResult.STAMINA_SHORTAGE:
		case ServerResult.MONEY_SHORTAGE:
		case ServerResult.COMPANION_PREVIOUSLY_APPLIED:
		case ServerResult.LIMIT_OVER_JEWEL:
		case ServerResult.NOT_ELAPSED_TIME:
		case ServerResult.TODAY_LIMIT_OVER:
		case ServerResult.CAN_NOT_PLAY_QUEST:
		case ServerResult.NEED_GAURD_RANK_SHORTAGE:
		case ServerResult.PRESENT_FAILURE_RECEIVE:
		case ServerResult.NOT_CLEAR_ACHIEVEMENT:
		case ServerResult.NOT_FOUND_EXCHANGE_DATA:
		case ServerResult.GACHA_MAINTENANCE:
		case ServerResult.PURCHASE_MAINTENANCE:
			OpenCommonError(error_data, eButtonType.YES, null, _yesMethod);
			break;
		// Codes in this group force APP_RESTART but still pass both caller callbacks through.
		case ServerResult.LIMIT_OVER:
		case ServerResult.EVENT_DURATION_OVER:
		case ServerResult.ACHIEVEMENT_LIMIT_OVER:
		case ServerResult.GACHA_EVENT_LIMIT_OVER:
		case ServerResult.TUTORIAL_ERROR:
			OpenCommonError(error_data, eButtonType.APP_RESTART, _retryMethod, _yesMethod);
			break;
		// The caller's yes callback is replaced here by OnClickExportComplete.
		case ServerResult.USER_EXPORT_COMPLETE:
			OpenCommonError(error_data, eButtonType.YES, null, OnClickExportComplete);
			break;
		default:
			OpenCommonError(error_data, btn_type, _retryMethod, _yesMethod);
			break;
		}
	}

		/// <summary>
		/// The array order is error data, button type, retry callback, yes callback.
		/// </summary>
		private static void OpenCommonError(ErrorData error_data, eButtonType btn_type, RetryMethod _retryMethod, OkMethod _yesMethod)
	{
		PopupManager.Instance.OpenError<Popup_ServerError>(new object[] { error_data, btn_type, _retryMethod, _yesMethod });
	}

		private static void PopupMaintenance(ErrorData _error_data)
	{
		// Only two elements are passed here, unlike the four from OpenCommonError.
		PopupManager.Instance.OpenError<Popup_ServerError>(new object[] { _error_data, eButtonType.APP_QUIT });
	}

		public static void OnClickExportComplete()
	{
	}
}
