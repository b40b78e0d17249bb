/*
 * Per-slot MonoBehaviour that holds one ad's spot data and placement. On Unity's Start it
 * registers itself with the i-mobile plugin, starts the spot and shows the ad at the stored
 * logical position. The SDK's click, show and failure events reach the private imobileSdkAdsSpot
 * methods through the observer registered by object name; these update isShow or pass the slot
 * number to the callbacks that iMobileHelper set.
 */
using UnityEngine;

/// <summary>
/// iMobileの広告バナーの連動制御をするiMobileHelper_Listenerにアタッチするコンポーネント
/// </summary>
public class iMobileHelperComponent : MonoBehaviour {

    iMobileHelper.AdInfo info;

    /// <summary>
    /// Logical position and size of the ad; w and h come from GetSize, and serialized fields appear
    /// in the Inspector.
    /// </summary>
    [SerializeField]
    private int x;
    [SerializeField]
    private int y;
    [SerializeField]
    private int w;
    [SerializeField]
    private int h;

    // iMobileに採番される広告ビューのID、念の為、装飾子SerializeFieldを付けておく
    [SerializeField]
    private int adViewId;

    // イベント通知制御で、広告ダイアログのスポットIDのリファレンスが使えない為、スポットIDの照合をする必要がある
    int spotNo;

    // 広告バナー クリック通知イベントのコールバック
    iMobileHelper.OnAdClickDelegate adClickCallback;

    // true: 広告バナー表示中
    // false: 広告バナー非表示中
    bool isShow;

    iMobileHelper.OnAdShowDelegate adShowCallback;

    /// <summary>
    /// 広告が表示されているかどうかを返す
    /// </summary>
    /// <returns><c>true</c>, if show was ised, <c>false</c> otherwise.</returns>
    public bool IsShow() {
        return isShow;
    }

    public void SetShowCallback(iMobileHelper.OnAdShowDelegate callback)
    {
        adShowCallback = callback;
    }

    /// <summary>
    /// Must run before Unity calls Start, which reads info, x and y; iMobileHelper.Start calls it
    /// right after AddComponent.
    /// </summary>
    public void Init(int spotNo, iMobileHelper.AdInfo info, int x, int y, iMobileHelper.OnAdClickDelegate callback)
    {

        this.info = info;
        this.x = x;
        this.y = y;
        Vector2 size = iMobileHelper.GetSize(info.type);
        this.w = (int)size.x;
        this.h = (int)size.y;
        this.spotNo = spotNo;
        this.isShow = false;
        this.adClickCallback = callback;
    }
    

    // Use this for initialization
    void Start()
    {
        // The observer is registered by GameObject name, so the slot-specific name that
        // iMobileHelper chooses keeps each slot's events apart.
        IMobileSdkAdsUnityPlugin.addObserver(this.gameObject.name); // 広告枠に関わるiMobileのイベント通知を受け取る為につけている

        // 広告リクエストを出す時の認証情報等を登録する
        IMobileSdkAdsUnityPlugin.registerInline(iMobileHelper.IM_PARTNER_ID, iMobileHelper.IM_MEDIA_ID, info.spotID);

        IMobileSdkAdsUnityPlugin.start(info.spotID);

        // 広告バナーを表示する
        this.adViewId = IMobileSdkAdsUnityPlugin.show(info.spotID, info.type, x, y); // iMobileに採番される、広告の管理をするID
    }

    /// <summary>
    /// 広告バナーの表示・非表示切り替え
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    public void SetVisible(bool visible) {
        // Hiding clears isShow, but showing does not set it; it becomes true again only when the
        // SDK reports a show.
        IMobileSdkAdsUnityPlugin.setVisibility(this.adViewId, visible);
        if (!visible) {
            this.isShow = false;
        }
    }

    // 広告ビューのクリック
    private void imobileSdkAdsSpotDidClick(string value)
    {
        if (adClickCallback != null)
        {
            adClickCallback(spotNo);
        }
    }

    // bannerリクエスト成功時のイベント通知
    private void imobileSdkAdsSpotDidShow(string value)
    {
        this.isShow = true;
        if (adShowCallback != null) {
            adShowCallback(this.spotNo);
        }
    }

    // bannerリクエスト失敗時のイベント通知
    private void imobileSdkAdsSpotDidFail(string str)
    {
        Debug.Log("imobileSdkAdsSpotDidFail(" + this.spotNo + "): " + str);
    }
}
