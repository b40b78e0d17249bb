/*
 * Fills one chapter cell from the stages of that chapter. ChangeContent takes the world, area and
 * chapter ids from the first stage, sets the id and title texts from the chapter text record, and
 * shows a cleared or not-cleared marker. The stored ids are what the select and detail buttons
 * pass to cb_onSelect and cb_onDetail. Init only marks the cell as initialised.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;

public class ChapterCellView : ChapterCellViewBase {
  //初期化済みかどうか
  bool m_isInited;

  int m_worldId;
  int m_areaId;
  int m_chapterId;

  public override Action<int, int, int> cb_onSelect { get; set; }
  public override Action<int, int, int> cb_onDetail { get; set; }

  [SerializeField]
  TextMeshProUGUI m_chapterIdText;
  [SerializeField]
  TextMeshProUGUI m_chapterTitle;
  [SerializeField]
  GameObject[] m_clearStageObjects;
  //-----params-----

  //----- property -----
  public override bool isInited { get { return m_isInited; } }
  //----- method -----

  /// <summary>
  /// 初期化処理
  /// </summary>
  public override void Init() {
    //初期化済みに変更
    m_isInited = true;
  }

  public override void ChangeContent(IEnumerable<GameData.StageData> _chapterStages) {
    if (_chapterStages == null) {
      // A null sequence leaves the previous content and ids in place. The sequence is enumerated
      // more than once below, so it must be re-enumerable.
      return;
    }
    SetIdFromFirstStageData(_chapterStages);
    ChangeStageAreaIdText(m_chapterId);
    ChangeChapter(m_chapterId);
    ChangeClearImage(_chapterStages);
  }

  void SetIdFromFirstStageData(IEnumerable<GameData.StageData> _chapterStages) {
    GameData.StageData headStage = _chapterStages.FirstOrDefault();//章の先頭
    // An empty chapter sets all three ids to -1, and the texts are then looked up with chapter id
    // -1.
    if (headStage == null) {
      m_worldId = -1;
      m_areaId = -1;
      m_chapterId = -1;
      return;
    }
    m_worldId = headStage.worldId;
    m_areaId = headStage.areaId;
    m_chapterId = headStage.chapterId;
  }

  /// <summary>
  /// 「章」を変える
  /// </summary>
  void ChangeChapter(int _chapterId) {
    if (!m_chapterTitle) {
      return;
    }
    s_chapter_text.Record chapterText = StaticTextLoader.GetChapterText(_chapterId);
    m_chapterTitle.text = chapterText.name == null ? string.Empty : chapterText.name;
  }
  /// <summary>
  /// 章の別名文字列、「章」の上にある数値と関数を変える。
  /// </summary>
  void ChangeStageAreaIdText(int _chapterId) {
    if (!m_chapterIdText) {
      return;
    }
    //章の文字列のレコードを取得
    s_chapter_text.Record chapterText = StaticTextLoader.GetChapterText(_chapterId);
    //"1-4"のように"エリア段位-ステージ段位"で指定したい時
    m_chapterIdText.text = chapterText.id_name == null ? string.Empty : chapterText.id_name;
  }

  void ChangeClearImage(IEnumerable<GameData.StageData> _chapterStages) {
    if (m_clearStageObjects == null) {
      return;
    }
    // Starts true, so an empty stage list counts as cleared; the loop stops at the first stage
    // that DB.IsClearedStage rejects.
    bool isClearChapter = true;
    if (_chapterStages != null) {
      foreach (GameData.StageData stage in _chapterStages) {
        isClearChapter &= DB.IsClearedStage(stage.stageId);
        if (!isClearChapter) {
          break;
        }
      }
    }
    // At most one slot ends up active: index 2 when the whole chapter is cleared, index 1
    // otherwise, and every other slot is deactivated. For example, with three objects a cleared
    // chapter gives off, off, on and an uncleared one gives off, on, off. Null slots are skipped.
    int length = m_clearStageObjects.Length;
    for (int i = 0; i < length; i++) {
      if (isClearChapter && (i == 2)) {
        if (m_clearStageObjects[i] != null) {
          m_clearStageObjects[i].SetActiveWhenNeeded(true);
        }
      } else if ((!isClearChapter) & (i == 1)) {
        if (m_clearStageObjects[i] != null) {
          m_clearStageObjects[i].SetActiveWhenNeeded(true);
        }
      } else {
        if (m_clearStageObjects[i] != null) {
          m_clearStageObjects[i].SetActiveWhenNeeded(false);
        }
      }
    }
  }

  //-----------イベント系-----------
  public void OnPressSelect() {
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    // Passes the ids stored by the last ChangeContent.
    NullCheckUtil.Execute_Action(cb_onSelect, m_worldId, m_areaId, m_chapterId);
  }

  public void OnPressDetail() {
    NullCheckUtil.Execute_Action(cb_onDetail, m_worldId, m_areaId, m_chapterId);
  }
}
