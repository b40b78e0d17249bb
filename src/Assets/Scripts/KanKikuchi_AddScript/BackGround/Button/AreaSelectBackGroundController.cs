/*
 * Swaps the area-select background prefab behind a fade. AsyncChange starts loading the requested
 * id from the ResourcePool and makes the hider fade out, which raises its CanvasGroup alpha to 1
 * and covers the background. When that fade ends, the loaded asset replaces the old instance under
 * the parent and the hider fades back in. m_backgroundId always holds the latest request, so
 * callbacks for older requests are dropped.
 */
using UnityEngine;

public class AreaSelectBackGroundController : MonoBehaviour {
  ///背景idの初期値
  public static readonly int DEFAULT_ID = -1;

  ///<summary>
  ///背景の隠すやつ
  ///</summary>
  [SerializeField]
  AreaSelectBackGroundHider m_hider;
  ///<summary>
  ///背景のプレハブの親
  ///</summary>
  [SerializeField]
  Transform m_backgroundParent;
  GameObject m_currentBackground;

  ///<summary>
  ///背景idから取得できる背景リソース
  ///</summary>
  readonly ResourcePool<int, GameObject> m_backgroundResource = new ResourcePool<int, GameObject>();
  ///<summary>
  ///作成済みの背景id
  ///</summary>
  int m_createdBackgroundId = -1;
  ///<summary>
  ///変更先の背景id
  ///</summary>
  int m_backgroundId = DEFAULT_ID;


  ///<summary>
  ///すぐに背景を消す
  ///</summary>
  public void HideSoon() {
    if (!m_hider) {
      return;
    }
    m_hider.Async_FadeOut();
    m_hider.SkipFade();
  }
  /// <summary>
  /// 背景IDから背景を非同期で変える
  /// </summary>
  public void AsyncChange( int _backgroundId) {
    if(_backgroundId > DEFAULT_ID) {
      // Ids above -1 that are already the current request are ignored. An id of -1 or lower always
      // fades out again, and OnEndFadeOut stops there, leaving the background covered.
      if (m_backgroundId == _backgroundId) {
        return;
      }
    }
    // onEndFade is assigned before Async_FadeOut because that call runs onEndFade at once when the
    // hider is already opaque or has no CanvasGroup.
    m_backgroundId = _backgroundId;
    //変更先の背景がアセットバンドルの背景のとき
    if (m_backgroundId > DEFAULT_ID) {
      m_backgroundResource.Load_Add(m_backgroundId, GameDataWarehouse.BACKGROUND_PATH, GameDataWarehouse.GetBackGroundObjectName(m_backgroundId));
    }

    //フェードアウトしたら
    m_hider.onEndFade = OnEndFadeOut;
    //フェードアウト開始
    m_hider.Async_FadeOut();
  }

  void OnEndFadeOut() {
    m_hider.onEndFade = null;
    if (m_backgroundId <= DEFAULT_ID) {
      //アセットバンドルの背景じゃないとき
      return;
    }

    // Captures this request's id so the load callback can tell whether a newer AsyncChange
    // replaced it. For example, request 3 then 5: the load for 3 arrives, sees m_backgroundId 5
    // and returns.
    int tmpBackgroundId = m_backgroundId;
    //背景のリソースを取得してロード完了したら
    m_backgroundResource.GetAsync(tmpBackgroundId, (_asset) => {
      //背景を変える
      this.OnLoadedChangeBackGroundObject(tmpBackgroundId, _asset);
    });
  }

  ///<summary>
  ///背景変える
  /// </summary>
  void OnLoadedChangeBackGroundObject(int _key,GameObject _asset) {
    //読み込んでいる背景のidではないとき
    if (m_backgroundId != _key) {
      return;
    }
    //読み込もうと思っていた背景が作成済みのとき
    if (m_createdBackgroundId == _key) {
      //作成していないけど、表示するために後処理
      m_hider.Async_FadeIn();
      return;
    }

    //今の背景を消す
    if (m_currentBackground) {
      Destroy(m_currentBackground);
      m_currentBackground = null;
    }

    //親がnullのとき
    if (!m_backgroundParent) {
      return;
    }

    //読み込んだ背景を作成
    m_currentBackground = Instantiate(_asset, m_backgroundParent);
    // Recorded so a later request for the same id, e.g. 3 then -1 then 3, only fades in and does
    // not instantiate again.
    m_createdBackgroundId = _key;

    //フェードインする
    m_hider.Async_FadeIn();
  }

  void OnDestroy() {
    m_backgroundResource.UnLoad();
  }
}
