/*
 * Turns comma-separated attack circle descriptions into AttackCircleInfo entries kept in a
 * dictionary keyed by name, then on each Update derives elapsed seconds from an animator's current
 * state and maps them to a 0–1 progress value per circle. StartAttackCircle stores or replaces an
 * entry and raises OnStartCircle. Update raises OnEndCircle when a circle's progress first reaches
 * 1. ClearAttackCircleInfo raises OnEndCircle for every stored entry and then empties the
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// 攻撃円のモデル
/// </summary>
public class AttackCircleModel
{
    /// <summary>
    /// 攻撃円が開始された際のアクション
    /// </summary>
    public Action<string> OnStartCircle;

    /// <summary>
    /// 攻撃円が終了した際のアクション
    /// </summary>
    public Action<string> OnEndCircle;

    /// <summary>
    /// 攻撃円の情報リスト
    /// </summary>
    private Dictionary<string, AttackCircleInfo> m_circle_info_list = new Dictionary<string, AttackCircleInfo>();

    /// <summary>
    /// タイムスケール
    /// </summary>
    private float m_timeScale = 1;

    /// <summary>
    /// 攻撃円を開始する
    /// </summary>
    /// <param name="_info">
    /// 設定情報
    /// 0: 攻撃円の識別子
    /// 1: Xの座標
    /// 2: Yの座標
    /// 3: Zの座標
    /// 4: 攻撃円表示の秒数(毎フレームの秒数ではありません)
    /// 5:攻撃円発生までの待機時間
    /// </param>
    /// <param name="_to_world_trans">ワールド座標に変換するためのトランスフォーム</param>
    public void StartAttackCircle(string _info, Transform _to_world_trans = null)
    {
        if (string.IsNullOrEmpty(_info)) { return; }

        AttackCircleInfo _circle_info = new AttackCircleInfo(_info,_to_world_trans);
        // Entries without a name or with a duration of zero or less are dropped here, so later
        // division by max_sec in Update never divides by zero.
        if (!_circle_info.isValid) { return; }

        // Reusing a name overwrites the old entry and restarts its progress at 0 without raising
        // OnEndCircle for the entry it replaces.
        if (m_circle_info_list.ContainsKey(_circle_info.attack_name))
        {
            m_circle_info_list[_circle_info.attack_name] = _circle_info;
        }
        else
        {
            m_circle_info_list.Add(_circle_info.attack_name, _circle_info);
        }

        NullCheckUtil.Execute_Action(OnStartCircle, _circle_info.attack_name);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    /// <param name="_animator">指定の攻撃演出のアニメータ</param>
    public void Update(Animator _animator)
    {
        if (_animator == null) { return; }
        if (!_animator.gameObject.activeInHierarchy) { return; }

        //イベント情報の取得
        //アニメータの時間を足す
        AnimatorStateInfo _current_animator_info = _animator.GetCurrentAnimatorStateInfo(0);
        // A stopped or reversed state (product zero or negative) returns early, so no circle
        // advances or ends on that frame.
        float _sec = _current_animator_info.speed * _current_animator_info.speedMultiplier;
        if (_sec <= 0) { return; }
        // Elapsed seconds at the current speed; for example length 2, speed 1 and normalizedTime
        // 0.75 give 1.5 seconds, and a looping state keeps growing past one length because
        // normalizedTime counts loops.
        float _sec2 = _current_animator_info.length * _sec * _current_animator_info.normalizedTime;

        foreach (KeyValuePair<string, AttackCircleInfo> _item in m_circle_info_list)
        {
            float _old_normal = _item.Value.normal;

            float _now_sec = _sec2;
            _now_sec -= _item.Value.start_sec;
            // With start_sec 0.5, max_sec 2 and 1.5 elapsed seconds, progress is (1.5 - 0.5) / 2 =
            // 0.5.
            float _normal = _now_sec / _item.Value.max_sec;

            // Before start_sec the value is negative and clamps to 0; past the end it stays at 1.
            _item.Value.normal = Mathf.Clamp01( _normal );

            // Comparing with the previous value makes the end event fire once on the frame
            // progress reaches 1; if elapsed time later drops back below the end, it can fire
            // again.
            if (_item.Value.normal >= 1 && _old_normal < 1)
            {
                NullCheckUtil.Execute_Action(OnEndCircle, _item.Value.attack_name);
            }
        }
    }

    /// <summary>
    /// 現在保持している攻撃円情報をクリアする
    /// </summary>
    public void ClearAttackCircleInfo()
    {
        foreach (KeyValuePair<string, AttackCircleInfo> _item in m_circle_info_list)
        {
            
            // Entries that Update has already ended are included, so a listener can receive a
            // second end event for the same name.
            NullCheckUtil.Execute_Action(OnEndCircle, _item.Value.attack_name);
        }
        m_circle_info_list.Clear();
    }

    #region ゲッター/セッター

    public float timeScale 
    { 
        get{ return m_timeScale; }
        set{ m_timeScale = value; }
    }

    #endregion ゲッター/セッター



    /// <summary>
    /// 攻撃円情報取得
    /// </summary>
    /// <param name="_circle_key">指定した攻撃円の識別子</param>
    /// <returns>not null</returns>
    public AttackCircleInfo GetAttackCircleInfo(string _circle_key)
    {
        return NullCheckUtil.GetDataFromDictionary(m_circle_info_list,_circle_key);
    }

}

/// <summary>
/// 攻撃円の設定情報を保持するクラス。
/// </summary>
public class AttackCircleInfo
{
    /// <summary>
    /// 演出の識別子
    /// </summary>
    public string attack_name;

    /// <summary>
    /// 円の位置
    /// </summary>
    public Vector3 position;

    /// <summary>
    /// 開始時の演出秒数
    /// </summary>
    public float start_sec;

    /// <summary>
    /// 正規化する最大秒数
    /// </summary>
    public float max_sec;

    /// <summary>
    /// 現在の攻撃円の f(t)[0,1]型
    /// </summary>
    public float normal;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AttackCircleInfo()
    {
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_info">
    /// 設定情報
    /// 0: 攻撃円の識別子
    /// 1: Xの座標
    /// 2: Yの座標
    /// 3: Zの座標
    /// 4: 攻撃円表示の秒数(毎フレームの秒数ではありません)
    /// 5:攻撃円発生までの待機時間
    /// </param>
    /// <param name="_to_world_trans">ワールド座標に変換するためのトランスフォーム</param>
    public AttackCircleInfo(string _info, Transform _to_world_trans = null)
    {
        // Expected order is name, X, Y, Z, duration seconds, wait seconds before start; a field
        // that fails to parse ends up as 0.
        string[] _keys = _info.Split(',');

        attack_name = NullCheckUtil.GetDataFromList(_keys, 0);

        string _position_x_str = NullCheckUtil.GetDataFromList(_keys, 1);
        string _position_y_str = NullCheckUtil.GetDataFromList(_keys, 2);
        string _position_z_str = NullCheckUtil.GetDataFromList(_keys, 3);
        string _max_sec_str = NullCheckUtil.GetDataFromList(_keys, 4);
        string _start_sec_str = NullCheckUtil.GetDataFromList(_keys, 5);

        position = Vector3.zero;
        // InvariantCulture makes '.' the decimal separator whatever the device locale is.
        bool _parse_success = float.TryParse(_position_x_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out position.x);
        if (!_parse_success)
        {
            position.x = 0;
        }
        _parse_success = float.TryParse(_position_y_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out position.y);
        if (!_parse_success)
        {
            position.y = 0;
        }
        _parse_success = float.TryParse(_position_z_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out position.z);
        if (!_parse_success)
        {
            position.z = 0;
        }
        _parse_success = float.TryParse(_max_sec_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out max_sec);
        if (!_parse_success)
        {
            max_sec = 0;
        }
        _parse_success = float.TryParse(_start_sec_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out start_sec);
        if (!_parse_success)
        {
            start_sec = 0;
        }

        // Without a transform the parsed values stay in the caller's space; with one,
        // TransformPoint converts them from that transform's local space to world space.
        if (_to_world_trans != null)
        {
            position = _to_world_trans.TransformPoint(position);
        }

        // A negative duration becomes 0, which makes isValid false.
        max_sec = Mathf.Max(0, max_sec);

        // Progress starts at 0, so the end check in Update sees a rise from below 1.
        normal = 0;
    }

    /// <summary>
    /// 現在の情報は有効な情報かどうか
    /// </summary>
    public bool isValid
    {
        get
        {
            // Both a non-empty name, used as the dictionary key, and a positive duration, used as
            // a divisor, are required.
            return (!string.IsNullOrEmpty(attack_name)) && (max_sec > 0);
        }
    }
}
