/*
 * Scroll cell that receives an AreaScrollCellData and remembers the world and area ids it last
 * showed. Only when either id changes does it hand the data and its callbacks to its area cell
 * view. That view comes from a serialized AreaCellViewBase, which is cached as an interface and
 * initialized lazily on first access.
 */
using UnityEngine;

public class AreaScrollCell : DataScrollCell
{
    [SerializeField]
    private AreaCellViewBase m_chapterCellViewBase;

    private IAreaCellView m_areaCellView;

    /// <summary>
    /// Copies the serialized base on first use and calls Initialize whenever the view reports it is
    /// not initialized, so callers never initialize it themselves; returns null when no base is
    /// assigned.
    /// </summary>
    public IAreaCellView areaCellView {
        get {
            if (m_areaCellView == null && m_chapterCellViewBase != null) {
                m_areaCellView = m_chapterCellViewBase;
            }

            if (m_areaCellView != null && !m_areaCellView.isInitialized) {
                m_areaCellView.Initialize();
            }
            return m_areaCellView;
        }
    }

    bool m_isChangedWorldId;
    bool m_isChangedAreaId;

    /// <summary>
    /// Starts at -1, so the first update counts as a change even for default data whose ids are 0.
    /// </summary>
    private int m_worldId = -1;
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

    private int m_areaId = -1;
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

    public override void UpdateContent(params object[] _objects)
    {
        var scrollCellData = NullCheckUtil.GetDataFromObjectArray<AreaScrollCellData>(_objects, 0);
        if (scrollCellData == null) {
            scrollCellData = new AreaScrollCellData();
        }

        this.worldId = scrollCellData.worldId;
        this.areaId = scrollCellData.areaId;

        if (m_isChangedWorldId || m_isChangedAreaId) {
            this.OnChangeDifferentArea(scrollCellData);
        }
        // Flags are cleared after each update, so a later call with the same ids skips the view
        // refresh.
        m_isChangedWorldId = m_isChangedAreaId = false;
    }

    #region on event
    private void OnChangeDifferentArea(AreaScrollCellData _scrollCellData)
    {
        if (this.areaCellView == null) {
            return;
        }

        // With no stages for the area, the view and its callbacks are left as they were.
        var stages = DB.GetAreaStages(this.worldId, this.areaId);
        if (NullCheckUtil.IsNullOrEmpty_Collection(stages)) {
            return;
        }

        areaCellView.cb_onSelectChapter = _scrollCellData.onSelect;
        areaCellView.cb_onDetailChapter = _scrollCellData.onDetail;
        areaCellView.cb_onPrev = _scrollCellData.onPrev;
        areaCellView.cb_onNext = _scrollCellData.onNext;
        areaCellView.ChangeContent(_scrollCellData);
    }
    #endregion //on event
}
