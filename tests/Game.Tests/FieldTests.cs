/*
 * Checks where FieldEncounterModel places stage enemies along a road of cells. Model wires in the
 * enemy array and prepares the steps. Walk moves one cell per step and records the step and
 * original enemy index of each encounter. It then marks that enemy Dead, so later picks see it as
 * beaten. The tests compare these (step, enemy) lists to fixed spreads, covering a boss held for
 * the last step but one, skipped enemies and an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using GameClass;
using Xunit;

/// <summary>The field's encounters: where on the walk each stage enemy is met.</summary>
public class FieldTests
{
	static UserData.StageEnemy[] Enemies(params bool[] _boss)
	{
		// enemyId is the position plus one, so the order of the flags is the order of the list the
		// model is given.
		return _boss.Select((_isBoss, _i) => new UserData.StageEnemy { enemyId = _i + 1, isBoss = _isBoss }).ToArray();
	}

	/// <summary>Walks the road as FieldManager does (MoveCell, then EncounterCheck) and, on each
	/// encounter, beats the enemy StageEnemyProgressModel picks; the (step, enemy) met.</summary>
	static List<KeyValuePair<int, int>> Walk(FieldEncounterModel _model, UserData.StageEnemy[] _enemies, int _roadCount)
	{
		var met = new List<KeyValuePair<int, int>>();
		int encounters = 0;
		_model.OnEncounter = () => encounters++;
		for (int step = 1; step <= _roadCount; step++)
		{
			_model.MoveCell();
			if (!_model.EncounterCheck()) continue;
			// The current index is mapped back to a position in _enemies; a negative result is
			// still recorded but marks no enemy.
			int enemy = _model.GetOriginalIndex(_model.GetCurrentIndex());
			met.Add(new KeyValuePair<int, int>(step, enemy));
			if (enemy >= 0) _enemies[enemy].enemyState = eEnemyStateType.Dead;
		}
		// OnEncounter must fire exactly once for each encounter that EncounterCheck reports.
		Assert.Equal(met.Count, encounters);
		return met;
	}

	static FieldEncounterModel Model(UserData.StageEnemy[] _enemies, int _roadCount)
	{
		var model = new FieldEncounterModel { OnRequireStageEnemies = () => _enemies };
		model.InitializeEncounterStep(_roadCount);
		model.ResetCount();
		return model;
	}

	static KeyValuePair<int, int> At(int _step, int _enemy) { return new KeyValuePair<int, int>(_step, _enemy); }

	[Fact]
	public void EnemiesAreSpreadEvenlyOverTheRoadWithTheBossOnTheLastStepButOne()
	{
		var enemies = Enemies(false, false, false, true);
		// On a road of 20, the three ordinary enemies come at steps 4, 8 and 12 and the boss at
		// 19.
		Assert.Equal(new[] { At(4, 0), At(8, 1), At(12, 2), At(19, 3) }, Walk(Model(enemies, 20), enemies, 20));

		// on a short road the enemies that don't fit in before the boss are left out
		enemies = Enemies(false, false, false, false, false, true);
		Assert.Equal(new[] { At(1, 0), At(2, 1), At(3, 2), At(4, 3), At(7, 5) }, Walk(Model(enemies, 8), enemies, 8));
	}

	[Fact]
	public void BeatenEnemiesAreNotMetAgainAndTheNextOneSkipsThem()
	{
		var enemies = Enemies(false, false, false, true);
		enemies[1].enemyState = eEnemyStateType.ScoutSuccess;
		var model = Model(enemies, 20);
		// A cellCount of 4 puts the model on the first enemy's step, so GetNextIndex skips enemy 1
		// (ScoutSuccess) and gives 2; ResetCount then returns it to the start.
		model.cellCount = 4;
		Assert.Equal(2, model.GetOriginalIndex(model.GetNextIndex()));
		model.ResetCount();
		Assert.Equal(new[] { At(4, 0), At(12, 2), At(19, 3) }, Walk(model, enemies, 20));
		Assert.Equal(-1, model.GetNextIndex());
	}

	[Fact]
	public void WithoutStageEnemiesNothingIsMet()
	{
		var model = new FieldEncounterModel();
		model.InitializeEncounterStep(20);
		Assert.Empty(Walk(model, new UserData.StageEnemy[0], 20));
		Assert.Equal(-1, model.GetNextIndex());
	}

	[Fact]
	public void ABossListedFirstIsStillMetLastAfterTheOthersAreBeaten()
	{
		var enemies = Enemies(true, false, false, false);
		Assert.Equal(new[] { At(8, 1), At(12, 2), At(16, 3), At(19, 0) }, Walk(Model(enemies, 20), enemies, 20));
	}
}
