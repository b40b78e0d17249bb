/*
 * Owns the area-select and chapter-select background instances for one world. Each is loaded
 * through a ResourcePool, created under m_backGroundParent, and then given the active state and
 * selection that callers requested earlier. The setters record requests even while no instance
 * exists, and the post-creation handlers reapply them, so calls made before loading finishes are
 * not lost. Taps on a created instance are forwarded through cb_onTapArea and cb_onTapChapter.
 * cb_onChangeActiveBackGround fires on every active-flag assignment and after each creation.
 * Queries return null or Vector3.zero while the matching instance is missing.
 */
using System.Linq;
using UnityEngine;

public class StageSelectBackGroundController : MonoBehaviour
{
    public System.Action cb_onChangeActiveBackGround { get; set; }

    [SerializeField]
    private Transform m_backGroundParent = null;

    private AreaSelectBackGround m_activeAreaBackGround = null;
    private ChapterSelectBackGround m_activeChapterBackGround = null;
    private bool m_isActiveAreaBackGround = false;
    private bool m_isActiveChapterBackGround = false;

    /// <summary>
    /// These hold the last requested selection, so it can be applied once the background finishes
    /// creating.
    /// </summary>
    private int m_selectingAreaId = 0;
    private int m_selectingChapterId = 0;

    /// <summary>
    /// 生成開始したか？
    /// </summary>
    bool m_isStartedCreateAreaSelect = false;
    /// <summary>
    /// 生成開始したか？
    /// </summary>
    bool m_isStartedCreateChapterSelect = false;

    private System.Action<int> m_cb_onTapArea;
    private System.Action<int, int> m_cb_onTapChapter;
    private System.Action m_cb_onLerped;
    private System.Action m_cb_onCreatedAreaBackGround;
    private System.Action m_cb_onCreatedChapterBackGround;

    /// <summary>
    /// The pools are keyed by the strings built in the Create methods below.
    /// </summary>
    private ResourcePool<string, AreaSelectBackGround> m_areabackGroundPool = new ResourcePool<string, AreaSelectBackGround>();
    private ResourcePool<string, ChapterSelectBackGround> m_chapterBackGroundPool = new ResourcePool<string, ChapterSelectBackGround>();

    /// <summary>
    /// Every assignment fires cb_onChangeActiveBackGround, even when the value does not change.
    /// </summary>
    private bool isActiveAreaBackGround
    {
        get { return this.m_isActiveAreaBackGround; }
        set
        {
            this.m_isActiveAreaBackGround = value;
            OnChangeActiveBackGround();
        }
    }

    /// <summary>
    /// Like isActiveAreaBackGround, this notifies on each assignment.
    /// </summary>
    private bool isActiveChapterBackGround
    {
        get { return this.m_isActiveChapterBackGround; }
        set
        {
            this.m_isActiveChapterBackGround = value;
            OnChangeActiveBackGround();
        }
    }

    public System.Action<int> cb_onTapArea
    {
        get { return m_cb_onTapArea; }
        set { m_cb_onTapArea = value; }
    }
    public System.Action<int, int> cb_onTapChapter
    {
        get { return m_cb_onTapChapter; }
        set { m_cb_onTapChapter = value; }
    }

    public System.Action cb_onLerped
    {
        get { return m_cb_onLerped; }
        set { m_cb_onLerped = value; }
    }

    public System.Action cb_onCreatedAreaBackGround
    {
        get { return m_cb_onCreatedAreaBackGround; }
        set { m_cb_onCreatedAreaBackGround = value; }
    }
    public System.Action cb_onCreatedChapterBackGround
    {
        get { return m_cb_onCreatedChapterBackGround; }
        set { m_cb_onCreatedChapterBackGround = value; }
    }

    //=========================================================================

    public Vector3 areaClipLeftTop { get { return m_activeAreaBackGround == null ? Vector3.zero : m_activeAreaBackGround.clipWorldLeftTop; } }
    /// <summary>
    /// The clip corners come from the created instances and are Vector3.zero until then.
    /// </summary>
    public Vector3 areaClipRightBottom { get { return m_activeAreaBackGround == null ? Vector3.zero : m_activeAreaBackGround.clipWorldRightBottom; } }
    public Vector3 stageClipLeftTop { get { return m_activeChapterBackGround == null ? Vector3.zero : m_activeChapterBackGround.clipWorldLeftTop; } }
    public Vector3 stageClipRightBottom { get { return m_activeChapterBackGround == null ? Vector3.zero : m_activeChapterBackGround.clipWorldRightBottom; } }

    //=========================================================================

    /// <summary>
    /// エリアSelect背景の生成
    /// </summary>
    public void CreateAreaSelectBackGround(int _worldId)
    {
        // Creation starts at most once per component. A later call, even with a different world
        // id, returns here without loading.
        if (m_isStartedCreateAreaSelect)
        {
            return;
        }

        m_isStartedCreateAreaSelect = true;
        // For world 2 this registers key AreaSelect_2 for prefab AreaSelect_2 under Prefabs/Map,
        // then requests it asynchronously. The copy is made in _CreateAreaSelectBackGround.
        m_areabackGroundPool.Load_Add("AreaSelect_" + _worldId, "Prefabs/Map", "AreaSelect_" + _worldId);
        m_areabackGroundPool.GetAsync("AreaSelect_" + _worldId, _CreateAreaSelectBackGround);
    }

    /// <summary>
    /// チャプターSelect背景の生成
    /// </summary>
    public void CreateChapterSelectBackGround(int _worldId)
    {
        if (m_isStartedCreateChapterSelect)
        {
            return;
        }

        m_isStartedCreateChapterSelect = true;
        // Here the pool key has no underscore while the prefab name does: key ChapterSelect2 maps
        // to prefab ChapterSelect_2. GetAsync must use the same key as Load_Add.
        m_chapterBackGroundPool.Load_Add("ChapterSelect" + _worldId, "Prefabs/Map", "ChapterSelect_" + _worldId);
        m_chapterBackGroundPool.GetAsync("ChapterSelect" + _worldId, _CreateChapterSelectBackGround);
    }

    /// <summary>
    /// The flag is stored before the null check so that a background created later starts in this
    /// state. The GameObject is only toggled when its current state differs.
    /// </summary>
    public void SetActiveAreaBackGround(bool _active)
    {
        isActiveAreaBackGround = _active;
        if (m_activeAreaBackGround == null)
        {
            return;
        }

        if(m_activeAreaBackGround.gameObject.activeSelf != isActiveAreaBackGround)
        {
            m_activeAreaBackGround.gameObject.SetActive(_active);
        }
    }

    public void SetActiveChapterBackGround(bool _active)
    {
        isActiveChapterBackGround = _active;
        if (m_activeChapterBackGround == null)
        {
            return;
        }

        if (m_activeChapterBackGround.gameObject.activeSelf != isActiveChapterBackGround)
        {
            m_activeChapterBackGround.gameObject.SetActive(_active);
        }
    }

    /// <summary>
    /// The id is kept even without an instance, and OnCreatedAreaBackGround reapplies it.
    /// </summary>
    public void SelectArea(int _areaId)
    {
        m_selectingAreaId = _areaId;
        if (m_activeAreaBackGround == null)
        {
            return;
        }

        m_activeAreaBackGround.Select(m_selectingAreaId);
    }

    public void SelectChapter(int _areaId, int _chapterId)
    {
        m_selectingAreaId = _areaId;
        m_selectingChapterId = _chapterId;

        if (m_activeChapterBackGround == null)
        {
            return;
        }

        m_activeChapterBackGround.Select(m_selectingAreaId, m_selectingChapterId);
    }

    // AreaかChapterとってくる
    public Camera GetCamera()
    {
        // The area background wins when both flags are true. The result is null when neither is
        // active or the active one is not created yet.
        if (isActiveAreaBackGround)
        {
            return GetCamera_Area();
        }
        if (isActiveChapterBackGround)
        {
            return GetCamera_Chapter();
        }

        return null;
    }

    public Camera GetCamera_Area()
    {
        if(m_activeAreaBackGround == null)
        {
            return null;
        }

        return m_activeAreaBackGround.GetCamera();
    }

    public Camera GetCamera_Chapter()
    {
        if (m_activeChapterBackGround == null)
        {
            return null;
        }

        return m_activeChapterBackGround.GetCamera();
    }

    public Vector3 GetAreaPosition(int _areaId)
    {
        if (m_activeAreaBackGround == null)
        {
            return Vector3.zero;
        }

        return m_activeAreaBackGround.GetSymbolPosition(_areaId);
    }

    public Vector3 GetChapterPosition(int _areaId, int _chapterId)
    {
        if (m_activeChapterBackGround == null)
        {
            return Vector3.zero;
        }

        return m_activeChapterBackGround.GetSymbolPosition(_areaId, _chapterId);
    }

    //=========================================================================

    private void _CreateAreaSelectBackGround(AreaSelectBackGround _original)
    {
        // A copy of the pooled prefab is made as a child of m_backGroundParent, and the prefab
        // stays the template.
        m_activeAreaBackGround = GameObject.Instantiate(_original, m_backGroundParent);
        OnCreatedAreaBackGround();
    }

    private void _CreateChapterSelectBackGround(ChapterSelectBackGround _original)
    {
        m_activeChapterBackGround = GameObject.Instantiate(_original, m_backGroundParent);
        OnCreatedChapterBackGround();
    }

    // エリアSelect背景の生成後アクション
    private void OnCreatedAreaBackGround()
    {
        // Visibility and the pending selection are applied first. The tap handler is hooked and
        // Init runs next, and only then are listeners notified, so they see a set-up background.
        m_activeAreaBackGround.gameObject.SetActive(isActiveAreaBackGround);
        SelectArea(m_selectingAreaId);

        m_activeAreaBackGround.onSelectArea = this.OnSelectArea;
        m_activeAreaBackGround.Init();

        OnChangeActiveBackGround();
        NullCheckUtil.Execute_Action(cb_onCreatedAreaBackGround);
    }

    // チャプターSelect背景の生成後アクション
    private void OnCreatedChapterBackGround()
    {
        m_activeChapterBackGround.gameObject.SetActive(isActiveChapterBackGround);
        // SelectChapter writes the stored ids back and applies them now that the instance exists.
        SelectChapter(m_selectingAreaId, m_selectingChapterId);

        m_activeChapterBackGround.onSelectChapter = this.OnSelectChapter;
        m_activeChapterBackGround.Init();

        OnChangeActiveBackGround();
        NullCheckUtil.Execute_Action(cb_onCreatedChapterBackGround);
    }

    // エリアをタップ時のアクション
    private void OnSelectArea(int _areaId)
    {
        // Unlike a chapter tap, an area tap leaves m_selectingAreaId unchanged; the listener
        // decides whether to call SelectArea.
        NullCheckUtil.Execute_Action(cb_onTapArea, _areaId);
    }

    // チャプターをタップ時のアクション
    private void OnSelectChapter(int _areaId, int _chapter)
    {
        // The tapped chapter becomes the stored selection and is applied to the instance before
        // the listener hears of it. This handler is only hooked onto the created instance, so
        // m_activeChapterBackGround is set here.
        m_selectingAreaId = _areaId;
        m_selectingChapterId = _chapter;

        m_activeChapterBackGround.Select(m_selectingAreaId, m_selectingChapterId);
        NullCheckUtil.Execute_Action(cb_onTapChapter, _areaId, _chapter);
    }

    /// <summary> 表示中の背景の変更後に実行されるアクション </summary>
    private void OnChangeActiveBackGround()
    {
        NullCheckUtil.Execute_Action(cb_onChangeActiveBackGround);
    }

    private void Update()
    {
    }
}
