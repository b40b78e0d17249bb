/*
 * Plays one named Animator state and raises OnEnd when the animation finishes. Open(int) hands the
 * animator and state name to an AnimatorPlayer with a call point of 1.0, the normalized end of the
 * state, and OnAnimationEnd forwards that to OnEnd. With no animator or a blank state name, OnEnd
 * fires at once, so anyone waiting on it is not left hanging.
 */
using System;
using UnityEngine;

/// <summary>
/// アニメーション
/// 画像を複数乗せたコンテンツが使う
/// </summary>
public class MultipleImageContent : MonoBehaviour {

  /// <summary>
  /// Animator
  /// </summary>
  [SerializeField]
  private Animator m_animator;

  /// <summary>
  /// アニメーションのステート名
  /// </summary>
  [SerializeField]
  private string m_stateName;

  private Transform m_transform;

  private AnimatorPlayer m_animatorPlayer = new AnimatorPlayer();

  public Action OnEnd { get; set; }

  /// <summary>
  /// Animatorの取得
  /// </summary>
  public Animator GetAnimator
  {
    get
    {
      return m_animator;
    }
  }

  /// <summary>
  /// Transformの取得
  /// </summary>
  public Transform GetTransform
  {
    get
    {
      // Unity's overloaded check also treats a destroyed object as missing, so the cache is filled
      // again in that case.
      if (!m_transform)
      {
        m_transform = transform;
      }
      return m_transform;
    }
  }

  /// <summary>
  /// 3DUnitで使ってる関数
  /// </summary>
  public void Open()
  {
    if (m_animator == null || StringUtil.IsNullOrEmptyOrWhiteSpace(m_stateName))
    {
      OnAnimationEnd();
      return;
    }
  }


  public void Open(int _key)
  {
    if (m_animator == null || StringUtil.IsNullOrEmptyOrWhiteSpace(m_stateName))
    {
      OnAnimationEnd();
      return;
    }
    m_animatorPlayer.Play(new AnimatorPlayer.PlayInfo
    {
      animator = m_animator,
      normalize_call_point = 1.0f,
      state_name = m_stateName,
      call_back = OnAnimationEnd,
    });
  }

  /// <summary>
  /// 3DUnitで使ってる関数
  /// </summary>
  public void Close()
  {
  }

  private void OnAnimationEnd()
  {
    NullCheckUtil.Execute_Action(OnEnd);
  }
}
