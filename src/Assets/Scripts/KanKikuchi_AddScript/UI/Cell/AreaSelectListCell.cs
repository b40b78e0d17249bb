/*
 * Shows one area row in the area-select list. UpdateContent takes the AreaSelectListScrollCellData
 * at index 0, stores its ids and callbacks, and rebuilds the text and background sprite only when
 * the world or area id differs from what the cell last showed. The id setters raise change flags
 * that UpdateContent reads and then clears, so a recycled cell fed the same ids skips the text
 * lookup and sprite load.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class AreaSelectListCell : DataScrollCell {
  //----- params -----
  //----- field -----
  [SerializeField]
  Image m_backImage;

  [SerializeField]
  TextMeshProUGUI m_clearText;

  [SerializeField]
  TextMeshProUGUI m_numText;

  // 例) グロウシオ達が収穫に来た
  [SerializeField]
  TextMeshProUGUI m_nameText;

  //この変数がtrueのとき更新する
  bool m_isChangedWorldId;
  //この変数がtrueのとき更新する
  bool m_isChangedAreaId;

  Action<int, int> m_onSelect;
  Action<int, int> m_onDetail;
  //----- property -----
  ///<summary>
  ///章id.
  ///</summary>
  int m_worldId = -1;
  public int worldId {
    get {
      return m_worldId;
    }
    private set {
      if (m_worldId != value) {
        m_isChangedWorldId = true;
      }
      m_worldId = value;
    }
  }
  ///<summary>
  ///エリアid
  ///</summary>
  int m_areaId = -1;
  public int areaId {
    get {
      return m_areaId;
    }
    private set {
      if (m_areaId != value) {
        m_isChangedAreaId = true;
      }
      m_areaId = value;
    }
  }

  //----- method -----
  public override void UpdateContent(params object[] _objects) {
    AreaSelectListScrollCellData cellData = _objects.GetDataFromObjectArray<AreaSelectListScrollCellData>(0);
    if (cellData == null) {
      return;
    }

    // Ids start at -1, so the first data carrying real ids always counts as a change.
    worldId = cellData.worldId;
    areaId = cellData.areaId;

    //イベントを登録
    m_onSelect = cellData.onSelect;
    m_onDetail = cellData.onDetail;

    //---変数が更新されていれば更新---
    if (m_isChangedWorldId || m_isChangedAreaId) {
      OnChangeDifferentArea();
    }

    //変更フラグ初期化
    m_isChangedWorldId = m_isChangedAreaId = false;
  }

  void OnChangeDifferentArea() {
    //遺跡の文字列のレコードを取得
    s_area_text.Record record = StaticTextLoader.GetAreaText(areaId);

    //背景のスプライトを更新
    if (m_backImage) {
      // Clearing the color hides the previous area's sprite until the asynchronous load calls
      // SetSpriteToBackground, which sets the new sprite and turns the image white.
      m_backImage.color = Color.clear;
      //NOTE. 注意.これをするとスプライトが更新されても元の色は反映されない.
      StaticResourcePool.GetAsync_AreaSelectUiSprite(record.background_id, SetSpriteToBackground);
    }

    //クリアの文字列を更新
    if (m_clearText) {
      //以下はフリー版の都合上.
      m_clearText.text = string.Empty;
    }

    if (m_numText) {
      // Number and name both come from the one area record fetched by areaId above.
      m_numText.text = record.id_name;
    }

    //遺跡名を更新
    if (m_nameText) {
      m_nameText.text = record.name;
    }
  }
  void SetSpriteToBackground(Sprite _sp) {
    if (!this) {
      //自分が削除されていることを参照しているかもしれないので自分がnullチェック
      return;
    }
    if (!this.gameObject) {
      //オブジェクトが削除されていることを参照しているかもしれないのでオブジェクトがnullチェック
      return;
    }
    if (!m_backImage) {
      return;
    }
    m_backImage.sprite = _sp;
    //色を戻す
    m_backImage.color = Color.white;
  }

  //-----------イベント系-----------
  public void OnPressSelect() {
    SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    // Plays the OK sound before passing the cell's current world and area ids to the select
    // callback. OnPressDetail passes the same ids without a sound.
    NullCheckUtil.Execute_Action(m_onSelect, worldId, areaId);
  }

  public void OnPressDetail() {
    NullCheckUtil.Execute_Action(m_onDetail, worldId, areaId);
  }
}
