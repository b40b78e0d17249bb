/*
 * Queues requests to a game server and runs them one at a time as coroutines on a singleton
 * component. Callers add a ConnectionRequest through RequestConnection. Update starts
 * ExecuteConnection whenever the queue has entries and no request is in flight, and
 * ExecuteConnection dispatches the head request by type to an endpoint method. Each endpoint
 * method packs its fields into BinaryPacker, sets a URL and a callback name, and waits on Send,
 * which adds the common header, posts the data, checks the binary response header and runs the
 * named callback to copy parsed sections into DB. The head request is removed only after success
 * or a cancel; other failures open a popup whose buttons retry or cancel that same request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The fields success, error, versionUp and isDataMove are rewritten by each Send and read by
/// ExecuteConnection right after it, so they describe only the latest request.
/// </summary>
public class NetManager : Singleton<NetManager>
{
	/// <summary>
	/// Request headers reused for every post. They start with the form content type, and Send adds
	/// or replaces a Cookie entry from the server's Set-Cookie so later requests carry it back.
	/// </summary>
	private Dictionary<string, string> header;

	public DB db;

	public GameObject connectingIcon;

	public NetworkError error;

	public bool success;

	/// <summary>
	/// Pending requests in arrival order. Index 0 is the request in flight and stays in the list
	/// until Cleanup removes it, so retry and cancel both act on it.
	/// </summary>
	public List<ConnectionRequest> connectionBuffer;

	/// <summary>
	/// True when no request is in flight. ExecuteConnection clears it, and only Cleanup or
	/// RetryLastConnection set it again.
	/// </summary>
	public bool connectionAvailable;

	public bool versionUp;

	public bool isDataMove;

	/// <summary>
	/// While true, Update starts no queued request. Its value comes from the useFade argument of
	/// the latest RequestConnection call.
	/// </summary>
	private bool lockUntilFade;

	public int abVersion;

	public int abSizeMb;

	private const float HIDE_CONNECTING_DELAY = 0.2f;

	/// <summary>
	/// Countdown in seconds until the connecting icon is hidden; zero means no hide is pending.
	/// </summary>
	private float askHideConnecting;

	private float lastConnectionTime;

	/// <summary>
	/// Idle time in seconds after which the next request is preceded by an INIT request.
	/// </summary>
	private float sessionResetTime;

	private static ServerErrorManager.OkMethod apo;

	public NetManager()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("Content-Type", "application/x-www-form-urlencoded");
		header = dictionary;
		connectionAvailable = true;
		// 1800 seconds is 30 minutes, compared against differences of Time.realtimeSinceStartup in
		// ExecuteConnection.
		sessionResetTime = 1800f;
	}

	public void Awake()
	{
		connectionBuffer = new List<ConnectionRequest>();
		db = new DB();
		db.Init();
		// Starting the idle clock here means requests made within 1800 seconds of Awake get no
		// INIT request inserted ahead of them.
		lastConnectionTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		// ExecuteConnection clears connectionAvailable before its first yield, and StartCoroutine
		// runs a coroutine synchronously up to that yield. Only one execution therefore starts,
		// even though this check runs every frame.
		if (connectionAvailable && !lockUntilFade && connectionBuffer.Count > 0)
		{
			StartCoroutine(ExecuteConnection());
		}
		if (askHideConnecting > 0f)
		{
			// Counted down with TimeManager.deltaTime, so after the 0.2 set at the end of a
			// request the icon goes off about 0.2 seconds later.
			askHideConnecting -= TimeManager.deltaTime;
			if (askHideConnecting <= 0f)
			{
				askHideConnecting = 0f;
				connectingIcon.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only appends; the request runs in a later frame through Update. Passing useFade as true sets
	/// lockUntilFade, which holds back every queued request, not only this one, for as long as it
	/// stays true.
	/// </summary>
	public void RequestConnection(ConnectionRequest conn, bool useFade = false)
	{
		lockUntilFade = useFade;
		connectionBuffer.Add(conn);
	}

	/// <summary>
	/// Runs the head request to completion, then either finishes it and notifies its sender or
	/// opens an error popup. Update is its only starter here.
	/// </summary>
	public IEnumerator ExecuteConnection()
	{
		// If more than sessionResetTime seconds passed since the last request started, an INIT
		// request goes to the front and runs in this pass, leaving the caller's request at index 1
		// for the next pass. Example: last start at 100 s and now 2000 s gives a gap of 1900,
		// which is above 1800, so INIT runs first.
		if (Time.realtimeSinceStartup - lastConnectionTime > sessionResetTime)
		{
			connectionBuffer.Insert(0, new ConnectionRequest(CONNECTION_TYPE.INIT, true));
		}
		lastConnectionTime = Time.realtimeSinceStartup;
		connectionAvailable = false;
		// The head is run but not removed. It stays queued until success or a cancel calls
		// Cleanup.
		ConnectionRequest request = connectionBuffer[0];
		if (request.isAnimFlag)
		{
			connectingIcon.SetActive(true);
		}
		// Each case waits for the endpoint coroutine, which waits for Send and its response
		// callback, so success and error are final when the switch ends. NONE sends nothing, so
		// success keeps whatever the previous request left.
		switch (request.type)
		{
		case CONNECTION_TYPE.NONE:
			break;
		case CONNECTION_TYPE.INIT:
			yield return StartCoroutine(Init(request));
			break;
		case CONNECTION_TYPE.GET_ALL:
			yield return StartCoroutine(GetAll(request));
			break;
		case CONNECTION_TYPE.SET_USER_NAME:
			yield return StartCoroutine(SetUserName(request));
			break;
		case CONNECTION_TYPE.GET_INFO:
			yield return StartCoroutine(GetInfo(request));
			break;
		case CONNECTION_TYPE.BEGIN_STAGE:
			yield return StartCoroutine(BeginStage(request));
			break;
		case CONNECTION_TYPE.UPDATE_STAGE:
			yield return StartCoroutine(UpdateStage(request));
			break;
		case CONNECTION_TYPE.FINISH_STAGE:
			yield return StartCoroutine(FinishStage(request));
			break;
		case CONNECTION_TYPE.GET_FIELD_BOX:
			yield return StartCoroutine(GetFieldBox(request));
			break;
		case CONNECTION_TYPE.USE_FIELD_ITEM:
			yield return StartCoroutine(UseFieldItem(request));
			break;
		case CONNECTION_TYPE.REVIVAL_STAGE:
			yield return StartCoroutine(RevivalStage(request));
			break;
		case CONNECTION_TYPE.GET_GACHA:
			yield return StartCoroutine(GetGacha(request));
			break;
		case CONNECTION_TYPE.DRAW_GACHA:
			yield return StartCoroutine(DrawGacha(request));
			break;
		case CONNECTION_TYPE.PRESENT_RECEIVE:
			yield return StartCoroutine(PresentReceive(request));
			break;
		case CONNECTION_TYPE.PRESENT_RECEIVE_ALL:
			yield return StartCoroutine(PresentReceiveAll(request));
			break;
		case CONNECTION_TYPE.PRESENT_CONDITION:
			yield return StartCoroutine(PresentCondition(request));
			break;
		case CONNECTION_TYPE.PRESENT_TV:
			yield return StartCoroutine(PresentTv(request));
			break;
		case CONNECTION_TYPE.PRESENT_LOGIN_BONUS:
			yield return StartCoroutine(PresentLoginBonus(request));
			break;
		case CONNECTION_TYPE.PRESENT_SNS_SHARE:
			yield return StartCoroutine(PresentSnsShare(request));
			break;
		case CONNECTION_TYPE.EXCHANGE_ITEM:
			yield return StartCoroutine(ExchangeItem(request));
			break;
		case CONNECTION_TYPE.PURCHASE_SHOP:
			yield return StartCoroutine(PurchaseShop(request));
			break;
		case CONNECTION_TYPE.PURCHASE_READY:
			yield return StartCoroutine(PurchaseReady(request));
			break;
		case CONNECTION_TYPE.PURCHASE:
			yield return StartCoroutine(Purchase(request));
			break;
		case CONNECTION_TYPE.PURE_AD_INTERSTITIAL:
			yield return StartCoroutine(PureAdInterstitial(request));
			break;
		case CONNECTION_TYPE.REGISTER_PASSWARD:
			yield return StartCoroutine(DataMoveRegisterPass(request));
			break;
		case CONNECTION_TYPE.CHECK_PASSWARD:
			yield return StartCoroutine(DataMoveCheckPass(request));
			break;
		case CONNECTION_TYPE.DATA_MOVE:
			yield return StartCoroutine(DataMoveExecute(request));
			break;
		case CONNECTION_TYPE.EVENT_BOSS_STAGE:
			yield return StartCoroutine(BossEventStage(request));
			break;
		case CONNECTION_TYPE.EVENT_POINT_RANKING:
			yield return StartCoroutine(PointEventRanking(request));
			break;
		case CONNECTION_TYPE.EVENT_POINT_REWARD:
			yield return StartCoroutine(PointEventReward(request));
			break;
		case CONNECTION_TYPE.RESUME_APP:
			yield return StartCoroutine(ResumeApp(request));
			break;
		}
		// Checked before success because ReadHeader sets these flags even when the header reports
		// an error. This path returns before the hide delay is set, so a connecting icon that was
		// shown stays on behind the popup.
		if (versionUp || isDataMove)
		{
			DisplayNetworkError();
			yield break;
		}
		if (success)
		{
			// Cleanup runs before the callback, so the queue is already free when the receiver
			// runs and can take a follow-up request.
			Cleanup();
			switch (request.postAction)
			{
			case POST_ACTION_TYPE.CALLBACK:
				if (request.postTarget == null)
				{
					Debug.LogWarning("No target for network callback");
				}
				else
				{
					// SendMessage calls OnNetworkCallback on every component of the target object
					// and passes the finished request, so the receiver can read its type and
					// response.
					request.postTarget.SendMessage("OnNetworkCallback", request);
				}
				break;
			case POST_ACTION_TYPE.LOADING:
				break;
			case POST_ACTION_TYPE.ACTION:
				break;
			}
		}
		else
		{
			// The failed request stays at the head and connectionAvailable stays false. Nothing
			// else runs until a popup button retries or cancels it.
			DisplayNetworkError();
		}
		// Starts the countdown in Update that hides the connecting icon.
		askHideConnecting = 0.2f;
		yield return null;
	}

	/// <summary>
	/// Picks the popup for a failed or special response from versionUp, then isDataMove, then the
	/// error code, in that order of priority.
	/// </summary>
	private void DisplayNetworkError()
	{
		// RETRY is the default when no NetworkError was set. That happens when the response
		// arrives without a binary content type, and the literal fallback title and message are
		// then shown.
		NETWORK_ERROR_CODE errorCode = NETWORK_ERROR_CODE.RETRY;
		if (error != null)
		{
			errorCode = error.code;
		}
		string title = ((error != null) ? error.title : "エラー");
		string message = ((error != null) ? error.message : "通信エラーが発生いたしました。");
		// The version-up popup overrides any error code. Its only button opens the store and quits
		// the app.
		if (versionUp)
		{
			title = StaticTextLoader.GetLocalText("AppUpdateTitle");
			message = StaticTextLoader.GetLocalText("AppUpdateText");
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.YES, null, delegate
			{
				VersionUpApplication();
			});
			return;
		}
		if (isDataMove)
		{
			// The head request is removed and the saved guid is set to an empty string before the
			// restart popup is shown.
			Cleanup();
			SaveDataManager.Set_Guid(string.Empty);
			title = StaticTextLoader.GetLocalText("DataMoveFinihsTitle");
			message = StaticTextLoader.GetLocalText("DataMoveFinihsText");
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.APP_RESTART, null, delegate
			{
				Singleton<GameManager>.Instance.ReStart(true);
			});
			return;
		}
		// CLOSE and YES_RETRY let the user cancel, which drops the head request. RETRY only offers
		// a retry. APP_RESTART and APP_QUIT both show the quit button with no callbacks. A code
		// that matches none of these cases opens no popup.
		switch (errorCode)
		{
		case NETWORK_ERROR_CODE.CLOSE:
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.CLOSE, null, CancelConnection);
			break;
		case NETWORK_ERROR_CODE.YES_RETRY:
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.YES_RETRY, RetryLastConnection, CancelConnection);
			break;
		case NETWORK_ERROR_CODE.RETRY:
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.RETRY, RetryLastConnection);
			break;
		case NETWORK_ERROR_CODE.APP_RESTART:
		case NETWORK_ERROR_CODE.APP_QUIT:
			OpenErrorPopup(title, message, ServerErrorManager.eButtonType.APP_QUIT);
			break;
		}
	}

	/// <summary>
	/// Drops the head request and tells its sender through OnCancelNetworkCallback. The request is
	/// read before Cleanup because Cleanup removes it from the buffer.
	/// </summary>
	private void CancelConnection()
	{
		ConnectionRequest connectionRequest = connectionBuffer[0];
		Cleanup();
		if (connectionRequest == null)
		{
			return;
		}
		switch (connectionRequest.postAction)
		{
		case POST_ACTION_TYPE.CALLBACK:
			if (connectionRequest.postTarget == null)
			{
				Debug.LogWarning("No target for network cancel callback");
			}
			else
			{
				connectionRequest.postTarget.SendMessage("OnCancelNetworkCallback", connectionRequest);
			}
			break;
		case POST_ACTION_TYPE.LOADING:
			break;
		case POST_ACTION_TYPE.ACTION:
			break;
		}
	}

	/// <summary>
	/// Prefers the store URL received in InitCallback and falls back to OKUtility.STORE_URL, then
	/// quits.
	/// </summary>
	public void VersionUpApplication()
	{
		if (!string.IsNullOrEmpty(DB.mStoreUrl))
		{
			Application.OpenURL(DB.mStoreUrl);
		}
		else
		{
			Application.OpenURL(OKUtility.STORE_URL);
		}
		Application.Quit();
	}

	/// <summary>
	/// Only reopens the queue. The failed request is still at index 0, so the next Update runs it
	/// again, and its endpoint method re-packs the same input.
	/// </summary>
	public void RetryLastConnection()
	{
		connectionAvailable = true;
	}

	/// <summary>
	/// Needs a request at the head. It removes index 0 and lets Update start the next one.
	/// </summary>
	private void Cleanup()
	{
		connectionBuffer.RemoveAt(0);
		connectionAvailable = true;
	}

	private void OpenErrorPopup(string _title, string _msg, ServerErrorManager.eButtonType _buttonType, ServerErrorManager.RetryMethod _retry = null, ServerErrorManager.OkMethod _ok = null)
	{
		// Non-blank text is wrapped in align tags to center it; null, empty or whitespace text
		// passes through unchanged.
		string title = (StringUtil.IsNullOrEmptyOrWhiteSpace(_title) ? _title : ("<align=\"center\">" + _title + "</align >"));
		string message = (StringUtil.IsNullOrEmptyOrWhiteSpace(_msg) ? _msg : ("<align=\"center\">" + _msg + "</align >"));
		ServerErrorManager.ErrorData data = new ServerErrorManager.ErrorData(string.Empty, title, message, -1, string.Empty);
		PopupManager.Instance.OpenError<Popup_ServerError>(data, _buttonType, _retry, _ok);
	}

	/// <summary>
	/// Shared transport for every endpoint. It posts what the endpoint packed plus the common
	/// header, records the outcome in error and success, and runs the endpoint's callback only when
	/// the response header is good.
	/// </summary>
	private IEnumerator Send(ConnectionRequest request)
	{
		// Reset first, so flags from the previous request do not carry over into this one.
		error = null;
		success = false;
		BinaryLoader.Clean();
		// The endpoint method has already packed its own fields before calling Send. The appver
		// and guid fields are packed here afterwards, with PREPEND mode set just before
		// pack_header.
		BinaryPacker.AddField("appver", Constants.app_ver.ToString());
		// A null guid is sent as an empty string.
		string guid = SaveDataManager.Get_Guid() ?? string.Empty;
		BinaryPacker.AddField("guid", guid);
		BinaryPacker.SetMode(BinaryPacker.PACK_MODE.PREPEND);
		BinaryPacker.pack_header();
		WWWForm form = new WWWForm();
		string data = BinaryPacker.GetData();
		// The whole packed payload travels as one form field named _bdi.
		form.AddField("_bdi", data);
		Dbg(Constants.SERVER_NAME + request.url);
		// The shared header dictionary supplies the content type and, once a Set-Cookie has been
		// seen, the cookie.
		WWW www = new WWW(Constants.SERVER_NAME + request.url, form.data, header);
		yield return www;
		// Transport errors and empty bodies become RETRY errors, so the popup offers to resend the
		// same request.
		if (!string.IsNullOrEmpty(www.error))
		{
			error = new NetworkError(NETWORK_ERROR_CODE.RETRY, "Error", www.error);
			yield break;
		}
		if (www.bytes.Length == 0)
		{
			error = new NetworkError(NETWORK_ERROR_CODE.RETRY, "Error", "Response is empty.");
			yield break;
		}
		Dictionary<string, string> response_headers = www.responseHeaders;
		// Only the first Set-Cookie entry is used, and only the part before its first "; ". For
		// example, "sid=abc; path=/" stores "sid=abc" as the Cookie header.
		foreach (KeyValuePair<string, string> item in response_headers)
		{
			if (!item.Key.ToLower().Equals("set-cookie"))
			{
				continue;
			}
			string[] array = item.Value.Split(new string[1] { "; " }, StringSplitOptions.None);
			if (array.Length > 0)
			{
				string text = array[0];
				if (header.ContainsKey("Cookie"))
				{
					header["Cookie"] = text;
				}
				else
				{
					header.Add("Cookie", text);
				}
				break;
			}
		}
		// A response whose content type lacks "binary" ends Send with success false and error
		// null, which DisplayNetworkError turns into the default RETRY popup.
		if (www.responseHeaders["CONTENT-TYPE"].Contains("binary"))
		{
			request.response = www.bytes;
			BinaryLoader.SkipBom(request.response);
			if (ReadHeader(request))
			{
				success = true;
				// The callback is started by name through Unity's string overload of
				// StartCoroutine. It must be a method on this class that takes the request, and
				// renaming one without its string breaks that endpoint with no compile error.
				if (request.callback != string.Empty)
				{
					yield return StartCoroutine(request.callback, request);
				}
			}
		}
	}

	/// <summary>
	/// Reads the common response header into the state fields and returns false when it carries a
	/// server error.
	/// </summary>
	private bool ReadHeader(ConnectionRequest request)
	{
		BinaryLoader.header_data header = BinaryLoader.get_header(request.response);
		// A server app_version above Constants.app_ver flags a required update, except on INIT
		// requests. Example: client 5 and server 6 on a GET_ALL request sets versionUp.
		versionUp = Constants.app_ver < header.app_version && request.type != CONNECTION_TYPE.INIT;
		// These flags and the asset bundle fields are set before the error check, so they take
		// effect even on a response that reports an error.
		isDataMove = header.data_move;
		abVersion = header.ab_version;
		abSizeMb = header.ab_size_mb;
		// A positive error is cast straight to NETWORK_ERROR_CODE, so server codes must match that
		// enum's values. The server time is applied only on success.
		if (header.error > 0)
		{
			error = new NetworkError((NETWORK_ERROR_CODE)header.error, header.error_title, header.error_message);
			BinaryLoader.Clean();
			return false;
		}
		Singleton<TimeManager>.Instance.SetServerTime(header.server_time);
		return true;
	}

	/// <summary>
	/// Constant sent as the os field by Init and DataMoveExecute.
	/// </summary>
	private int getOSID()
	{
		return 3;
	}

	/// <summary>
	/// Posts the device's os and model to app/initialize. Each endpoint method below follows the
	/// same pattern: pack its fields, set the url and callback name, then wait on Send.
	/// </summary>
	private IEnumerator Init(ConnectionRequest request)
	{
		BinaryPacker.AddField("os", getOSID());
		BinaryPacker.AddField("model", SystemInfo.deviceModel);
		BinaryPacker.pack_app_initialize();
		request.url = "app/initialize";
		request.callback = "InitCallback";
		yield return StartCoroutine(Send(request));
	}

	/// <summary>
	/// Each value from the response replaces the DB value only when present, so an empty uid, a
	/// zero server version or an empty URL keeps what was there before.
	/// </summary>
	private IEnumerator InitCallback(ConnectionRequest request)
	{
		BinaryLoader.app_initialize_data _data = BinaryLoader.get_app_initialize(request.response);
		if (!string.IsNullOrEmpty(_data.uid))
		{
			SaveDataManager.Set_Guid(_data.uid);
		}
		if (_data.server_app_ver > 0)
		{
			DB.mServerAppVersion = _data.server_app_ver;
		}
		if (!string.IsNullOrEmpty(_data.app_store_url))
		{
			DB.mStoreUrl = _data.app_store_url;
		}
		if (!string.IsNullOrEmpty(_data.ab_dl_url))
		{
			DB.mAbDlUrl = _data.ab_dl_url;
		}
		Debug.Log("[ab_dl_url] = " + DB.mAbDlUrl);
		// A user record is taken only when its userCode is non-empty. Each callback here that
		// reads a user uses this same test.
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
		}
		yield return null;
	}

	private IEnumerator GetAll(ConnectionRequest request)
	{
		// Sends the locally saved data versions and exclusion notice data with the request.
		BinaryPacker.AddField("data_versions", SaveDataManager.Get_SaveGameDataVersions());
		BinaryPacker.AddField("exclusion_notice", SaveDataManager.Get_ExclusionNoticeData());
		BinaryPacker.pack_app_get_all();
		request.url = "app/get_all";
		request.callback = "GetAllCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator GetAllCallback(ConnectionRequest request)
	{
		// Parses many sections from one response. Game data and deck data are applied
		// unconditionally, while each optional list replaces or merges into DB only when
		// non-empty, so an empty list from the server leaves older data in place.
		BinaryLoader.app_get_all_data app_get_all_data = BinaryLoader.get_app_get_all(request.response);
		DB.SetGameData(app_get_all_data);
		if (app_get_all_data.payment_shop != null && app_get_all_data.payment_shop.Length > 0)
		{
			DB.mPaymentShopData = app_get_all_data.payment_shop;
		}
		if (app_get_all_data.event_datas != null && app_get_all_data.event_datas.Length > 0)
		{
			DB.mEventData = app_get_all_data.event_datas;
		}
		if (app_get_all_data.presents_condition != null && app_get_all_data.presents_condition.Length > 0)
		{
			DB.mPresentCondition = app_get_all_data.presents_condition;
		}
		if (app_get_all_data.encounter_units != null && app_get_all_data.encounter_units.Length > 0)
		{
			DB.mEncounterUnit = app_get_all_data.encounter_units;
		}
		BinaryLoader.gacha_get_gacha_data gacha_get_gacha_data = BinaryLoader.get_gacha_get_gacha(request.response);
		if (gacha_get_gacha_data.gacha_datas != null && gacha_get_gacha_data.gacha_datas.Length > 0)
		{
			DB.mGachaData = gacha_get_gacha_data.gacha_datas;
		}
		BinaryLoader.app_user_job_data app_user_job_data = BinaryLoader.get_app_user_job(request.response);
		if (app_user_job_data.user_job_units != null && app_user_job_data.user_job_units.Length > 0)
		{
			DB.SetData(app_user_job_data.user_job_units);
		}
		BinaryLoader.app_user_unit_data app_user_unit_data = BinaryLoader.get_app_user_unit(request.response);
		if (app_user_unit_data.user_units != null && app_user_unit_data.user_units.Length > 0)
		{
			DB.SetData(app_user_unit_data.user_units);
		}
		BinaryLoader.app_user_item_data app_user_item_data = BinaryLoader.get_app_user_item(request.response);
		if (app_user_item_data.user_items != null && app_user_item_data.user_items.Length > 0)
		{
			DB.SetData(app_user_item_data.user_items);
		}
		BinaryLoader.app_user_stage_data app_user_stage_data = BinaryLoader.get_app_user_stage(request.response);
		if (app_user_stage_data.user_stages != null && app_user_stage_data.user_stages.Length > 0)
		{
			DB.SetData(app_user_stage_data.user_stages);
		}
		BinaryLoader.present_user_presents_data present_user_presents_data = BinaryLoader.get_present_user_presents(request.response);
		if (present_user_presents_data.user_presents != null && present_user_presents_data.user_presents.Length > 0)
		{
			DB.SetData(present_user_presents_data.user_presents);
		}
		BinaryLoader.app_user_shop_data app_user_shop_data = BinaryLoader.get_app_user_shop(request.response);
		if (app_user_shop_data.user_shops != null && app_user_shop_data.user_shops.Length > 0)
		{
			DB.SetData(app_user_shop_data.user_shops);
		}
		BinaryLoader.app_user_deck_data app_user_deck_data = BinaryLoader.get_app_user_deck(request.response);
		DB.SetDeckData(app_user_deck_data);
		BinaryLoader.app_user_tv_data app_user_tv_data = BinaryLoader.get_app_user_tv(request.response);
		// A playCount of zero counts as valid; only a negative count is skipped.
		if (app_user_tv_data.user_tv != null && app_user_tv_data.user_tv.playCount >= 0)
		{
			DB.mUserTvData = app_user_tv_data.user_tv;
		}
		BinaryLoader.app_time_bonus_data app_time_bonus_data = BinaryLoader.get_app_time_bonus(request.response);
		if (app_time_bonus_data.time_bonus != null && app_time_bonus_data.time_bonus.Length > 0)
		{
			DB.SetData(app_time_bonus_data.time_bonus);
		}
		BinaryLoader.app_notice_data app_notice_data = BinaryLoader.get_app_notice(request.response);
		if (app_notice_data.notice_datas != null && app_notice_data.notice_datas.Length > 0)
		{
			DB.SetData(app_notice_data.notice_datas);
		}
		BinaryLoader.ad_pure_ad_banner_data ad_pure_ad_banner_data = BinaryLoader.get_ad_pure_ad_banner(request.response);
		if (ad_pure_ad_banner_data.ad_banner_datas != null && ad_pure_ad_banner_data.ad_banner_datas.Length > 0)
		{
			DB.mPureAdBanner = ad_pure_ad_banner_data.ad_banner_datas;
		}
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		// Stage progress is stored only when stageId is positive, so a response without an active
		// stage leaves the previous progress untouched.
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		yield return null;
	}

	private IEnumerator SetUserName(ConnectionRequest request)
	{
		// request.input[0] must hold the new name.
		BinaryPacker.AddField("user_name", request.input[0]);
		BinaryPacker.pack_app_set_user_name();
		request.url = "app/set_user_name";
		request.callback = "SetUserNameCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator SetUserNameCallback(ConnectionRequest request)
	{
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
		}
		yield return null;
	}

	private IEnumerator GetInfo(ConnectionRequest request)
	{
		// Collects the ids of presents already in DB. With presents 12 and 15 held the field is
		// the JSON text [12,15]; with none, or a null array, it is an empty JSON array.
		List<int> list = new List<int>();
		if (DB.mPresentData != null)
		{
			for (int i = 0; i < DB.mPresentData.Length; i++)
			{
				list.Add(DB.mPresentData[i].userPresentId);
			}
		}
		BinaryPacker.AddField("present_ids", Json.Serialize(list));
		BinaryPacker.AddField("exclusion_notice", SaveDataManager.Get_ExclusionNoticeData());
		BinaryPacker.pack_app_get_info();
		request.url = "app/get_info";
		request.callback = "GetInfoCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator GetInfoCallback(ConnectionRequest request)
	{
		BinaryLoader.present_user_presents_data present_user_presents_data = BinaryLoader.get_present_user_presents(request.response);
		if (present_user_presents_data.user_presents != null && present_user_presents_data.user_presents.Length > 0)
		{
			DB.SetData(present_user_presents_data.user_presents);
		}
		BinaryLoader.app_notice_data app_notice_data = BinaryLoader.get_app_notice(request.response);
		if (app_notice_data.notice_datas != null && app_notice_data.notice_datas.Length > 0)
		{
			DB.SetData(app_notice_data.notice_datas);
		}
		yield return null;
	}

	private IEnumerator BeginStage(ConnectionRequest request)
	{
		// Sends the stage id from input[0] together with the saved deck as JSON.
		BinaryPacker.AddField("stage_id", request.input[0]);
		BinaryPacker.AddField("deck_data", SaveDataManager.Get_DeckDataJson());
		BinaryPacker.pack_stage_begin_stage();
		request.url = "stage/begin_stage";
		request.callback = "BeginStageCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator BeginStageCallback(ConnectionRequest request)
	{
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		BinaryLoader.app_user_stage_data app_user_stage_data = BinaryLoader.get_app_user_stage(request.response);
		if (app_user_stage_data.user_stages != null && app_user_stage_data.user_stages.Length > 0)
		{
			DB.SetData(app_user_stage_data.user_stages);
		}
		BinaryLoader.app_user_item_data app_user_item_data = BinaryLoader.get_app_user_item(request.response);
		if (app_user_item_data.user_items != null && app_user_item_data.user_items.Length > 0)
		{
			DB.SetData(app_user_item_data.user_items);
		}
		yield return null;
	}

	private IEnumerator UpdateStage(ConnectionRequest request)
	{
		// input must hold ten values, read by index 0 to 9 in this order. unix_time comes from
		// TimeManager.serverTime, not from the request.
		BinaryPacker.AddField("number_of_step", request.input[0]);
		BinaryPacker.AddField("player_hp", request.input[1]);
		BinaryPacker.AddField("shield_hp", request.input[2]);
		BinaryPacker.AddField("skill_points", request.input[3]);
		BinaryPacker.AddField("enemy_num", request.input[4]);
		BinaryPacker.AddField("enemy_id", request.input[5]);
		BinaryPacker.AddField("enemy_state", request.input[6]);
		BinaryPacker.AddField("roulette_result", request.input[7]);
		BinaryPacker.AddField("is_add_enemy", request.input[8]);
		BinaryPacker.AddField("use_items", request.input[9]);
		BinaryPacker.AddField("unix_time", TimeManager.serverTime);
		BinaryPacker.pack_stage_update_stage();
		request.url = "stage/update_stage";
		request.callback = "UpdateStageCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator UpdateStageCallback(ConnectionRequest request)
	{
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		// Asset results are assigned as received, even when null or empty, unlike the list
		// sections guarded by length checks.
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		// Refreshes the header display again, even when SetDefaultAsset already did so for a new
		// user record.
		Singleton<GameManager>.instance.GetHeader().SetHeaderUserParam();
		yield return null;
	}

	private IEnumerator FinishStage(ConnectionRequest request)
	{
		BinaryPacker.AddField("stage_result", request.input[0]);
		BinaryPacker.AddField("deck_data", SaveDataManager.Get_DeckDataJson());
		BinaryPacker.AddField("use_items", request.input[1]);
		BinaryPacker.pack_stage_finish_stage();
		request.url = "stage/finish_stage";
		request.callback = "FinishStageCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator FinishStageCallback(ConnectionRequest request)
	{
		BinaryLoader.app_user_stage_data app_user_stage_data = BinaryLoader.get_app_user_stage(request.response);
		if (app_user_stage_data.user_stages != null && app_user_stage_data.user_stages.Length > 0)
		{
			DB.SetData(app_user_stage_data.user_stages);
		}
		BinaryLoader.app_user_item_data app_user_item_data = BinaryLoader.get_app_user_item(request.response);
		if (app_user_item_data.user_items != null && app_user_item_data.user_items.Length > 0)
		{
			DB.SetData(app_user_item_data.user_items);
		}
		// Progress is cleared after the final stage and item data are stored, so no stage remains
		// in progress locally.
		DB.mUserStageProgress = null;
		yield return null;
	}

	private IEnumerator RevivalStage(ConnectionRequest request)
	{
		// Seven inputs are read by index, so callers must fill input in exactly this order.
		BinaryPacker.AddField("plan", request.input[0]);
		BinaryPacker.AddField("number_of_step", request.input[1]);
		BinaryPacker.AddField("enemy_hp", request.input[2]);
		BinaryPacker.AddField("player_hp", request.input[3]);
		BinaryPacker.AddField("shield_hp", request.input[4]);
		BinaryPacker.AddField("skill_points", request.input[5]);
		BinaryPacker.AddField("use_items", request.input[6]);
		BinaryPacker.AddField("unix_time", TimeManager.serverTime);
		BinaryPacker.pack_stage_revival_stage();
		request.url = "stage/revival_stage";
		request.callback = "RevivalStageCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator RevivalStageCallback(ConnectionRequest request)
	{
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator UseFieldItem(ConnectionRequest request)
	{
		BinaryPacker.AddField("number_of_step", request.input[0]);
		BinaryPacker.AddField("use_item_id", request.input[1]);
		// The client's own item count is sent along with the item id.
		BinaryPacker.AddField("client_item_num", request.input[2]);
		BinaryPacker.AddField("unix_time", TimeManager.serverTime);
		BinaryPacker.pack_stage_use_field_item();
		request.url = "stage/use_field_item";
		request.callback = "UseFieldItemCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator UseFieldItemCallback(ConnectionRequest request)
	{
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		BinaryLoader.app_user_item_data app_user_item_data = BinaryLoader.get_app_user_item(request.response);
		if (app_user_item_data.user_items != null && app_user_item_data.user_items.Length > 0)
		{
			DB.SetData(app_user_item_data.user_items);
		}
		yield return null;
	}

	private IEnumerator GetFieldBox(ConnectionRequest request)
	{
		BinaryPacker.AddField("number_of_step", request.input[0]);
		BinaryPacker.AddField("box_id", request.input[1]);
		BinaryPacker.AddField("unix_time", TimeManager.serverTime);
		BinaryPacker.pack_stage_get_field_box();
		request.url = "stage/get_field_box";
		request.callback = "GetFieldBoxCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator GetFieldBoxCallback(ConnectionRequest request)
	{
		BinaryLoader.stage_stage_progress_data stage_stage_progress_data = BinaryLoader.get_stage_stage_progress(request.response);
		if (stage_stage_progress_data.stage_progress != null && stage_stage_progress_data.stage_progress.stageId > 0)
		{
			DB.mUserStageProgress = stage_stage_progress_data.stage_progress;
		}
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator GetGacha(ConnectionRequest request)
	{
		// Sends only the common header; the response's gacha list is all the callback reads.
		request.url = "gacha/get_gacha";
		request.callback = "GetGachaCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator GetGachaCallback(ConnectionRequest request)
	{
		BinaryLoader.gacha_get_gacha_data gacha_get_gacha_data = BinaryLoader.get_gacha_get_gacha(request.response);
		if (gacha_get_gacha_data.gacha_datas != null && gacha_get_gacha_data.gacha_datas.Length > 0)
		{
			DB.mGachaData = gacha_get_gacha_data.gacha_datas;
		}
		yield return null;
	}

	private IEnumerator DrawGacha(ConnectionRequest request)
	{
		BinaryPacker.AddField("gacha_id", request.input[0]);
		BinaryPacker.AddField("track_num", request.input[1]);
		BinaryPacker.AddField("gacha_draw_count", request.input[2]);
		BinaryPacker.AddField("is_multiple", request.input[3]);
		BinaryPacker.AddField("ticket_id", request.input[4]);
		BinaryPacker.AddField("is_movie_ad", request.input[5]);
		BinaryPacker.pack_gacha_draw();
		request.url = "gacha/draw";
		request.callback = "DrawGachaCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator DrawGachaCallback(ConnectionRequest request)
	{
		// Assets are replaced as received and the gacha list only when non-empty; user, job unit,
		// unit and item data then follow through SetDefaultAsset.
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		BinaryLoader.gacha_get_gacha_data gacha_get_gacha_data = BinaryLoader.get_gacha_get_gacha(request.response);
		if (gacha_get_gacha_data.gacha_datas != null && gacha_get_gacha_data.gacha_datas.Length > 0)
		{
			DB.mGachaData = gacha_get_gacha_data.gacha_datas;
		}
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentReceive(ConnectionRequest request)
	{
		BinaryPacker.AddField("user_present_id", request.input[0]);
		BinaryPacker.pack_present_present_recieve();
		request.url = "present/present_recieve";
		request.callback = "PresentReceiveCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentReceiveCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		// Removes the received present locally instead of refetching the list. With held ids 5, 7
		// and 9 and input[0] equal to 7, the list becomes 5 and 9, and any duplicate entries with
		// id 7 are dropped too.
		List<SystemData.PresentData> list = new List<SystemData.PresentData>();
		for (int i = 0; i < DB.mPresentData.Length; i++)
		{
			if ((int)request.input[0] != DB.mPresentData[i].userPresentId)
			{
				list.Add(DB.mPresentData[i]);
			}
		}
		DB.mPresentData = list.ToArray();
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentReceiveAll(ConnectionRequest request)
	{
		BinaryPacker.AddField("user_present_ids", request.input[0]);
		BinaryPacker.pack_present_present_recieve_all();
		request.url = "present/present_recieve_all";
		request.callback = "PresentReceiveAllCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentReceiveAllCallback(ConnectionRequest request)
	{
		// The list is nulled first, so when the response carries no presents DB.mPresentData stays
		// null rather than holding an empty array.
		DB.mPresentData = null;
		BinaryLoader.present_user_presents_data present_user_presents_data = BinaryLoader.get_present_user_presents(request.response);
		if (present_user_presents_data.user_presents != null && present_user_presents_data.user_presents.Length > 0)
		{
			DB.SetData(present_user_presents_data.user_presents);
		}
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentCondition(ConnectionRequest request)
	{
		// Assets are cleared before sending, so a failed request leaves DB.mAssetData null instead
		// of an earlier request's result. The other reward requests below clear it the same way.
		DB.mAssetData = null;
		BinaryPacker.AddField("present_condition_ids", request.input[0]);
		BinaryPacker.pack_present_present_condition();
		request.url = "present/present_condition";
		request.callback = "PresentConditionCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentConditionCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentTv(ConnectionRequest request)
	{
		DB.mAssetData = null;
		BinaryPacker.AddField("play_count", request.input[0]);
		BinaryPacker.AddField("track_num", request.input[1]);
		BinaryPacker.pack_present_present_tv();
		request.url = "present/present_tv";
		request.callback = "PresentTvCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentTvCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		BinaryLoader.app_user_tv_data app_user_tv_data = BinaryLoader.get_app_user_tv(request.response);
		if (app_user_tv_data.user_tv != null && app_user_tv_data.user_tv.playCount >= 0)
		{
			DB.mUserTvData = app_user_tv_data.user_tv;
		}
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentLoginBonus(ConnectionRequest request)
	{
		DB.mAssetData = null;
		BinaryPacker.AddField("track_num", request.input[0]);
		BinaryPacker.pack_present_present_login_bonus();
		request.url = "present/present_login_bonus";
		request.callback = "PresentLoginBonusCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentLoginBonusCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		BinaryLoader.app_time_bonus_data app_time_bonus_data = BinaryLoader.get_app_time_bonus(request.response);
		if (app_time_bonus_data.time_bonus != null && app_time_bonus_data.time_bonus.Length > 0)
		{
			DB.SetData(app_time_bonus_data.time_bonus);
		}
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PresentSnsShare(ConnectionRequest request)
	{
		DB.mAssetData = null;
		BinaryPacker.AddField("type", request.input[0]);
		BinaryPacker.AddField("track_num", TimeManager.serverTime);
		BinaryPacker.pack_present_present_sns_share();
		request.url = "present/present_sns_share";
		request.callback = "PresentSnsShareCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PresentSnsShareCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		BinaryLoader.app_time_bonus_data app_time_bonus_data = BinaryLoader.get_app_time_bonus(request.response);
		if (app_time_bonus_data.time_bonus != null && app_time_bonus_data.time_bonus.Length > 0)
		{
			DB.SetData(app_time_bonus_data.time_bonus);
		}
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator ExchangeItem(ConnectionRequest request)
	{
		DB.mAssetData = null;
		BinaryPacker.AddField("item_id", request.input[0]);
		BinaryPacker.AddField("content_type", request.input[1]);
		BinaryPacker.AddField("amount", request.input[2]);
		BinaryPacker.pack_app_exchange_item();
		request.url = "app/exchange_item";
		request.callback = "ExchangeItemCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator ExchangeItemCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		DB.mAssetData = app_asset_data.asset_result;
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PurchaseShop(ConnectionRequest request)
	{
		DB.mAssetData = null;
		BinaryPacker.AddField("shop_id", request.input[0]);
		BinaryPacker.AddField("use_contnt_num", request.input[1]);
		BinaryPacker.pack_shop_purchase_shop();
		request.url = "shop/purchase_shop";
		request.callback = "PurchaseShopCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PurchaseShopCallback(ConnectionRequest request)
	{
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		// Assets are replaced here only when non-empty. Because PurchaseShop cleared them before
		// sending, an empty result leaves them null.
		if (app_asset_data.asset_result != null && app_asset_data.asset_result.Length > 0)
		{
			DB.mAssetData = app_asset_data.asset_result;
		}
		BinaryLoader.app_user_shop_data app_user_shop_data = BinaryLoader.get_app_user_shop(request.response);
		if (app_user_shop_data.user_shops != null && app_user_shop_data.user_shops.Length > 0)
		{
			DB.SetData(app_user_shop_data.user_shops);
		}
		SetDefaultAsset(request.response);
		yield return null;
	}

	private IEnumerator PureAdInterstitial(ConnectionRequest request)
	{
		BinaryPacker.AddField("is_first_load", request.input[0]);
		BinaryPacker.pack_ad_get_interstitial();
		request.url = "ad/get_interstitial";
		request.callback = "PureAdInterstitialCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PureAdInterstitialCallback(ConnectionRequest request)
	{
		BinaryLoader.ad_pure_ad_interstitial_data ad_pure_ad_interstitial_data = BinaryLoader.get_ad_pure_ad_interstitial(request.response);
		// An ad is stored only when its adId is positive, so an empty response keeps the previous
		// ad.
		if (ad_pure_ad_interstitial_data.ad_data != null && ad_pure_ad_interstitial_data.ad_data.adId > 0)
		{
			DB.mPureAdInterstitial = ad_pure_ad_interstitial_data.ad_data;
		}
		yield return null;
	}

	/// <summary>
	/// Shared tail of many reward callbacks. It applies the user, job unit, unit and item sections
	/// from the same response, each only when present, and refreshes the header only when a user
	/// record was applied.
	/// </summary>
	private void SetDefaultAsset(byte[] _response)
	{
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(_response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
			Singleton<GameManager>.Instance.GetHeader().SetHeaderUserParam();
		}
		BinaryLoader.app_user_job_data app_user_job_data = BinaryLoader.get_app_user_job(_response);
		if (app_user_job_data.user_job_units != null && app_user_job_data.user_job_units.Length > 0)
		{
			DB.SetData(app_user_job_data.user_job_units);
		}
		BinaryLoader.app_user_unit_data app_user_unit_data = BinaryLoader.get_app_user_unit(_response);
		if (app_user_unit_data.user_units != null && app_user_unit_data.user_units.Length > 0)
		{
			DB.SetData(app_user_unit_data.user_units);
		}
		BinaryLoader.app_user_item_data app_user_item_data = BinaryLoader.get_app_user_item(_response);
		if (app_user_item_data.user_items != null && app_user_item_data.user_items.Length > 0)
		{
			DB.SetData(app_user_item_data.user_items);
		}
	}

	private IEnumerator DataMoveRegisterPass(ConnectionRequest request)
	{
		// Sends the passcode from input[0] and stores the returned user as the current one.
		BinaryPacker.AddField("input_pass", request.input[0]);
		BinaryPacker.pack_app_data_move_register_pass();
		request.url = "app/data_move_register_pass";
		request.callback = "DataMoveRegisterPassCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator DataMoveRegisterPassCallback(ConnectionRequest request)
	{
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
		}
		yield return null;
	}

	private IEnumerator DataMoveCheckPass(ConnectionRequest request)
	{
		BinaryPacker.AddField("input_pass", request.input[0]);
		BinaryPacker.AddField("input_user_pass", request.input[1]);
		BinaryPacker.pack_app_data_move_check_pass();
		request.url = "app/data_move_check_pass";
		request.callback = "DataMoveCheckPassCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator DataMoveCheckPassCallback(ConnectionRequest request)
	{
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			// The account found by the check goes into DB.mDataMoveUser, kept apart from the
			// current DB.mUser.
			DB.mDataMoveUser = app_user_data.user;
		}
		yield return null;
	}

	private IEnumerator DataMoveExecute(ConnectionRequest request)
	{
		// Sends device info as Init does, plus both passcodes. If the response header sets
		// data_move, ExecuteConnection shows the restart popup instead of running the sender's
		// callback.
		BinaryPacker.AddField("os", getOSID());
		BinaryPacker.AddField("model", SystemInfo.deviceModel);
		BinaryPacker.AddField("input_pass", request.input[0]);
		BinaryPacker.AddField("input_user_pass", request.input[1]);
		BinaryPacker.pack_app_data_move_execute();
		request.url = "app/data_move_execute";
		request.callback = "DataMoveExecuteCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator DataMoveExecuteCallback(ConnectionRequest request)
	{
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
		}
		yield return null;
	}

	private IEnumerator BossEventStage(ConnectionRequest request)
	{
		// eventId comes from input[0]. The callback also stores the boss stages and updates the
		// player's own ranking entry.
		BinaryPacker.AddField("eventId", request.input[0]);
		BinaryPacker.pack_event_get_boss_event();
		request.url = "event/get_boss_event";
		request.callback = "BossEventStageCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator BossEventStageCallback(ConnectionRequest request)
	{
		BinaryLoader.event_get_boss_event_data event_get_boss_event_data = BinaryLoader.get_event_get_boss_event(request.response);
		if (event_get_boss_event_data.boss_event_stages != null && event_get_boss_event_data.boss_event_stages.Length > 0)
		{
			DB.mBossEventStage = event_get_boss_event_data.boss_event_stages;
		}
		BinaryLoader.event_get_my_event_point_data event_get_my_event_point_data = BinaryLoader.get_event_get_my_event_point(request.response);
		// The player's own ranking entry is applied only when its userName is non-empty; the other
		// event callbacks use the same test.
		if (event_get_my_event_point_data.my_point_event_ranking != null && !string.IsNullOrEmpty(event_get_my_event_point_data.my_point_event_ranking.userName))
		{
			DB.SetPointRankinData(event_get_my_event_point_data.my_point_event_ranking);
		}
		yield return null;
	}

	private IEnumerator PointEventRanking(ConnectionRequest request)
	{
		BinaryPacker.AddField("eventId", request.input[0]);
		BinaryPacker.pack_event_get_all_ranking();
		request.url = "event/get_all_ranking";
		request.callback = "PointEventRankingCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PointEventRankingCallback(ConnectionRequest request)
	{
		// The full ranking replaces the stored one only when it has entries.
		BinaryLoader.event_get_event_point_data event_get_event_point_data = BinaryLoader.get_event_get_event_point(request.response);
		if (event_get_event_point_data.point_event_ranking != null && event_get_event_point_data.point_event_ranking.Length > 0)
		{
			DB.mPointEventRanking = event_get_event_point_data.point_event_ranking;
		}
		BinaryLoader.event_get_my_event_point_data event_get_my_event_point_data = BinaryLoader.get_event_get_my_event_point(request.response);
		if (event_get_my_event_point_data.my_point_event_ranking != null && !string.IsNullOrEmpty(event_get_my_event_point_data.my_point_event_ranking.userName))
		{
			DB.SetPointRankinData(event_get_my_event_point_data.my_point_event_ranking);
		}
		yield return null;
	}

	private IEnumerator PointEventReward(ConnectionRequest request)
	{
		BinaryPacker.AddField("eventId", request.input[0]);
		BinaryPacker.pack_event_get_event_reward();
		request.url = "event/get_event_reward";
		request.callback = "PointEventRewardCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PointEventRewardCallback(ConnectionRequest request)
	{
		// The reward list replaces the stored one only when it has entries.
		BinaryLoader.event_get_boss_event_reward_data event_get_boss_event_reward_data = BinaryLoader.get_event_get_boss_event_reward(request.response);
		if (event_get_boss_event_reward_data.point_event_reward != null && event_get_boss_event_reward_data.point_event_reward.Length > 0)
		{
			DB.mBossEventReward = event_get_boss_event_reward_data.point_event_reward;
		}
		BinaryLoader.event_get_my_event_point_data event_get_my_event_point_data = BinaryLoader.get_event_get_my_event_point(request.response);
		if (event_get_my_event_point_data.my_point_event_ranking != null && !string.IsNullOrEmpty(event_get_my_event_point_data.my_point_event_ranking.userName))
		{
			DB.SetPointRankinData(event_get_my_event_point_data.my_point_event_ranking);
		}
		yield return null;
	}

	private IEnumerator PurchaseReady(ConnectionRequest request)
	{
		BinaryPacker.AddField("product_id", request.input[0]);
		BinaryPacker.pack_shop_purchase_before();
		// Its callback parses nothing, so the result depends only on the response header passing
		// ReadHeader.
		request.url = "Shop/purchase_before";
		request.callback = "PurchaseReadyCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PurchaseReadyCallback(ConnectionRequest request)
	{
		yield return null;
	}

	private IEnumerator Purchase(ConnectionRequest request)
	{
		BinaryPacker.AddField("product_id", request.input[0]);
		// Sends the product id and store receipt from input[0] and input[1].
		BinaryPacker.AddField("receipt", request.input[1]);
		BinaryPacker.pack_shop_purchase();
		request.url = "Shop/purchase";
		request.callback = "PurchaseCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator PurchaseCallback(ConnectionRequest request)
	{
		// Assets and the user record are each replaced only when present, and the header display
		// refreshes only with a new user.
		BinaryLoader.app_asset_data app_asset_data = BinaryLoader.get_app_asset(request.response);
		if (app_asset_data.asset_result != null && app_asset_data.asset_result.Length > 0)
		{
			DB.mAssetData = app_asset_data.asset_result;
		}
		BinaryLoader.app_user_data app_user_data = BinaryLoader.get_app_user(request.response);
		if (app_user_data.user != null && !string.IsNullOrEmpty(app_user_data.user.userCode))
		{
			DB.mUser = app_user_data.user;
			Singleton<GameManager>.instance.GetHeader().SetHeaderUserParam();
		}
		yield return null;
	}

	private IEnumerator ResumeApp(ConnectionRequest request)
	{
		// Sends only the common header. As with PurchaseReady, success rests on the header alone,
		// and ExecuteConnection's idle check can put an INIT request ahead of this one.
		request.url = "app/resume_app";
		request.callback = "ResumeAppCallback";
		yield return StartCoroutine(Send(request));
	}

	private IEnumerator ResumeAppCallback(ConnectionRequest request)
	{
		yield return null;
	}

	private void Dbg(string msg)
	{
	}
}
