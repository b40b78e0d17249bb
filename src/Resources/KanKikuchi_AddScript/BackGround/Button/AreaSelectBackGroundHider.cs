using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自身のCanvasGroupのアルファ値を変更することで、フェードイン/アウトをしていく
/// </summary>
public class AreaSelectBackGroundHider : MonoBehaviour {
  //----- property -----

  ///<summary>
  ///状態
  ///</summary>
  enum eState { Wait, FadeIn, FadeOut }

  /// <summary>
  /// フェードイン/アウトが完了した時に実行したい処理
  /// </summary>
  public System.Action onEndFade;

  //----- field -----

  /// <summary>
  /// 透過状態を変えるCanvasGroup
  /// </summary>
  [SerializeField]
  CanvasGroup m_defaultCanvas;

  /// <summary>
  /// フェードに使う秒数
  /// </summary>
  public float m_changeSec = 1.0f;

  /// <summary>
  /// 状態
  /// </summary>
  eState m_state;

  /// <summary>
  /// 0f - 1f、最初が0、終わりが1
  /// </summary>
  float m_currentNormalize;

  /// <summary>
  /// 時間の合計
  /// </summary>
  float m_sumSec;

  /// <summary>
  /// フェードイン開始、終了時にはonEndFadeが呼ばれる
  /// </summary>
  public void Async_FadeIn() {
    if (m_state == eState.FadeIn) {
      return;
    }
    if (!m_defaultCanvas) {
      //フェード終了処理
      OnEndFade();
      return;
    }

    m_state = eState.FadeIn;

    //透過度合いの計算
    float nowAlpha = m_defaultCanvas.alpha;
    m_currentNormalize = 1 - Mathf.Clamp(nowAlpha, 0f, 1f);

    if (m_currentNormalize >= 1f) {
      //もうフェードインしている場合
      //フェード終了処理
      OnEndFade();
      return;
    }

    //時間関係の初期化
    m_sumSec = 0.0f;
  }

  /// <summary>
  /// フェードアウト開始、終了時にはonEndFadeが呼ばれる
  /// </summary>
  public void Async_FadeOut() {
    if (m_state == eState.FadeOut) {
      return;
    }

    if (!m_defaultCanvas) {
      //フェード終了処理
      OnEndFade();
      return;
    }

    m_state = eState.FadeOut;

    //透過度合いの計算
    float nowAlpha = m_defaultCanvas.alpha;
    m_currentNormalize = nowAlpha;

    if (m_currentNormalize >= 1f) {
      //もうフェードアウトしている場合
      //フェード終了処理
      OnEndFade();
      return;
    }

    //時間関係の初期化
    m_sumSec = 0.0f;
  }

  /// <summary>
  /// フェード処理にかかっているだろう時間をSkipして即時フェード処理
  /// </summary>
  public void SkipFade() {
    if (m_state == eState.Wait) {
      return;
    }

    m_currentNormalize = 1f;
    ApplyNormalizeToImage();
    OnEndFade();
  }

  void Update() {
    if (m_state == eState.Wait) {
      return;
    }

    //時間を足す
    m_sumSec = Mathf.Clamp(m_sumSec + Time.deltaTime, 0, m_changeSec);
    //変更前から変更後の割合
    float normal = m_changeSec <= 0.0f ? 1.0f : (m_sumSec / m_changeSec);

    m_currentNormalize = Mathf.Clamp01(normal);

    //アルファ値に反映させる
    ApplyNormalizeToImage();

    if (normal >= 1.0f) {
      //フェードイン、アウト終了処理 
      OnEndFade();
      return;
    }
  }

  /// <summary>
  /// 現在のNormalを、CanvasGroupのアルファ値に反映させます
  /// </summary>
  void ApplyNormalizeToImage() {
    //CanvasGroupがnullの場合何もせずにreturn
    if (!m_defaultCanvas) {
      return;
    }

    switch (m_state) {
      case eState.FadeIn:
        m_defaultCanvas.alpha = GetFadeInAlpha();
        break;

      case eState.FadeOut:
        m_defaultCanvas.alpha = GetFadeOutAlpha();
        break;
    }
  }
  /// <summary>
  /// フェードアウトしている時のアルファ値を取得
  /// </summary>
  float GetFadeOutAlpha() {
    return m_currentNormalize;
  }
  /// <summary>
  /// フェードインしている時のアルファ値を取得
  /// </summary>
  float GetFadeInAlpha() {
    return MathUtil.Map(m_currentNormalize, 0, 1, 1.0f, 0);
  }
  /// <summary>
  /// フェードイン/アウトが完了した時に実行する処理
  /// </summary>
  void OnEndFade() {
    m_currentNormalize = 1f;
    m_state = eState.Wait;
    NullCheckUtil.Execute_Action(onEndFade);
  }
}
