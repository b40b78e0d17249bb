/*
 * Moves a walker marker onto the symbol of a chosen area and passes presses on area symbols to a
 * settable callback. The serialized entries become an id-to-symbol dictionary the first time the
 * areaSelectObjects property is read. Building it also wires each symbol's press callback to
 * OnPressArea and records the key collection and count that Select and SetActiveAll check. Init
 * shows the symbols of opened areas and hides the rest, and GetSymbolPosition falls back to
 * Vector3.zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaSelectBackGround : MonoBehaviour {
  //----- params -----
  [Serializable]
  public class AreaSelectActiveData {
    public int areaId;
    public AreaSymbol activeObject;
  }

  [SerializeField]
  Camera m_camera;
  [SerializeField]
  Transform m_walkerObject;
  [SerializeField]
  Vector3 m_clipWorldLeftTop;
  [SerializeField]
  Vector3 m_clipWorldRightBottom;

  [SerializeField]
  List<AreaSelectActiveData> m_areaSelectObject;
  /// <summary>
  /// Stays null until the first read of areaSelectObjects builds it.
  /// </summary>
  Dictionary<int, AreaSymbol> m_areaSelectObjectDic;

  //ミニゲーム含めたエリア総数
  int m_dicCount;
  /// <summary>
  /// A view of the dictionary's keys that reflects later changes to the dictionary.
  /// </summary>
  Dictionary<int, AreaSymbol>.KeyCollection m_dicKeys;

  //----- field -----
  Action<int> m_onSelectArea = null;
  //----- property -----
  //矢印を継続させるためにLazy的にしている
  Dictionary<int, AreaSymbol> areaSelectObjects {
    get {
      if (m_areaSelectObjectDic == null) {
        CreateAreaObjectDic();
      }
      return m_areaSelectObjectDic;
    }
  }
  ///<summary>
  ///エリアを選択した際のアクション
  ///</summary>
  public System.Action<int> onSelectArea {
    get {
      return m_onSelectArea;
    }
    set {
      m_onSelectArea = value;
    }
  }
  public Vector3 clipWorldLeftTop {
    get {
      // The corners are stored in this object's local space and converted to world space on each
      // read.
      return transform.TransformPoint(m_clipWorldLeftTop);
    }
  }
  public Vector3 clipWorldRightBottom {
    get {
      return transform.TransformPoint(m_clipWorldRightBottom);
    }
  }

  //----- method -----
  public Camera GetCamera() {
    return m_camera;
  }
  ///<summary>
  ///初期化処理
  ///</summary>
  public void Init() {
    //全てアクティブに
    SetActiveAll(true);
  }


  ///<summary>
  ///エリアを選択
  ///</summary>
  public void Select(int _areaId) {
    // Reading the property here builds the dictionary if needed. The count is zero when the
    // serialized list is null or empty, so Select then does nothing.
    if (areaSelectObjects == null) {
      return;
    }
    if (m_dicCount <= 0) {
      return;
    }
    if (m_dicKeys == null) {
      return;
    }
    if (!m_walkerObject) {
      return;
    }
    AreaSymbol areaSymbol = areaSelectObjects.GetDataFromDictionary(_areaId);
    if (!areaSymbol) {
      return;
    }
    // The walker is placed at the symbol's anchor rather than at the symbol's own position.
    Vector3 walkerPos = areaSymbol.GetWalkerAnchorWorldPosition();
    m_walkerObject.position = walkerPos;
  }

  ///<summary>
  ///シンボル画像のポジションを返す
  ///</summary>
  public Vector3 GetSymbolPosition(int _chapterId) {
    AreaSymbol areaSymbol = null;
    bool isContain = areaSelectObjects.GetDataFromDictionary(_chapterId, out areaSymbol);
    if (!isContain || (areaSymbol == null)) {
      //ソシャゲ側でリリースしていないのでnullなのは当然. 実質Zeroです.
      return Vector3.zero;
    }
    return areaSymbol.transform.position;
  }

  void SetActiveAll(bool _active) {
    if (areaSelectObjects == null || m_dicKeys == null) {
      return;
    }
    foreach (int key in m_dicKeys) {
      if (areaSelectObjects[key] == null) {
        continue;
      }
      // With no NetManager instance, IsOpenedArea is false, so Init hides every symbol.
      bool active = _active && IsOpenedArea(key);
      // SetActive is only called when the state actually changes.
      if (areaSelectObjects[key].gameObject.activeSelf != active) {
        areaSelectObjects[key].gameObject.SetActive(active);
      }
    }
  }

  ///<summary>
  ///引数のエリアがオープンされているかどうか
  ///</summary>
  bool IsOpenedArea(int _areaId) {
    if (NetManager.Instance == null) {
      return false;
    }
    return true;
  }

  void CreateAreaObjectDic() {
    //ミニゲームのエリア&最初のデータ格納用
    m_dicCount = 0;
    m_areaSelectObjectDic = new Dictionary<int, AreaSymbol>();

    if (m_areaSelectObject == null) {
      return;
    }

    int dicNum = 0;
    // A repeated areaId is counted once, and its later entry replaces the earlier symbol. For
    // example, ids 1, 2, 1 give a count of 2 and keep the third entry's symbol.
    foreach (AreaSelectActiveData data in m_areaSelectObject) {
      if (!m_areaSelectObjectDic.ContainsKey(data.areaId)) {
        m_areaSelectObjectDic.Add(data.areaId, null);
        dicNum++;
      }

      //---イベントの作成
      //クロージャーを防止
      int areaId = data.areaId;
      m_areaSelectObjectDic[data.areaId] = data.activeObject;
      // The lambda captures the per-iteration copy areaId, so each symbol reports its own id when
      // pressed.
      if (m_areaSelectObjectDic[data.areaId] != null) {
        //ループ中のテンポラリ変数を触ってしまうとループ終了時にテンポラリ変数が消滅してしまうので注意. 
        m_areaSelectObjectDic[data.areaId].cb_onPress = () => { this.OnPressArea(areaId); };
      }
    }
    m_dicCount = dicNum;

    //---キー配列の作成
    m_dicKeys = areaSelectObjects.Keys;
  }

  //---------イベント系---------
  void OnPressArea(int _areaId) {
    NullCheckUtil.Execute_Action(onSelectArea, _areaId);
  }
}
