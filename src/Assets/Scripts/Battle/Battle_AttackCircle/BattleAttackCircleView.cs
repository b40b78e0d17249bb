using System;

using UnityEngine;

/// <summary>
/// 攻撃円のひとつひとつのView
/// </summary>
public class BattleAttackCircleView : MonoBehaviour
{
    /// <summary>
    /// 演出が終了した際に呼ばれるアクション
    /// </summary>
    public Action onFinish;

    /// <summary>
    /// 円の中心部分のトランスフォーム
    /// </summary>
    [SerializeField]
    private Transform m_center_trans;

    /// <summary>
    /// 円の終了演出のアニメータ
    /// </summary>
    [SerializeField]
    private Animator m_animator;

    /// <summary>
    /// 円の終了演出のアニメータ
    /// </summary>
    private AnimatorPlayer animatorPlayer = new AnimatorPlayer();

    /// <summary>
    /// 最小中心部分
    /// </summary>
    private const float MIN_CENTER = 0.02f;

    /// <summary>
    /// 最大中心部分
    /// </summary>
    private const float MAX_CENTER = 1f;

    /// <summary>
    /// 演出が終了状態かどうか
    /// </summary>
    private bool is_ended;

    /// <summary>
    /// 演出が完了状態かどうか
    /// </summary>
    private bool is_finished;



    /// <summary>
    /// 演出が終了状態かどうか
    /// </summary>
    public bool isEnded
    {
        get { return is_ended; }
    }

    /// <summary>
    /// 演出が完了状態かどうか
    /// </summary>
    public bool isFinished
    {
        get { return is_finished; }
    }

    /// <summary>
    /// 演出を終了状態にする
    /// </summary>
    public void TransitionEnd()
    {
        if (is_ended || is_finished) { return; }

        is_ended = true;
        if (m_animator == null)
        {
            OnFinish();
            return;
        }

        //アニメータが止まってる状態で再度アニメータを再開しようとすると例外が出るので、アニメータの状態を初期状態にして再度演出する。
        m_animator.Rebind();
        animatorPlayer.Play(new AnimatorPlayer.PlayInfo()
        {
            animator = m_animator,
            state_name = "End",
            normalize_call_point = 1,
            call_back = new System.Action(OnFinish),
        });
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        animatorPlayer.Update();
    }

    /// <summary>
    /// 演出終了時処理
    /// </summary>
    private void OnFinish()
    {
        is_finished = true;
        NullCheckUtil.Execute_Action(onFinish);
    }

    /// <summary>
    /// 座標を設定する
    /// </summary>
    /// <param name="_pos">座標</param>
    public void SetPos(Vector3 _pos)
    {
        if (is_ended || is_finished) { return; }
        transform.localPosition = _pos;
    }

    /// <summary>
    /// 現在の秒数に合わせて円の中心の正規化を設定する。baseよりアニメータが動くのでできる限りbaseのUpdate後に実行する。
    /// </summary>
    /// <param name="_normal">正規化数値[0~1] </param>
    public void SetNormalize(float _normal)
    {
        if (!m_center_trans) { return; }

        float _scale = MIN_CENTER + ((MAX_CENTER - MIN_CENTER) * _normal);
        _scale = Mathf.Clamp(_scale, MIN_CENTER, MAX_CENTER);

        m_center_trans.localScale = new Vector3(_scale, _scale, 1);
    }

    /// <summary>
    /// 今までの演出状態を削除する
    /// </summary>
    public void ResetState()
    {
        is_ended = false;
        is_finished = false;

        if (m_animator && gameObject.activeInHierarchy)
        {
            m_animator.Rebind();
            m_animator.Play("Idle", 0, 0f);
        }
    }

    /// <summary>
    /// 演出を強制的に完了状態にする
    /// </summary>
    public void ForceEndState()
    {
        is_ended = true;
        is_finished = true;
    }
}
