/// <summary>
/// 攻撃のダメージ計算式の種類
/// </summary>
public enum eAttackFormulaID
{
	Normal,
	Magic,
	ConstantCompanionSkill,
}
