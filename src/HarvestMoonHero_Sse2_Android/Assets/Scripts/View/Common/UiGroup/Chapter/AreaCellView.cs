/*
 * Area cell view that shows the area name. When the world or area id differs from the last one
 * shown, it rewires and reloads its ChapterSelectView. Chapter select and detail presses from that
 * view, as well as the prev and next buttons, are forwarded to callbacks set by the owning scroll
 * cell. The chapter list's scroll position is written back into the current cell data so it can be
 * restored.
 */
using System;
using TMPro;
using UnityEngine;

public class AreaCellView : AreaCellViewBase
{
    private bool m_isInitialized;

    [SerializeField]
    private TextMeshProUGUI m_areaTitle;

    [SerializeField]
    private ChapterSelectView m_chapterSelectView;

    public override Action<int, int, int> cb_onSelectChapter { get; set; }
    public override Action<int, int, int> cb_onDetailChapter { get; set; }
    public override Action cb_onPrev { get; set; }
    public override Action cb_onNext { get; set; }

    private AreaScrollCellData m_scrollCellData;
    /// <summary>
    /// Start at -1, so the first ChangeContent with any other ids rebuilds the chapter view.
    /// </summary>
    private int m_worldId = -1;
    private int m_areaId = -1;

    public override bool isInitialized {
        get {
            return m_isInitialized;
        }
    }

    #region public method
    public override void Initialize()
    {
        //セルビューは初期化済みの状態でスクロールビューに追加されるため、初期化時は常にtrue
        m_isInitialized = true;
    }

    public override void ChangeContent(AreaScrollCellData _scrollCellData)
    {
        int old_world_id = m_worldId;
        int old_area_id = m_areaId;
        m_scrollCellData = _scrollCellData;
        m_worldId = _scrollCellData.worldId;
        m_areaId = _scrollCellData.areaId;

        // The name is refreshed on every call, even when the ids are unchanged.
        this.ChangeAreaName(m_areaId);

        bool resetChapterSelectView = (old_world_id != m_worldId) || (old_area_id != m_areaId);
        if (resetChapterSelectView) {
            this.UpdateChapterSelectView();
        }
    }
    #endregion //public method

    #region private method
    void ChangeAreaName(int _areaId)
    {
        if (!m_areaTitle) {
            return;
        }

        var record = StaticTextLoader.GetAreaText(_areaId);
        m_areaTitle.text = (record.name == null) ? string.Empty : record.name;
    }

    public void OnPressSelectChapter(int _worldId, int _areaId, int _chapterId)
    {
        NullCheckUtil.Execute_Action(this.cb_onSelectChapter, _worldId, _areaId, _chapterId);
    }

    public void OnPressDetailChapter(int _worldId, int _areaId, int _chapterId)
    {
        NullCheckUtil.Execute_Action(this.cb_onDetailChapter, _worldId, _areaId, _chapterId);
    }

    void UpdateChapterSelectView()
    {
        if (!m_chapterSelectView) {
            return;
        }

        m_chapterSelectView.cb_onSelectChapter = this.OnPressSelectChapter;
        m_chapterSelectView.cb_onDetailChapter = this.OnPressDetailChapter;
        // Reads m_scrollCellData when called, so it writes the chapter list's scroll position into
        // whichever cell data was set last.
        m_chapterSelectView.cb_onChangeChapterScrollNormalize = (float _normalize) => m_scrollCellData.scrollNormalize = _normalize;
        // 1 is used as the scroll position when no cell data is set.
        m_chapterSelectView.SetWorldAndAreaId(m_worldId, m_areaId, (m_scrollCellData == null) ? 1f : m_scrollCellData.scrollNormalize);
    }

    public void OnPressPrev()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        NullCheckUtil.Execute_Action(this.cb_onPrev);
    }

    public void OnPressNext()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        NullCheckUtil.Execute_Action(this.cb_onNext);
    }
    #endregion //private method
}
