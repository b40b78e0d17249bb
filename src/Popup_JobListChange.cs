/*
 * Lets the player pick a job from a list filtered by job type. Load routes the list's selection to
 * OnSelectJob, reads the caller's callback and the current job id, and builds the list with the
 * saved filter. The type buttons rebuild the list, highlight the matching toggle, reset the scroll
 * and save the filter for the next opening. A selection is passed on to the caller, and the
 * callback is cleared when closing begins, so later selections reach no one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 変更する仕事選択ポップアップ
/// </summary>
public class Popup_JobListChange : PopupBase
{
    /// <summary>
    /// トグルデータクラス指定する仕事タイプと種別を切り替えるボタンを対応付け
    /// </summary>
    [System.Serializable]
    public class ToggleData
    {
        /// <summary>
        /// 指定する仕事タイプ
        /// </summary>
        public GameClass.eJobType jobType;

        /// <summary>
        /// 種別を切り替えるボタン
        /// </summary>
        public GameObject toggleObject;
    }

    /// <summary>
    /// 仕事一覧
    /// </summary>
    [SerializeField]
    private JobChangeList m_jobChangeList;

    /// <summary>
    /// 種別を切り替えるトグル
    /// </summary>
    [SerializeField]
    private List<ToggleData> m_toggles;

    /// <summary>
    /// 表示する仕事Id
    /// </summary>
    private int m_jobId = -1;

    /// <summary>
    /// ポップアップはオープンアニメーション中か
    /// </summary>
    private bool m_isOpening = false;

    /// <summary>
    /// 変更前の仕事ID
    /// </summary>
    private int m_usingJobId;

    /// <summary>
    /// 仕事を変更するときコールされる
    /// </summary>
    private System.Action<int> m_onSelectJob;

    /// <summary>
    /// ロード.
    /// </summary>
    public override IEnumerator Load(params object[] _param)
    {
        m_jobChangeList.onSelectJob = OnSelectJob;

        // Parameter 0 is the selection callback and parameter 1 the current job id, which every
        // list rebuild receives.
        m_onSelectJob = NullCheckUtil.GetDataFromObjectArray<System.Action<int>>(_param, 0);

        m_usingJobId = NullCheckUtil.GetDataFromObjectArray<int>(_param, 1);

        GameClass.eJobType sortType = SaveDataManager.Get_JobSortType();

        m_jobChangeList.Init(
            sortType,
            m_usingJobId
            );

        ChangeToggle(sortType);

        return base.Load(_param);
    }

    /// <summary>
    /// 仕事変更後に呼ばれる仕事を変更されたかのフラグを元に戻す
    /// </summary>
    public void ResetJobId()
    {
        // -1 is the no-selection value, as at start; OnSelectJob never stores a negative id.
        m_jobId = -1;
    }

    /// <summary>
    /// ポップアップのオープンアニメーションが開始する前に呼ばれる
    /// </summary>
    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;
        base.OnPopupOpenBegin();
    }

    /// <summary>
    /// ポップアップのオープンアニメーションが終わった後に呼ばれる
    /// </summary>
    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }

    /// <summary>
    /// 開くとき実行
    /// </summary>
    protected override void Update()
    {
        // The scroll position is reset on every frame of the open animation, between
        // OnPopupOpenBegin and OnPopupOpenEnd.
        if (m_isOpening)
        {
            m_jobChangeList.ResetScrollPosition();
        }
        base.Update();
    }

    /// <summary>
    /// このポップアップが閉じ始めるときに呼ばれる
    /// </summary>
    public override void OnPopupCloseBegin()
    {
        // 変更したコールバックを消す
        m_onSelectJob = null;
        base.OnPopupCloseBegin();
    }

    /// <summary>
    /// いずれかの仕事を変更したとき呼ばれる
    /// </summary>
    /// <param name="_jobId">The job unique identifier.</param>
    private void OnSelectJob(int _jobId)
    {
        // Negative ids are dropped without touching m_jobId or calling the caller.
        if (_jobId < 0)
        {
            return;
        }
        m_jobId = _jobId;
        NullCheckUtil.Execute_Action<int>(m_onSelectJob, m_jobId);
    }

    /// <summary>
    /// 仕事タイプを切り替えるボタンが押されたときのトグルの見た目を変更
    /// </summary>
    /// <param name="_type">変更された仕事タイプ</param>
    private void ChangeToggle(GameClass.eJobType _type)
    {
        // Only the toggle whose jobType equals the filter is active, and entries without an object
        // are skipped; None is the filter used by the show-all button.
        foreach (ToggleData data in m_toggles)
        {
            if (!data.toggleObject)
            {
                continue;
            }
            GameObjectUtil.SetActiveWhenNeeded(data.toggleObject, data.jobType == _type);
        }
    }

    /// <summary>
    /// 種別を全てにするボタンが押されたとき
    /// </summary>
    public void OnPress_ShowAll()
    {
        ExecSortWithSound(GameClass.eJobType.None);
    }

    /// <summary>
    /// 種別を通常にするボタンが押されたとき
    /// </summary>
    public void OnPress_Normal()
    {
        ExecSortWithSound(GameClass.eJobType.Normal);
    }

    /// <summary>
    /// 種別を攻撃にするボタンが押されたとき
    /// </summary>
    public void OnPress_Atk()
    {
        ExecSortWithSound(GameClass.eJobType.Attack);
    }

    /// <summary>
    /// 種別を防御にするボタンが押されたとき
    /// </summary>
    public void OnPress_Def()
    {
        ExecSortWithSound(GameClass.eJobType.Defence);
    }

    /// <summary>
    /// 種別を魔法にするボタンが押されたとき
    /// </summary>
    public void OnPress_Magic()
    {
        ExecSortWithSound(GameClass.eJobType.Magic);
    }

    /// <summary>
    /// 種別を速度にするボタンが押されたとき
    /// </summary>
    public void OnPress_Speed()
    {
        ExecSortWithSound(GameClass.eJobType.Speed);
    }

    /// <summary>
    /// 種別を変更するボタンが押されたとき
    /// </summary>
    /// <param name="_type">変更する仕事タイプ</param>
    private void ExecSortWithSound(GameClass.eJobType _type)
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        // The list is rebuilt first, then the toggle and scroll updated, and the filter saved last
        // so the next Load opens with it.
        m_jobChangeList.Init(_type, m_usingJobId);
        ChangeToggle(_type);

        m_jobChangeList.ResetScrollPosition();

        SaveDataManager.SetJobSortType(_type);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }

}
