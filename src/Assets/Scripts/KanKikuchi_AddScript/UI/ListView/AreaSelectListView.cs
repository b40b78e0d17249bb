/*
 * Vertical list of the areas in one world. Setting worldId to a new value rebuilds the rows
 * through SelectWorld, with one AreaSelectListScrollCellData for each stage from
 * DB.GetAllAreaFirstStages that DB.IsShowedStage allows. Each row's select and detail buttons
 * reach cb_onSelectArea and cb_onDetailArea through the private relay methods, carrying the world
 * and area ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AreaSelectListView : MonoBehaviour {
  //--------
  //フリー版
  //--------

  //-----params-----
  [SerializeField]
  DataScroll m_dataScroll;
  [SerializeField]
  CanvasGroup m_canvasGroup;

  //-----properties-----
  int m_worldId = -1;

  //-----field-----
  public System.Action<int, int> cb_onSelectArea { get; set; }
  public System.Action<int, int> cb_onDetailArea { get; set; }
  //-----method-----

  public int worldId {
    get {
      return m_worldId;
    }
    set {
      int lastValue = m_worldId;
      m_worldId = value;
      if(lastValue != m_worldId) {
        // Assigning the current value again does nothing; call SelectWorld directly to rebuild the
        // same world.
        SelectWorld(m_worldId);
      }
    }
  }

  public void SetViewActive(bool _active) {
    if (m_canvasGroup == null) {
      return;
    }
    // Alpha, interactability and raycast blocking all follow _active, so a hidden list is
    // invisible and ignores input. Without a CanvasGroup nothing changes.
    float alpha = _active ? 1f : 0f;
    m_canvasGroup.alpha = alpha;
    if (m_canvasGroup.interactable != _active) {
      m_canvasGroup.interactable = _active;
    }

    if (m_canvasGroup.blocksRaycasts != _active) {
      m_canvasGroup.blocksRaycasts = _active;
    }
  }

  ///<summary>
  ///引数のデータを元にViewを更新する
  ///</summary>
  public void SelectWorld(int _worldId) {
    List<CellData> cellDatas = new List<CellData>();

    IEnumerable<GameData.StageData> stagesWithAreaInitNoFraud = DB.GetAllAreaFirstStages(_worldId).
    Where(_stage => DB.IsShowedStage(_stage.stageId));

    foreach (GameData.StageData s in stagesWithAreaInitNoFraud) {
      AreaSelectListScrollCellData areaSelectCellData = new AreaSelectListScrollCellData();
      // Rows use a fixed height of 200 and take the world id that was passed in, not the stage's
      // own.
      areaSelectCellData.height = 200;
      areaSelectCellData.onDetail = OnDetailArea;
      areaSelectCellData.onSelect = OnSelectArea;
      areaSelectCellData.worldId = _worldId;
      areaSelectCellData.areaId = s.areaId;
      cellDatas.Add(areaSelectCellData);
    }
    //座標を初回実行時のものに調整
    if (m_dataScroll != null) {
      m_dataScroll.Init(cellDatas);
    }
  }

  void OnSelectArea(int _worldId, int _areaId) {
    NullCheckUtil.Execute_Action(cb_onSelectArea, _worldId, _areaId);
  }

  void OnDetailArea(int _worldId, int _areaId) {
    NullCheckUtil.Execute_Action(cb_onDetailArea, _worldId, _areaId);
  }

}
