using System;
using System.Collections.Generic;
using UnityEngine;

///<summary>
///章選択画面で使う抽象クラスの名前になりたい
///</summary>
public abstract class ChapterCellViewBase : MonoBehaviour, IChapterCellView {//継承元クラスは何でもいいのですが
                                                                             //----- params -----

  //----- field -----

  //----- property -----
  ///<summary>
  ///ChapterCellSelect
  ///</summary>
  public abstract System.Action<int, int, int> cb_onSelect { get; set; }
  ///<summary>
  ///ChapterCellDetail
  ///</summary>
  public abstract System.Action<int, int, int> cb_onDetail { get; set; }
  ///<summary>
  ///ChapterCellの初期化してるかどうか
  ///</summary>
  public abstract bool isInited { get; }
  //----- method -----

  /// <summary>
  /// 初期化処理
  /// </summary>
  public abstract void Init();

  /// <summary>
  /// 他章に入る際:コンテンツの変更する処理
  /// </summary>
  /// <param name="_chapterStages">章のステージ一覧</param>
  public abstract void ChangeContent(IEnumerable<GameData.StageData> _chapterStages);
}
