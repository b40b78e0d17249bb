/*
 * Map symbol for an area. Taps on the receiver wired in Start reach cb_onPress, and SetActive
 * shows or hides the symbol together with the road objects before it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AreaSymbol : MonoBehaviour, IStageSelectSymbol {
  //----- field -----
  [SerializeField]
  GameObject m_symbol;
  [SerializeField]
  List<GameObject> m_beforeRoadObjects;
  [SerializeField]
  Transform m_walkerAnchor;
  [SerializeField]
  StageSymbolTapReceiver m_tapReceiver;

  //----- property -----

  //----- method -----
  public System.Action cb_onPress { get; set; }
  public System.Action cb_onOpenedWithAnimation { get; set; }

  void Start() {
    if (m_tapReceiver) {
      m_tapReceiver.cb_onPress = OnPress;
    }
  }
  /// <summary>
  /// 指定の状態にする
  /// </summary>
  public void SetActive(bool _active) {
    if (m_beforeRoadObjects != null) {
      foreach (var mO in m_beforeRoadObjects) {
        if (!mO) {
          continue;
        }
        mO.gameObject.SetActive(_active);
      }
    }
    if (m_symbol) {
      m_symbol.gameObject.SetActive(_active);
    }
  }

  public void SetActiveWithAnimation(bool _active) {
    // No animation runs here: the state is set at once, then cb_onOpenedWithAnimation is invoked,
    // whatever _active is.
    SetActive(_active);
    NullCheckUtil.Execute_Action(cb_onOpenedWithAnimation);
  }

  /// <summary>
  /// 歩く人を移動させるアンカーのワールド座標を取得
  /// </summary>
  public Vector3 GetWalkerAnchorWorldPosition() {
    if (!m_walkerAnchor) {
      // A missing anchor yields the world origin, which callers cannot tell apart from an anchor
      // placed there.
      return Vector3.zero;
    }
    return m_walkerAnchor.position;
  }

  public void OnPress() {
    NullCheckUtil.Execute_Action(cb_onPress);
  }
}
