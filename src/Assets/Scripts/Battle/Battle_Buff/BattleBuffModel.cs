/*
 * Runs timed battle buffs for the player and the enemy. StartBuff turns a BattleBuffData into a
 * BuffParam, registers it with BuffDataModel under a key, and keeps the key and its source data in
 * m_tasks. Update must be called every frame so the model advances its timers; when a buff
 * expires, the model calls OnEndBuff, which raises onEndBuff and then removes the task. After
 * every start, close or clear, the effective values are recomputed into two BuffChangeParam
 * objects, one for the player and one for the enemy. These are the same instances for the model's
 * whole life, so callers can keep the references.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// バトル中のバッファー
/// </summary>
public class BattleBuffModel
{
    /// <summary>
    /// Buffの原因種別
    /// </summary>
    public enum eBuffCategory
    {
        None,

        Item,
        Skill,
    }

    /// <summary>
    /// Battle中のバトルデータ
    /// </summary>
    public class BattleBuffData
    {
        /// <summary>
        /// Buffの原因種別
        /// </summary>
        public eBuffCategory buffCategory;

        /// <summary>
        /// 攻撃力増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeAtkPercent;

        /// <summary>
        /// 防御力増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeDefPercent;

        /// <summary>
        /// タイムスケール増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeTimeScale;

        /// <summary>
        /// バフの効果時間
        /// </summary>
        public float enableSec;

        /// <summary>
        /// バフの効果対象と占有する対象
        /// </summary>
        public BuffData.eBuffTarget buffTarget;
    }



    /// <summary>
    /// バトル中のバッファー情報
    /// </summary>
    private class BuffTimeTaskData
    {
        /// <summary>
        /// バトルデータ
        /// </summary>
        public BattleBuffData battleBuffData;

        /// <summary>
        /// バフデータのID
        /// </summary>
        public int key = -1;

    }


    /// <summary>
    /// Battle中のBuff量のデータを返却する
    /// </summary>
    public class BuffChangeParam
    {
        /// <summary>
        /// 攻撃力増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeAtkPercent;

        /// <summary>
        /// 防御力増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeDefPercent;

        /// <summary>
        /// タイムスケール増減(CHANGEシートのcsvそのままの値)
        /// </summary>
        public int changeTimeScalePercent;
    }


    /// <summary>
    /// バフデータ管理モデル
    /// </summary>
    private BuffDataModel m_buffDataModel = new BuffDataModel();

    /// <summary>
    /// バフ実行中のタスク群
    /// </summary>
    private List<BuffTimeTaskData> m_tasks = new List<BuffTimeTaskData>();

    /// <summary>
    /// プレイヤーのバフ計算結果
    /// </summary>
    private readonly BuffChangeParam m_resultBuffChangeParam = new BuffChangeParam();

    /// <summary>
    /// エネミーのバフ計算結果
    /// </summary>
    private readonly BuffChangeParam m_resultEnemyBuffChangeParam = new BuffChangeParam();



    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BattleBuffModel()
    {
        // Hooks the model's expiry event so that timed-out buffs are removed from m_tasks and the
        // results are recomputed.
        m_buffDataModel.onEndBuff = OnEndBuff;
    }



    /// <summary>
    /// プレイヤーのバッファー計算干渉
    /// </summary>
    public BuffChangeParam ResultBuffChangeParam
    {
        // Always the same object; its fields are overwritten in place whenever the player's buffs
        // change.
        get { return m_resultBuffChangeParam; }
    }

    /// <summary>
    /// エネミーのバッファー計算干渉
    /// </summary>
    public BuffChangeParam ResultEnemyBuffChangeParam
    {
        get { return m_resultEnemyBuffChangeParam; }
    }


    /// <summary>
    /// バフが開始された際のアクション
    /// </summary>
    public System.Action<int, BattleBuffData> onStartBuff { get; set; }

    /// <summary>
    /// バフが終了した際のアクション
    /// </summary>
    public System.Action<int, BattleBuffData> onEndBuff { get; set; }

    /// <summary>
    /// バフ効果の反映解除された際のアクション
    /// </summary>
    public System.Action<int, BattleBuffData> onCloseBuff { get; set; }

    /// <summary>
    /// バフがすべて破棄された際のアクション
    /// </summary>
    public System.Action onClearedBuff { get; set; }



    /// <summary>
    /// バフ開始
    /// </summary>
    /// <param name="_data">バトル中取得バフデータ</param>
    /// <returns>有効なバフではない場合 -1</returns>
    public int StartBuff(BattleBuffData _data)
    {
        // A null input, data with all three changes at zero, or a key the model rejects all give
        // -1, and in those cases nothing is stored or raised.
        if (_data == null) { return -1; }

        BuffParam[] _params = buffDataToBuffParams(_data);
        if (NullCheckUtil.IsNullOrEmpty_Collection(_params)) { return -1; }

        int _key = m_buffDataModel.Add(_params, _data.buffTarget);
        if(_key < 0) { return -1; }

        // The task is stored before the results are recomputed and onStartBuff runs, so listeners
        // already see the new buff.
        m_tasks.Add(new BuffTimeTaskData() { key = _key, battleBuffData = _data });

        // Only the result object for this buff's target is recomputed.
        UpdateAllParamResultByTarget(_data.buffTarget);
        NullCheckUtil.Execute_Action(onStartBuff, _key, _data);

        return _key;
    }

    /// <summary>
    /// バトル向けバフデータから汎用バフデータへ
    /// </summary>
    /// <param name="_data">バトル向けバフデータ</param>
    /// <returns>汎用バフデータ</returns>
    private BuffParam[] buffDataToBuffParams(BattleBuffData _data)
    {
        // Seconds are turned into milliseconds for BuffParam; for example, 2.5 s gives 2500.
        float _enable_sec = _data.enableSec * 1000f;

        List<BuffParam> _params = new List<BuffParam>();

        // Only the first non-zero change is used, checked in the order attack, defense, time
        // scale. For example, attack 10 with defense -5 produces just one attack param.
        if (System.Math.Abs(_data.changeAtkPercent) > 0)
        {
            _params.Add(
                new BuffParam() { timeMs = _enable_sec, value = _data.changeAtkPercent, buffParamTarget = BuffParam.eBuffParamTarget.Atk }
            );
        }
        else if (System.Math.Abs(_data.changeDefPercent) > 0)
        {
            _params.Add(
                new BuffParam() { timeMs = _enable_sec, value = _data.changeDefPercent, buffParamTarget = BuffParam.eBuffParamTarget.Def }
            );
        }
        else if (System.Math.Abs(_data.changeTimeScale) > 0)
        {
            _params.Add(
                new BuffParam() { timeMs = _enable_sec, value = _data.changeTimeScale, buffParamTarget = BuffParam.eBuffParamTarget.TimeScale }
            );
        }

        // The array is empty when all three changes are zero, and StartBuff then returns -1.
        return _params.ToArray();
    }

    /// <summary>
    /// すべてのバフを強制的に破棄する
    /// </summary>
    public void CloseAllBuff()
    {
        // The model is cleared first. Then each task gets onCloseBuff (not onEndBuff), the list is
        // emptied, and both targets are recomputed before onClearedBuff runs.
        m_buffDataModel.Clear();

        foreach (BuffTimeTaskData _item in m_tasks)
        {
            NullCheckUtil.Execute_Action(onCloseBuff, _item.key, _item.battleBuffData);
        }
        m_tasks.Clear();

        UpdateParamResultAll();

        NullCheckUtil.Execute_Action(onClearedBuff);
    }

    /// <summary>
    /// バフ終了時イベント
    /// </summary>
    /// <param name="_key">バフデータKey</param>
    private void OnEndBuff(int _key)
    {
        int _index = m_tasks.FindIndex(delegate (BuffTimeTaskData _item) { return _item.key == _key; });
        if (_index < 0) { return; }

        // For a timed-out buff, onEndBuff runs before the removal, so listeners get end and then
        // close. CloseBuff only raises close.
        NullCheckUtil.Execute_Action(onEndBuff, _key, m_tasks[_index].battleBuffData);

        CloseBuffByIndex(_index);
    }

    /// <summary>
    /// バフ効果の削除
    /// </summary>
    /// <param name="_key">バフID</param>
    public void CloseBuff(int _key)
    {
        int _index = m_tasks.FindIndex(delegate (BuffTimeTaskData _item) { return _item.key == _key; });
        // Unknown keys, including ones already removed, are ignored.
        if (_index < 0) { return; }

        CloseBuffByIndex(_index);
    }

    /// <summary>
    /// バッファーのIndexより削除
    /// </summary>
    /// <param name="_index">配列の添え字</param>
    private void CloseBuffByIndex(int _index)
    {
        BuffTimeTaskData _target = m_tasks[_index];
        // The task is removed before the results are recomputed and onCloseBuff runs, so listeners
        // see the buff as already gone.
        m_tasks.RemoveAt(_index);

        if (_target != null)
        {
            UpdateAllParamResultByTarget(_target.battleBuffData.buffTarget);

            NullCheckUtil.Execute_Action(onCloseBuff, _target.key, _target.battleBuffData);
        }
        else
        {
            // A null entry is reported with key -1 and null data.
            NullCheckUtil.Execute_Action(onCloseBuff, -1, null);
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        // Expiry callbacks (OnEndBuff) come only from here, so buffs do not end unless this is
        // called.
        m_buffDataModel.Update();
    }

    /// <summary>
    /// 特定のKeyの残時間取得
    /// </summary>
    /// <param name="_key">バフデータKey</param>
    /// <returns>残時間(秒数)</returns>
    public float GetRemainSec(int _key)
    {
        BuffData _buffData = m_buffDataModel.GetBuffData(_key);
        if (_buffData == null) { return 0; }

        // Remaining time is the max minus the elapsed milliseconds, cut to whole milliseconds and
        // then turned into seconds, never below 0. For example, max 5000 and elapsed 3200.7 give
        // 1799, which is 1.799 s. Unknown keys give 0.
        int _ms = (int)(_buffData.maxMs - _buffData.timeMs);
        return Mathf.Max(_ms * 0.001f, 0);
    }


    /// <summary>
    /// パラメータ結果をすべて更新する
    /// </summary>
    private void UpdateParamResultAll()
    {
        UpdateAllParamResultByTarget(BuffData.eBuffTarget.Player);
        UpdateAllParamResultByTarget(BuffData.eBuffTarget.Enemy);
    }

    /// <summary>
    /// 特定対象のパラメータ結果をすべて更新する
    /// </summary>
    /// <param name="_target">対象</param>
    private void UpdateAllParamResultByTarget(BuffData.eBuffTarget _target)
    {
        // Any target other than Player writes into the enemy result.
        BuffChangeParam _targetResultParam =
            _target == BuffData.eBuffTarget.Player ? m_resultBuffChangeParam : m_resultEnemyBuffChangeParam;

        // Goes over every BuffParam.eBuffParamTarget value, so every field of the result is
        // overwritten from the model's current state.
        foreach (BuffParam.eBuffParamTarget _type in Enum.GetValues(typeof(BuffParam.eBuffParamTarget)))
        {
            UpdateParamResult(_target, _targetResultParam, _type);
        }
    }

    /// <summary>
    /// パラメータ結果のうち、特定の値を更新する
    /// </summary>
    /// <param name="_buffTarget">対象</param>
    /// <param name="_resultParam">結果リザルト</param>
    /// <param name="_paramTarget">パラメーター 対象</param>
    private void UpdateParamResult(BuffData.eBuffTarget _buffTarget, BuffChangeParam _resultParam, BuffParam.eBuffParamTarget _paramTarget)
    {
        // Takes the value the model currently treats as effective for this target and parameter
        // type.
        BuffParam _param = m_buffDataModel.GetEnableBuffParam(_buffTarget,_paramTarget);

        BuffChangeParam _result = _resultParam;
        if (_result == null) { return; }

        switch (_paramTarget)
        {
            case BuffParam.eBuffParamTarget.Atk:
                // The cast to int drops any fraction of the model's value.
                _result.changeAtkPercent = (int)_param.value;
                break;
            case BuffParam.eBuffParamTarget.Def:
                _result.changeDefPercent = (int)_param.value;
                break;
            case BuffParam.eBuffParamTarget.TimeScale:
                _result.changeTimeScalePercent = (int)_param.value;
                break;
        }
    }

}
