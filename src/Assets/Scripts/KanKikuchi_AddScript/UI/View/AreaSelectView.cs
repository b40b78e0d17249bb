/*
 * Horizontally snapped pager of the areas in one world. A new worldId calls UpdateWorldData, which
 * builds one AreaScrollCellData per shown area into m_cellDatas, hands it to the scroll, sets the
 * page count to match and returns to page 0. Each frame, Update maps the snap selector's page to
 * an area id and raises cb_onSelectArea whenever that id changes. Chapter select and detail from
 * the cells pass through with a chapter id. Initialize must run for cb_onSnapStart to fire when
 * snapping starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AreaSelectView : MonoBehaviour {
  //--------
  //フリー版
  //--------

  //-----params-----
  [SerializeField]
  DataScroll m_areaDataScroll;
  [SerializeField]
  ScrollSnapSelector m_snapSelector;

  //この画面にいた前回の章Id。部分更新したいため
  int m_snapIndex;
  //----- property -----
  private int snapIndex {
    // Holds the area id of the current page, as written by Update. It starts at 0, so if page 0
    // shows area 0 no selection is raised on the first frame.
    get {
      return m_snapIndex;
    }
    set {
      int last = m_snapIndex;
      m_snapIndex = value;
      if (last != m_snapIndex) {
        OnChangeSnapIndex();
      }
    }
  }
  //-----properties-----
  CanvasGroup m_canvasGroup;

  public Action<int, int> cb_onSelectArea {
    get {
      return m_cb_onSelectArea;
    }
    set {
      m_cb_onSelectArea = value;
    }
  }

  public Action<int, int, int> cb_onSelectChapter {
    get {
      return m_cb_onSelectChapter;
    }
    set {
      m_cb_onSelectChapter = value;
    }
  }

  public Action<int, int, int> cb_onDetailChapter {
    get {
      return m_cb_onDetailChapter;
    }
    set {
      m_cb_onDetailChapter = value;
    }
  }

  public Action cb_onSnapStart { get; set; }

  public int worldId {
    get {
      return m_worldId;
    }
    set {
      int lastValue = m_worldId;
      m_worldId = value;
      if (lastValue != m_worldId) {
        OnChangeWorldId();
      }
    }
  }
  //-----field-----
  Action<int, int> m_cb_onSelectArea;
  Action<int, int, int> m_cb_onSelectChapter;
  Action<int, int, int> m_cb_onDetailChapter;

  //章id
  int m_worldId = -1;
  //リストの要素記録
  List<CellData> m_cellDatas = new List<CellData>();
  private CanvasGroup canvasGroup {
    get {
      // Looks up the CanvasGroup on first use. If the object has none, every later access repeats
      // the lookup and SetViewActive does nothing.
      if (m_canvasGroup == null) {
        m_canvasGroup = GetComponent<CanvasGroup>();
      }

      return m_canvasGroup;
    }

    set {
      m_canvasGroup = value;
    }
  }

  //-----method-----

  ///<summary>
  /// ビューが持つ変数の初期処理.Showをした時に呼んでも問題はない
  ///</summary>
  public void Initialize() {
    if (m_snapSelector) {
      m_snapSelector.cb_onStartSnap = OnSnapScroll;
    }
  }

  ///<summary>
  ///引数のエリアを選択
  ///</summary>
  public void SelectArea(int _worldId, int _areaId) {
    //エリアの順番に対応するハリゾンタルインデックス
    int index = AreaIdToHorizontalIndex(_areaId);
    // Jumps the pager to the area's page and forces the position update, then reports the
    // selection directly instead of waiting for Update.
    m_snapSelector.horizontalIndex = index;
    m_snapSelector.forcePositionUpdate = true;

    OnSelectArea(_worldId, _areaId);
  }

  ///<summary>
  ///引数のデータを元にViewを更新する
  ///</summary>
  public void UpdateWorldData() {
    List<CellData> cellDatas = CreateAreaCellData();
    //座標を初回実行時のものに調整
    if (m_areaDataScroll != null) {
      m_areaDataScroll.Init(cellDatas);
    }
    // Page count follows the number of cells and the pager returns to page 0; e.g. three shown
    // areas give pages 0 to 2.
    int cellCount = cellDatas == null ? 0 : cellDatas.Count();
    if (m_snapSelector != null) {
      m_snapSelector.horizontalPages = cellCount;
      m_snapSelector.horizontalIndex = 0;
    }
  }

  void OnSelectArea(int _worldId, int _areaId) {
    NullCheckUtil.Execute_Action(cb_onSelectArea, _worldId, _areaId);
  }

  void OnSelectChapter(int _worldId, int _areaId, int _chapterId) {
    NullCheckUtil.Execute_Action(cb_onSelectChapter, _worldId, _areaId, _chapterId);
  }

  void OnDetailChapter(int _worldId, int _areaId, int _chapterId) {
    NullCheckUtil.Execute_Action(cb_onDetailChapter, _worldId, _areaId, _chapterId);
  }

  void OnChangeWorldId() {
    //リストの位置を変える
    UpdateWorldData();
  }

  void OnSnapScroll(int _verticalIndex, int _horizontalIndex) {
    NullCheckUtil.Execute_Action(cb_onSnapStart);
  }

  //-----method-----

  ///<summary>
  ///Dataの生成
  ///</summary>
  List<CellData> CreateAreaCellData() {
    // Each cell is as wide as this view's rect, truncated to an int, so one cell fills one page.
    int width = (int)((RectTransform)transform).rect.width;

    m_cellDatas.Clear();

    // Areas are ordered by descending id, so page 0 holds the highest id; with areas 1, 2 and 3
    // the pages read 3, 2, 1.
    IEnumerable<GameData.StageData> stages = DB.GetAllAreaFirstStages(worldId).OrderByDescending(_item => _item.areaId);
    //areaリストを、章リストに辿りながらループする
    IEnumerable<GameData.StageData> stagesWithAreaInitNoFraud
      = stages.Where(_area => DB.IsShowedArea(worldId, _area.areaId));
    foreach (GameData.StageData area in stagesWithAreaInitNoFraud) {
      AreaScrollCellData cellData = new AreaScrollCellData();
      //章id
      cellData.worldId = worldId;
      //エリアid
      cellData.areaId = area.areaId;
      //登録時にスクロール座標をセットしてくれる
      cellData.width = width;
      //各章を選択した時のイベント
      cellData.onSelect = OnSelectChapter;
      //詳細ボタンが押された時
      cellData.onDetail = OnDetailChapter;
      //前へ進む
      cellData.onPrev = OnPressPrev;
      //後へ進む
      cellData.onNext = OnPressNext;
      cellData.scrollNormalize = 1f;
      //リストに追加

      m_cellDatas.Add(cellData);
    }
    // Returns m_cellDatas itself, which the index conversions below also read, so the list is
    // cleared and refilled on every rebuild.
    return m_cellDatas;
  }
  //----- method -----
  public void SetViewActive(bool _active) {
    if (canvasGroup == null) {
      return;
    }
    if (_active) {
      if (canvasGroup.alpha < 1f) {
        canvasGroup.alpha = 1f;
      }
      if (canvasGroup.interactable != true) {
        canvasGroup.interactable = true;
      }

      if (canvasGroup.blocksRaycasts != true) {
        canvasGroup.blocksRaycasts = true;
      }
    } else {
      if (canvasGroup.alpha > 0f) {
        canvasGroup.alpha = 0f;
      }
      if (canvasGroup.interactable != false) {
        canvasGroup.interactable = false;
      }

      if (canvasGroup.blocksRaycasts != false) {
        canvasGroup.blocksRaycasts = false;
      }
    }
  }

  void OnChangeSnapIndex() {
    // snapIndex already holds an area id, so it is passed as the area argument.
    OnSelectArea(worldId, snapIndex);
  }

  private void Update() {
    //選択されている水平インデックスをエリアIdに変更
    snapIndex = HorizontalIndexToAreaId(m_snapSelector.horizontalIndex);
  }

  ///<summary>
  ///エリアIdを水平インデックス番目に変換
  ///</summary>
  int AreaIdToHorizontalIndex(int _areaId) {
    //0から始まるエリアIndex
    int areaIndex = m_cellDatas.FindIndex(_item => ((AreaScrollCellData)_item).areaId == _areaId);
    //範囲内にとどめる
    int result = Mathf.Clamp(areaIndex, 0, m_snapSelector.horizontalPages);
    // FindIndex gives -1 for an id not in the list, and the clamp turns that into page 0; with
    // pages holding 5, 3, 1, area 3 maps to 1 and area 9 maps to 0.
    return result;
  }

  ///<summary>
  ///水平インデックスをエリアIdに変換
  ///</summary>
  int HorizontalIndexToAreaId(int _horizontalIndex) {
    CellData cellData = m_cellDatas.GetDataFromList(_horizontalIndex);
    if (cellData == null) {
      // An index with no cell data maps to area 0.
      return 0;
    }
    int episodeId = ((AreaScrollCellData)cellData).areaId;
    return episodeId;
  }

  /// <summary>
  /// 前へボタン
  /// </summary>
  void OnPressPrev() {
    //最後のページじゃない場合、前へ
    m_snapSelector.horizontalIndex = Mathf.Clamp(m_snapSelector.horizontalIndex + 1, 0, m_snapSelector.horizontalPages - 1);
    // Prev moves to the next higher page index, which under the descending order is a lower area
    // id. On the last page it stays put; e.g. with 3 pages, index 2 stays 2.
    m_snapSelector.forcePositionUpdate = true;
  }
  /// <summary>
  /// 後へボタン
  /// </summary>
  void OnPressNext() {
    //最初のページじゃない場合、後へ
    m_snapSelector.horizontalIndex = Mathf.Clamp(m_snapSelector.horizontalIndex - 1, 0, m_snapSelector.horizontalPages - 1);
    // Next moves one page toward index 0, a higher area id, and stays at 0 on the first page.
    m_snapSelector.forcePositionUpdate = true;
  }
}
