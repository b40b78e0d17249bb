/*
 * Drives the stage select screen. Load, run as a coroutine, creates the StageSelectUI prefab under
 * m_uiParent through ResourceManager when none exists, wires the UI's selection and back callbacks
 * to this component, and then hides the area background. Picking an area swaps the background.
 * Picking a stage stores the four ids and opens a start-confirmation popup, whose OK button raises
 * cb_onSelectStage. The id fields are shared between the UI callbacks and that popup, so OK
 * reports the ids from the latest selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour
{
    /// <summary>
    /// Raised with the world, area, chapter and stage ids, in that order, only after the player
    /// confirms the start popup.
    /// </summary>
    public Action<int, int, int, int> cb_onSelectStage { get; set; }
    public Action cb_onPressHome { get; set; }

    [SerializeField]
    private AreaSelectBackGroundController m_areaSelectBackGroundController = null;
    [SerializeField]
    private Canvas m_uiParent = null;

    private StageSelectUI m_stageSelectUi = null;

    private int m_worldId = 0;
    private int m_areaId = 0;
    private int m_chapterId = 0;
    private int m_stageId = 0;
    private bool m_isHitSymbol = false;

    // エリア画面をドラッグしているか
    private bool m_isDragAreaBackGround = false;
    // ステージ画面をドラッグしているか
    private bool m_isDragChapterBackGround = false;

    /// <summary>
    /// The canvas gets the UI camera before the UI is created. The coroutine then waits on this
    /// line until the init callback fires, so hiding the background always comes last.
    /// </summary>
    public IEnumerator Load()
    {
        m_uiParent.worldCamera = Singleton<GameManager>.Instance.GetUICamera();

        bool isCreatedUI = false;
        StartLoadAndInitializeStageSelectUi(() =>
        {
            isCreatedUI = true;
        });
        yield return new WaitUntil(() => isCreatedUI);

        InitializeBackGround();
    }

    public void ResetView()
    {
        if (m_stageSelectUi)
        {
            m_stageSelectUi.ResetView();
        }

        if (m_areaSelectBackGroundController)
        {
            m_areaSelectBackGroundController.HideSoon();
        }
    }

    public void UpdateWorldData()
    {
        if (m_stageSelectUi)
        {
            m_stageSelectUi.UpdateWorldData();
        }
    }

    private void Update()
    {
        UpdateUiOpenAndCloseInput();
    }

    /// <summary>
    /// Runs once per frame. The flags are cleared at the end of every call, so a recorded drag
    /// closes its panel only in that frame, and a symbol hit in the same frame keeps both panels
    /// open.
    /// </summary>
    private void UpdateUiOpenAndCloseInput()
    {
        // エリア名をタッチしていない場合は、ドラッグしているかフラグを参照して開閉選択をする
        if (m_isHitSymbol == false)
        {
            // エリア画面をドラッグしていたら、エリア選択を閉じる
            if (m_isDragAreaBackGround)
            {
                m_stageSelectUi.CloseAreaSelect(false);
            }

            // ステージ画面をドラッグしていたら、ステージ選択を閉じる
            if (m_isDragChapterBackGround)
            {
                m_stageSelectUi.CloseStageSelect(false);
            }
        }

        // フラグリセット
        m_isHitSymbol = false;
        m_isDragAreaBackGround = false;
        m_isDragChapterBackGround = false;
    }

    private void InitializeBackGround()
    {
        m_areaSelectBackGroundController.HideSoon();
    }

    private void ChangeBackGround(int _backgroundId)
    {
        m_areaSelectBackGroundController.AsyncChange(_backgroundId);
    }

    /// <summary>
    /// The prefab is created only once; a later call just re-wires and re-initializes the existing
    /// instance.
    /// </summary>
    private void StartLoadAndInitializeStageSelectUi(Action _onInitialized)
    {
        if (m_stageSelectUi == null)
        {
            StartLoadInstantiateStageSelectUi(() =>
            {
                InitializeStageSelectUi(_onInitialized);
            });
        }
        else
        {
            InitializeStageSelectUi(_onInitialized);
        }
    }

    private void InitializeStageSelectUi(Action _onInitialized)
    {
        // The callback still fires when no UI exists, so the WaitUntil in Load can finish.
        if (null == m_stageSelectUi)
        {
            NullCheckUtil.Execute_Action(_onInitialized);
            return;
        }

        m_stageSelectUi.cb_onSelectArea = OnSelectArea;
        m_stageSelectUi.cb_onSelectChapter = OnSelectChapter;
        m_stageSelectUi.cb_onSelectStage = OnSelectStage;
        m_stageSelectUi.cb_backToHome = OnPressBackHome;
        m_stageSelectUi.cb_backToSelectChapter = OnPressBackSelectChapter;
        m_stageSelectUi.cb_onAreaSnap = OnSnapAreaStart;

        m_stageSelectUi.Initialize();
        NullCheckUtil.Execute_Action(_onInitialized);
    }

    /// <summary>
    /// StageSelectUIをロード、生成する
    /// </summary>
    private void StartLoadInstantiateStageSelectUi(Action _onInstantiated)
    {
        var loadQue = new ResourceManager.ResourceLoadQue<StageSelectUI>
        (
            "Prefabs",
            "StageSelectUI",
            _asset => 
            {
                // The instance is stored before notifying, so InitializeStageSelectUi then sees a
                // non-null UI.
                m_stageSelectUi = UnityEngine.Object.Instantiate(_asset, m_uiParent.transform);
                NullCheckUtil.Execute_Action(_onInstantiated);
            }
        );
        Singleton<ResourceManager>.Instance.Load(loadQue);
    }

    private void OnSelectArea(int _worldId, int _areaId)
    {
        m_worldId = _worldId;
        m_areaId = _areaId;

        // A negative area id falls back to the default background. For example, _areaId -1 uses
        // DEFAULT_ID, while 3 looks up area text 3 and uses its background_id.
        if (0 <= m_areaId)
        {
            s_area_text.Record data = StaticTextLoader.GetAreaText(_areaId);

            // With no text record the background stays unchanged, though the ids above are already
            // stored.
            if (data == null)
            {
                return;
            }

            ChangeBackGround(data.background_id);
        }
        else
        {
            ChangeBackGround(AreaSelectBackGroundController.DEFAULT_ID);
        }
    }

    private void OnSelectChapter(int _worldId, int _areaId, int _chapterId)
    {
        m_worldId = _worldId;
        m_areaId = _areaId;
        m_chapterId = _chapterId;
    }

    private void OnSelectStage(int _worldId, int _areaId, int _chapterId, int _stageId)
    {
        m_worldId = _worldId;
        m_areaId = _areaId;
        m_chapterId = _chapterId;
        m_stageId = _stageId;

        // ポップアップ表示
        OpenConfirm(() =>
        {
            // The lambda reads the fields when OK is pressed, not when the popup opens.
            NullCheckUtil.Execute_Action(cb_onSelectStage, m_worldId, m_areaId, m_chapterId, m_stageId);
        });
    }

    private void OnPressBackSelectChapter()
    {
    }

    private void OnPressBackHome()
    {
        NullCheckUtil.Execute_Action(cb_onPressHome);
    }

    private void OnSnapAreaStart()
    {
    }

    /// <summary>
    /// The handle is made before the popup exists so both button lambdas can capture it.
    /// OverrideQue then fills it with the opened popup, and either button closes through it. OK
    /// runs the action before closing.
    /// </summary>
    private void OpenConfirm(Action _onSelectOk)
    {
        var que = new PopupQueHander();

        var inputData = new Popup_StageStart_Confirmation.InputData()
        {
            stageId = m_stageId,
            onSelectOk = () =>
            {
                NullCheckUtil.Execute_Action(_onSelectOk);
                PopupManager.Instance.Close(que);
            },
            onSelectCancel = () =>
            {
                PopupManager.Instance.Close(que);
            }
        };
        que.OverrideQue(PopupManager.Instance.Open<Popup_StageStart_Confirmation>(inputData));
    }
}
