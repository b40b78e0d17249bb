/*
 * Returns a full-screen rectangle as the safe area and caches it per screen resolution in static
 * fields. A call whose width and height match the last computed ones returns the stored Rect,
 * unless FORCE_GET_SAFE_AREA is set, which recomputes and re-caches on every call.
 */
using UnityEngine;

public static class SafeAreaBounds {
    /// <summary>
    /// These start as null, so the first call never matches the cache.
    /// </summary>
    static int? lastScreenWidth = null, lastScreenHeight = null;
    static Rect lastSafeArea = new Rect(0,0,0,0);
    
    public static bool FORCE_GET_SAFE_AREA = false;


    public static Rect GetSafeArea() {
        if(!FORCE_GET_SAFE_AREA && (lastScreenWidth == Screen.width && lastScreenHeight == Screen.height))
        {
            Debug.Log("キャッシュセーフエリアを返します。");
            Debug.Log("セーフエリア：" + lastSafeArea.ToString());
            Debug.Log("画面解像度：(" + Screen.width + "," + Screen.height +")");
            return lastSafeArea;
        }


        if(FORCE_GET_SAFE_AREA){
            Debug.Log("キャッシュを使用せずセーフエリアを返します。");
        }
        //IOS専用は廃止。オンスクリーンナビゲーションボタンは考慮しない。

        float x = 0f, y = 0f, width = Screen.width, height = Screen.height;
        Debug.Log("IOSでない。画面解像度を返します。");
        
        lastScreenWidth = Screen.width; 
        lastScreenHeight = Screen.height;
        // The origin is at 0,0 with the full screen size, e.g. 1080x1920 gives
        // Rect(0,0,1080,1920).
        lastSafeArea = new Rect( x, y, width, height );
        Debug.Log("セーフエリア：" + lastSafeArea.ToString());
        Debug.Log("画面解像度：(" + Screen.width + "," + Screen.height +")");
        return lastSafeArea;
    }
}
