/*
 * Spreads a stage's enemies over its step count and reports when the walked cell count lands on a
 * scheduled step. InitializeEncounterStep builds a step-sorted list of EncounterData from the
 * enemies supplied by OnRequireStageEnemies. MoveCell and ResetCount move the shared cell counter,
 * which EncounterCheck, GetNextIndex and GetCurrentIndex compare against that list. Those checks
 * skip entries whose enemy state is no longer None, and they query the callback on every call, so
 * enemy states are read live. The list stays empty until InitializeEncounterStep runs with an
 * available callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UserData;
using GameClass;


public class FieldEncounterModel
{
	/// <summary>
	/// originalIndex points into the enemy sequence from OnRequireStageEnemies; step is the cell
	/// count at which that encounter fires.
	/// </summary>
	public class EncounterData
	{
		public int originalIndex;
		public int step;
	}

	private int m_cellCount;
	private int m_enemyCount;

	private readonly List<EncounterData> m_encounterList = new List<EncounterData>();

	public Action OnEncounter { get; set; }
	public Func<IEnumerable<StageEnemy>> OnRequireStageEnemies { get; set; }

	//--------------------------------------------------

	public int cellCount
	{
		get { return m_cellCount; }
		set { m_cellCount = value; }
	}

	//--------------------------------------------------

	public void InitializeEncounterStep(int _maxStepCount)
	{
		// The list is cleared first, so an unavailable callback leaves no stale encounters behind.
		m_encounterList.Clear();

		IEnumerable<StageEnemy> stageEnemies = null;
		bool f = NullCheckUtil.Execute_Func(OnRequireStageEnemies, out stageEnemies);

		if (!f)
		{
			return;
		}

		var stageEnemyArray = stageEnemies.ToArray();
		m_enemyCount = stageEnemyArray.Length;

		var restStepCount = _maxStepCount - 2;
		// Example: with _maxStepCount 20 and three enemies (boss last), restStepCount is 18 and
		// the interval is 6. The normal enemies land on steps 6 and 12, and the boss lands on 19.
		var encounterInterval = Mathf.RoundToInt(m_enemyCount <= 0 ? restStepCount : (float) restStepCount / m_enemyCount);

		// Short stages can give an interval of 0, for example when _maxStepCount is 3; it is
		// raised to 1.
		if(encounterInterval <= 0)
		{
			encounterInterval = 1;
		}

		var stepMaker = new List<EncounterData>();
		var currentStep = 1;

		for (int encounterIndex = 0 ; encounterIndex < m_enemyCount ; ++ encounterIndex)
		{
			var enemyInfo = stageEnemyArray[encounterIndex];

			if (enemyInfo.isBoss)
			{
				// A boss is always placed on step _maxStepCount - 1, wherever it sits in the
				// sequence, and it still advances currentStep.
				stepMaker.Add(new EncounterData
				{
					// ボスに関しては最後に現れることになる
					step = _maxStepCount - 1,
					originalIndex = encounterIndex,
				});

				currentStep += encounterInterval;
			}
			else
			{
				// ボスの手前で登録処理を終了する 
				if (currentStep + encounterInterval >= restStepCount)
				{
					// Normal enemies that would fall at or after restStepCount - 1 are dropped and
					// never scheduled.
					continue;
				}

				// 敵は平常ステップに分配して登録する
				stepMaker.Add(new EncounterData
				{
					step = currentStep + encounterInterval - 1,
					originalIndex = encounterIndex,
				});

				currentStep += encounterInterval;
			}
		}

		// The list is sorted by step, so the index searches scan in walking order. Their results
		// are indices into this sorted list and are mapped back through GetOriginalIndex.
		m_encounterList.AddRange(
			stepMaker.OrderBy(_encounterData => _encounterData.step)
		);
	}

	//--------------------------------------------------

	public void ResetCount()
	{
		m_cellCount = 0;
	}

	public void MoveCell()
	{
		++m_cellCount;
	}

	/// <summary>
	/// 現在の歩数でエンカウントできるか判定する
	/// </summary>
	/// <returns>現在の歩数でエンカウントできるならtrue</returns>
	public bool EncounterCheck()
	{
		IEnumerable<StageEnemy> stageEnemies = null;
		bool f = NullCheckUtil.Execute_Func(OnRequireStageEnemies, out stageEnemies);

		if (!f)
		{
			stageEnemies = new StageEnemy[0];
		}

		var stageEnemyArray = stageEnemies.ToArray();

		// An entry matches when its step equals the current cell count and its enemy is still in
		// state None.
		var check =
			from _item in m_encounterList.Select((_item, _index) => new {value = _item, index = _index})

			where _item.value.step == m_cellCount &&
				!IsClearedIndexStageEnemy(_item.value.originalIndex, stageEnemyArray)

			select _item;

		if (!check.Any())
		{
			return false;
		}

		// OnEncounter fires once per call, even when several entries match.
		NullCheckUtil.Execute_Action(OnEncounter);
		return true;
	}

	private bool IsClearedIndexStageEnemy(int _index, StageEnemy[] _stageEnemies)
	{
		if (_stageEnemies == null)
		{
			return true;
		}

		// An out-of-range index yields null here and is treated as cleared.
		var stageEnemy = _stageEnemies.ElementAtOrDefault(_index);
		if (stageEnemy == null)
		{
			return true;
		}

		return stageEnemy.enemyState != eEnemyStateType.None;
	}

	/// <summary>
	/// 現在の歩数より先で、まだ倒していない敵のエンカウント番号を返す
	/// </summary>
	/// <returns>エンカウント番号(存在しない場合は-1)</returns>
	public int GetNextIndex()
	{
		IEnumerable<StageEnemy> stageEnemies = null;
		bool f = NullCheckUtil.Execute_Func(OnRequireStageEnemies, out stageEnemies);

		if (!f)
		{
			stageEnemies = new StageEnemy[0];
		}

		var stageEnemyArray = stageEnemies as StageEnemy[] ?? stageEnemies.ToArray();

		for (var index = 0; index < m_encounterList.Count; index++)
		{
			var _encounterData = m_encounterList[index];

			// Only steps strictly ahead of the current cell count count here, whereas
			// GetCurrentIndex also accepts the current step.
			if (_encounterData.step <= m_cellCount)
			{
				continue;
			}

			var stageEnemy = stageEnemyArray[_encounterData.originalIndex];
			if (stageEnemy == null)
			{
				continue;
			}

			if (stageEnemy.enemyState != eEnemyStateType.None)
			{
				continue;
			}

			return index;
		}

		return -1;
	}

	public int GetCurrentIndex()
	{
		IEnumerable<StageEnemy> stageEnemies = null;
		bool f = NullCheckUtil.Execute_Func(OnRequireStageEnemies, out stageEnemies);

		if (!f)
		{
			stageEnemies = new StageEnemy[0];
		}

		var stageEnemyArray = stageEnemies as StageEnemy[] ?? stageEnemies.ToArray();

		for (var index = 0; index < m_encounterList.Count; index++)
		{
			var _encounterData = m_encounterList[index];

			if (_encounterData.step < m_cellCount)
			{
				continue;
			}

			var stageEnemy = stageEnemyArray[_encounterData.originalIndex];
			if (stageEnemy == null)
			{
				continue;
			}

			if (stageEnemy.enemyState != eEnemyStateType.None)
			{
				continue;
			}

			return index;
		}

		return -1;
	}
	
	public int GetOriginalIndex(int _index)
	{
		// Returns -1 when no entry exists at _index in the sorted list.
		var encounterData = NullCheckUtil.GetDataFromList(m_encounterList, _index);
		if (encounterData == null)
		{
			return -1;
		}

		return encounterData.originalIndex;
	}
}
