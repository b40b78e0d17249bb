/*
 * Extension methods on unit master records pick which of hp, defence or attack is largest, return
 * that stat's value, and read the unit's skill category through StaticTextLoader.
 */
using static GameData;
public static class UnitDataUtil
{
	public static GameClass.eUnitCorrectionType GetUnitCorrectionType( this UnitData _unitData )
	{
		if( _unitData == null )
		{
			return GameClass.eUnitCorrectionType.None;
		}

		GameClass.eUnitCorrectionType result = GameClass.eUnitCorrectionType.None;
		int param = 0;
		// Ties keep the earlier stat because later checks need a strictly greater value: hp 50,
		// def 50, atk 40 gives Hp, and if no stat is above zero the result stays None.
		if( _unitData.hp > param )
		{
			result = GameClass.eUnitCorrectionType.Hp;
			param = _unitData.hp;
		}

		if( _unitData.defence > param )
		{
			result = GameClass.eUnitCorrectionType.Def;
			param = _unitData.defence;
		}

		if( _unitData.attack > param )
		{
			result = GameClass.eUnitCorrectionType.Atk;
			param = _unitData.attack;
		}

		return result;
	}

	public static int GetUnitCorrectionValue( this UnitData _unitData )
	{
		// A null record gives None here, and the overload then returns 0 for it.
		GameClass.eUnitCorrectionType correction = _unitData.GetUnitCorrectionType();
		return _unitData.GetUnitCorrectionValue( correction );
	}

	public static int GetUnitCorrectionValue( this UnitData _unitData, GameClass.eUnitCorrectionType _correctionType )
	{
		if( _unitData == null )
		{
			return 0;
		}

		switch( _correctionType )
		{
		case GameClass.eUnitCorrectionType.None: return 0;
		case GameClass.eUnitCorrectionType.Hp: return _unitData.hp;
		case GameClass.eUnitCorrectionType.Atk: return _unitData.attack;
		case GameClass.eUnitCorrectionType.Def: return _unitData.defence;
		}

		return 0;
	}

	public static GameClass.eTypeSkillCategory GroupSkillColor( this UnitData _unitData )
	{
		if( _unitData == null )
		{
			return GameClass.eTypeSkillCategory.None;
		}

		// A null skill lookup also falls back to None.
		UnitSkill data = StaticTextLoader.GetUnitSkill( _unitData.skillId );
		if( data == null )
		{
			return GameClass.eTypeSkillCategory.None;
		}

		return data.typeCategory;
	}
}
