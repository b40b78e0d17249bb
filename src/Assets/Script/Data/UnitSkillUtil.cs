using static GameData;

/// <summary>
/// GameData.UnitSkill Util Class
/// </summary>
public static class UnitSkillUtil
{
	#region Is

	/// <summary>
	/// 簡易的にUnitSkillが空かチェック
	/// </summary>
	/// <returns></returns>
	public static bool IsValid_Simple( this UnitSkill _unitSkill )
	{
		if( _unitSkill == null )
		{
			return false;
		}

		return _unitSkill.id > 0;
	}

	#endregion Is
}
