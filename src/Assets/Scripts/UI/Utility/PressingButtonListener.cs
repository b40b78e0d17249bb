/*
 * Tracks a held button and a disable flag, and reports IsMoveInput as true only while the button
 * is pressed and input is not disabled. Every state setter fires OnChangePressing with the current
 * value, even when it did not change, so listeners may receive repeats.
 */
using System;
using UnityEngine;

/// <summary>
/// 押下しているかで値が変わる機能を持つ
/// </summary>
public class PressingButtonListener
{
  /// <summary>
  /// 実際に入力に使った部分でのメッセージ
  /// </summary>
  public Action<Boolean> OnChangePressing;

  /// <summary>
  /// コイツが機能しているか
  /// </summary>
  private bool is_pressing_move;

  /// <summary>
  /// 常に機能不能にするかどうか
  /// </summary>
  private bool m_is_disable_input;

  /// <summary>
  /// 機能中なのか
  /// </summary>
  private bool m_is_button_pressing;

  public bool IsMoveInput
  {
    get
    {
      return !m_is_disable_input && m_is_button_pressing;
    }
  }

  public void OnDisable()
  {
    // Clears the press so that turning back on starts from released.
    m_is_button_pressing = false;
    OnChangeIsMoveInput();
  }

  public void EnableInput()
  {
    m_is_disable_input = false;
    OnChangeIsMoveInput();
  }
  public void DisableInput()
  {
    m_is_disable_input = true;
    OnChangeIsMoveInput();
  }

  public void OnButtonDown()
  {
    m_is_button_pressing = true;
    OnChangeIsMoveInput();
  }
  public void OnButtonUp()
  {
    m_is_button_pressing = false;
    OnChangeIsMoveInput();
  }

  private void OnChangeIsMoveInput()
  {
    NullCheckUtil.Execute_Action(OnChangePressing, IsMoveInput);
  }
}
