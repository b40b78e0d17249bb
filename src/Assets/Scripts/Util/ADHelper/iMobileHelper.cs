using UnityEngine;
using static GameDataWarehouse;

/// <summary>
/// iMobile広告を簡単に表示するためのヘルパークラス
/// </summary>
public class iMobileHelper {

    // iMobile管理画面で取得できるスポットIDを格納するテーブル 
    public static AdInfo[] adInfo;

    public static string IM_PARTNER_ID;
    public static string IM_MEDIA_ID;

    public struct AdInfo {
        public string spotID;
        public IMobileSdkAdsUnityPlugin.AdType type;

        public AdInfo (string androidSpotID, string iOSSpotID, IMobileSdkAdsUnityPlugin.AdType _type) {
            spotID = Application.platform == RuntimePlatform.IPhonePlayer ? iOSSpotID : androidSpotID;
            type = _type;
        }
    };

    // iMobileのプラグイン全体で使用するオブジェクト名
    private const string I_MOBILE_HELPER_NAME = "iMobileHelper";

    // 座標計算時、広告オブジェクト名に広告枠番号を連結してオブジェクト名を作成する
    private const string I_MOBILE_HELPER_LISTENER_NAME = "iMobileHelper_Listener";

    // iMobile_Listener のインスタンスを管理する為のオブジェクト
    private static GameObject helperObject;

    /// <summary>
    /// 論理座標上のサイズを返す
    /// </summary>
    public static Vector2 logicalScreenSize;
    /// <summary>
    /// Xの表示スケールを返す
    /// </summary>
    public static float screenScaleX = 1.0f;
    /// <summary>
    /// Yの表示スケールを返す
    /// </summary>
    public static float screenScaleY = 1.0f;

    protected iMobileHelper() {
    }

    /// <summary>
    /// iMobile のオブジェクト名、リスナー名を生成する
    /// </summary>
    /// <returns>The game object name.</returns>
    /// <param name="spotNo">Spot no.</param>
    private static string CreateGameObjectName(int spotNo) {
        return I_MOBILE_HELPER_LISTENER_NAME + spotNo;
    }

    // ① iMobile 管理画面で取得した情報
    public enum eAdiMobile
    {
        UNKONWN = 0,                // みたされない場合（）
        IMOBILE_AD_ANDROID = 1,             // iMobileの広告ID / AndroidAdId  
        IMOBILE_AD_IOS,                     // / iOSAdId                                                                 
    }

    // ② スポットＩＤの名称（便宜的分けているだけで、実際の数字は②-１を参照）
    public enum eSPOT_ID {
        BANNER = 0,
        INTERSTITIAL,
    }

    private static bool initialized;

    /// <summary>
    /// iMobileの初期化が終わっているか
    /// </summary>
    /// <returns><c>true</c>, if initialized was ised, <c>false</c> otherwise.</returns>
    public static bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        if (initialized)
        {
            return;
        }

        IMobileSdkAdsUnityPlugin.setTestMode(false);

        var data = StaticTextLoader.GetImobileAdData(1);
        var data2 = StaticTextLoader.GetImobileAdData(2);

        if (data == null || data2 == null) {
            return;
        }


        var platformData = Application.platform == RuntimePlatform.IPhonePlayer ? data2 : data;
        IM_PARTNER_ID = platformData.publisher_id.ToString();
        IM_MEDIA_ID = platformData.media_id.ToString();

        adInfo = new AdInfo[] {
            new AdInfo (data.banner_spot_key.ToString(), data2.banner_spot_key.ToString(), IMobileSdkAdsUnityPlugin.AdType.BANNER), // BANNER
            new AdInfo (data.interstitial_spot_key.ToString(), data2.interstitial_spot_key.ToString(), IMobileSdkAdsUnityPlugin.AdType.MEDIUM_RECTANGLE), // INTERSTITIAL
        };

        if (helperObject == null)
        {
            helperObject = new GameObject(I_MOBILE_HELPER_NAME);
            GameObject.DontDestroyOnLoad(helperObject);
        }

        screenScaleX = DisplayMetricsAndroid.Density;
        screenScaleY = DisplayMetricsAndroid.Density;


        logicalScreenSize = new Vector2(Screen.width / screenScaleX, Screen.height / screenScaleY);


        if (Screen.orientation == ScreenOrientation.Portrait ||
        Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {

            if (logicalScreenSize.x > logicalScreenSize.y)
            {
                logicalScreenSize = new Vector2(logicalScreenSize.y, logicalScreenSize.x);


                float tmp = screenScaleX;
                screenScaleX = screenScaleY;
                screenScaleX = tmp;
            }
        }
        else
        {

            if (logicalScreenSize.x < logicalScreenSize.y)
            {
                logicalScreenSize = new Vector2(logicalScreenSize.y, logicalScreenSize.x);


                float tmp = screenScaleX;
                screenScaleX = screenScaleY;
                screenScaleX = tmp;
            }
        }

        

        initialized = true;
    }

    /// <summary>
    /// 広告バナー開始
    /// </summary>
    /// <param name="spotNo">広告ID</param>
    /// <param name="x">X座標</param>
    /// <param name="y">Y座標</param>
    public static void Start(int spotNo, IMobileSdkAdsUnityPlugin.AdAlignPosition x, IMobileSdkAdsUnityPlugin.AdValignPosition y, OnAdClickDelegate callback = null)
    {
        if (!initialized)
        {
            return;
        }

        Vector2 result = GetPos(adInfo[spotNo].type, x, y);

        Start(spotNo, (int)result.x, (int)result.y, callback);
    }

    /// <summary>
    /// 広告バナー開始
    /// </summary>
    /// <param name="spotNo">広告ID</param>
    /// <param name="x">X座標</param>
    /// <param name="y">Y座標</param>
    public static void Start(int spotNo, int x, int y, OnAdClickDelegate callback = null)
    {
        if (!initialized)
        {
            return;
        }
        string objectName = CreateGameObjectName(spotNo);

        // 既に広告が作られていたら表示にして処理を抜ける
        if (helperObject.transform.Find(objectName) != null)
        {
            SetVisible(spotNo, true);
            return;
        }

        // iMobileHelperの子として、広告に関わる処理をするiMobileHelper_Listenerを作る
        GameObject listener = new GameObject(objectName);
        listener.transform.parent = helperObject.transform;

        // listenerに必要なコンポーネントをアタッチ
        iMobileHelperComponent component = listener.AddComponent<iMobileHelperComponent>();
        component.Init(spotNo, adInfo[spotNo], x, y, callback);
    }

    /// <summary>
    /// 広告バナー削除
    /// </summary>
    /// <param name="spotNo">Spot no.</param>
    public static void Delete(int spotNo)
    {
        if (!initialized)
        {
            return;
        }
        SetVisible(spotNo, false);

        string objectName = CreateGameObjectName(spotNo);

        Transform listener = helperObject.transform.Find(objectName);
        if (listener != null)
        {
            GameObject.Destroy(listener.gameObject);
            return;
        }

    }

    public delegate void OnAdClickDelegate(int spotNo);

    public delegate void OnAdShowDelegate(int spotNo);

    /// <summary>
    /// 広告ディスプレイコールバック設定
    /// </summary>
    /// <param name="spotNo">Spot no.</param>
    /// <param name="callback">Callback.</param>
    public static void SetShowCallback(int spotNo, OnAdShowDelegate callback)
    {

        if (!initialized)
        {
            return;
        }
        string objectName = CreateGameObjectName(spotNo);

        Transform listener = helperObject.transform.Find(objectName);
        if (listener != null)
        {
            iMobileHelperComponent component = listener.gameObject.GetComponent<iMobileHelperComponent>();
            if (component != null)
            {
                component.SetShowCallback(callback);
                return;
            }
        }
    }

    /// <summary>
    /// 広告が表示されているかどうかを返す
    /// </summary>
    public static bool IsShow(int spotNo)
    {

        if (!initialized)
        {
            return false;
        }

        string objectName = CreateGameObjectName(spotNo);
        Transform listener = helperObject.transform.Find(objectName);
        if (listener != null)
        {
            iMobileHelperComponent component = listener.gameObject.GetComponent<iMobileHelperComponent>();
            if (component != null)
            {
                return component.IsShow();
            }
        }
        return false;

    }

    /// <summary>
    /// 広告バナーをフッター部分に表示する
    /// </summary>
    /// <param name="spotNo">広告ID</param>
    public static void StartBannerFooter(int spotNo, OnAdClickDelegate callback = null)
    {
        Start(spotNo, IMobileSdkAdsUnityPlugin.AdAlignPosition.CENTER, IMobileSdkAdsUnityPlugin.AdValignPosition.BOTTOM, callback);
    }


    /// <summary>
    /// 広告バナーを中央に表示する
    /// </summary>
    /// <param name="spotNo"></param>
    /// <param name="callback"></param>
    public static void StartInterstitialCenter(int spotNo, OnAdClickDelegate callback = null)
    {
        Start(spotNo, IMobileSdkAdsUnityPlugin.AdAlignPosition.CENTER, IMobileSdkAdsUnityPlugin.AdValignPosition.MIDDLE, callback);
    }

    /// <summary>
    /// 広告バナーの表示・非表示切り替え
    /// </summary>
    /// <param name="spotNo">広告枠ID</param>
    /// <param name="visible">広告を表示するかどうか</param>
    public static void SetVisible(int spotNo, bool visible)
    {

        if (!initialized)
        {
            return;
        }

        string objectName = CreateGameObjectName(spotNo);

        Transform listener = helperObject.transform.Find(objectName);
        if (listener == null) {
            return;
        }

        iMobileHelperComponent component = listener.gameObject.GetComponent<iMobileHelperComponent>();
        component.SetVisible(visible);
    }

    /// <summary>
    /// 広告の大きさを調べる
    /// </summary>
    /// <returns>The size.</returns>
    /// <param name="type">Type.</param>
    public static Vector2 GetSize(IMobileSdkAdsUnityPlugin.AdType type)
    {

        Vector2 size = Vector2.zero;

        switch (type)
        {
            case IMobileSdkAdsUnityPlugin.AdType.BANNER:
                size = new Vector2(320, 50); // 320*50を定義
                break;

            case IMobileSdkAdsUnityPlugin.AdType.BIG_BANNER:
                size = new Vector2(320, 100); // 320*100を定義
                break;

            case IMobileSdkAdsUnityPlugin.AdType.MEDIUM_RECTANGLE:
                size = new Vector2(300, 250); // 300*250を定義
                break;

            default:
                Debug.LogError("対応していない形式です");
                break;
        }

        return size;
    }

    /// <summary>
    /// 画面上の座標を取得する
    /// </summary>
    /// <returns>The pos.</returns>
    public static Vector2 GetPos(IMobileSdkAdsUnityPlugin.AdType type, IMobileSdkAdsUnityPlugin.AdAlignPosition x, IMobileSdkAdsUnityPlugin.AdValignPosition y)
    {

        Vector2 pos = Vector2.zero;

        Vector2 size = GetSize(type);

        Rect safeArea = SafeAreaBounds.GetSafeArea();

        // x
        switch (x)
        {
            case IMobileSdkAdsUnityPlugin.AdAlignPosition.LEFT:
                pos.x = 0;
                break;
            case IMobileSdkAdsUnityPlugin.AdAlignPosition.CENTER:
                pos.x = ((int)(logicalScreenSize.x - size.x) / 2) + (safeArea.position.x / screenScaleX);
                break;
            case IMobileSdkAdsUnityPlugin.AdAlignPosition.RIGHT:
                pos.x = logicalScreenSize.x - size.x + (safeArea.position.x / screenScaleX);
                break;
        }

        // y
        switch (y)
        {
            case IMobileSdkAdsUnityPlugin.AdValignPosition.TOP:
                pos.y = 0;
                break;
            case IMobileSdkAdsUnityPlugin.AdValignPosition.MIDDLE:
                pos.y = ((int)(logicalScreenSize.y - size.y) / 2) - (safeArea.position.y / screenScaleY);
                break;
            case IMobileSdkAdsUnityPlugin.AdValignPosition.BOTTOM:
                pos.y = logicalScreenSize.y - size.y - (safeArea.position.y / screenScaleY);
                break;
        }
        return pos;
    }
}
