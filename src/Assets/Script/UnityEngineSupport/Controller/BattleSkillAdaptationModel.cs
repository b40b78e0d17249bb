/*
 * Tracks each attack's timed effect calls. An attack ends only once its call data has finished and
 * an end has been requested. StartAttack schedules one call per millisecond entry on an
 * ElapsedTimeCaller and returns its key; Update must drive the caller, and each call is forwarded
 * to onAdaptation.
 */
using System.Collections.Generic;
using System.Linq;
using System;
/// <summary>
/// アタックフローからスキルエフェクトの為の時間管理
/// </summary>
public class BattleSkillAdaptationModel
{
	public Action<int> onStartSkill;    // 攻撃開始時
	public Action<int> onEndSkill;      // 攻撃終了時
	public Func<int,bool> shouldEndSkill;   // 攻撃終了処理をするか
	public Action<int,int> onAdaptation;    // ミリ秒に応じたコール設定がされている時

	ElapsedTimeCaller m_time_caller = new ElapsedTimeCaller();
	Dictionary<int, bool[]> m_tasks = new Dictionary<int, bool[]>();
	
	public void Update()
	{
		m_time_caller.Update();
	}

	// -1は失敗
	public int StartAttack(int[] _ms_array)
	{
		if( _ms_array == null || _ms_array.Length <= 0 ) {
			return -1;
		}
		List<ElapsedTimeCaller.CallData> call_list = new List<ElapsedTimeCaller.CallData>();

		for ( int i = 0; i < _ms_array.Length; ++i )
        {
            ElapsedTimeCaller.CallData call_data = new ElapsedTimeCaller.CallData( _ms_array[i], OnAdaptation );
			call_list.Add( call_data );
		}

		int ret = m_time_caller.Add( call_list.ToArray(), OnAdaptationDataEnd );
		// Slot 0 marks the timed calls as finished and slot 1 marks that an end was requested;
		// both start false.
		m_tasks.Add( ret, new bool[2] );
		return ret;
	}

    enum eEnsureKey
    {
		Adaptation,
		ShouldEndAttack,
    }

	public void EndAttack(int _key,bool _force_end)
	{
		bool[] ensures = NullCheckUtil.GetDataFromDictionary(m_tasks, _key);
		if(ensures==null) {
			return;
		}
		// Example: after StartAttack([100, 300]), EndAttack at 50 ms sets only the request flag
		// and waits. When the calls finish, shouldEndSkill's result replaces that flag, so a false
		// result keeps the attack alive until the next EndAttack. A forced end finishes it at
		// once.
		ensures[(int)eEnsureKey.ShouldEndAttack] = true;
		if( !_force_end && !IsEnd(ensures) ) {
			return;
		}
		OnEndAttack(_key);
	}

	public void ClearAttack()
	{
		// Drops every attack without calling onEndSkill.
		m_tasks.Clear();
		m_time_caller.Clear();
	}

	void OnAdaptation(int _key,int _array_key)
	{
		NullCheckUtil.Execute_Action(onAdaptation, _key, _array_key);
	}

	void OnAdaptationDataEnd(int _key)
	{
		bool[] ensures = NullCheckUtil.GetDataFromDictionary(m_tasks, _key);
		if(ensures==null) {
			return;
		}
		ensures[(int)eEnsureKey.Adaptation] = true;
		bool force_end = false;
		if(NullCheckUtil.Execute_Func(shouldEndSkill, _key, out force_end)) {
			ensures[(int)eEnsureKey.ShouldEndAttack] = force_end;
		} else {
			ensures[(int)eEnsureKey.ShouldEndAttack] = true;
        }
		if(!IsEnd(ensures)) {
			return;
		}
		OnEndAttack(_key);
	}

    void OnEndAttack( int _key )
    {
		// Entries are removed before onEndSkill runs, so a later EndAttack with this key finds
		// nothing and returns.
		m_tasks.Remove(_key);
		m_time_caller.Remove(_key);
		NullCheckUtil.Execute_Action(onEndSkill, _key);
	}

    bool IsEnd(bool[] _ensure_array_task_end)
    {
        if( _ensure_array_task_end == null ) {
			return true;
		}
		bool ret = true;
		foreach(var data in _ensure_array_task_end ) {
			ret &= data;
		}
		return ret;
	}
}
