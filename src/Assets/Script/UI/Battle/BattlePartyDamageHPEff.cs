/*
 * Shows damage numbers as pooled critical-hit effects. The manager keeps a hidden template and
 * reuses the first pooled effect that is not enabled, or clones a new one under the create parent.
 * It then writes the damage into the effect and plays the critical animation state; non-critical
 * damage shows nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using static GameData;

public class BattlePartyDamageHPEff : AnimationEff
{
	protected override string[] getStateNames() {
		return CriticalStateNames;
	}
	/// <summary>
	/// The key's integer goes to base.Open; Critical is 0, the position of its state name in the
	/// array from getStateNames.
	/// </summary>
	public void Open(int _damage,eEffKey _key)
	{
		if(m_damage_text) {
			m_damage_text.text = _damage.ToString();
		}
		base.Open((int)_key);
	}
	[SerializeField]
	TextMeshProUGUI m_damage_text;

	private string[] CriticalStateNames = new string[]
	{
		"Btl_Critical"
	};

	public enum eEffKey
	{
		Critical,
	}
}
public class BattlePartyDamageHPEffManager : MonoBehaviour
{
	[SerializeField]
	BattlePartyDamageHPEff m_original_critical_eff;
	[SerializeField]
	Transform m_create_parent;

	List<BattlePartyDamageHPEff> m_critical_eff_list = new List<BattlePartyDamageHPEff>();

	void Awake() {
		// Hides the template so only clones appear.
		if (m_original_critical_eff) {
			m_original_critical_eff.gameObject.SetActive(false);
		}
	}
	public void Open(int _damage,bool _is_critical)
	{
		BattlePartyDamageHPEff eff = null;
		// 作成
		if(_is_critical) {
			// クリティカルエフェクトを作る
			eff = GetOrCreateCriticalEff();
			if(eff==null) {
				// なかったので帰る
				return;
			}
			eff.Open(_damage, BattlePartyDamageHPEff.eEffKey.Critical);
		}
		if(eff==null) {
			return;
		}
		// Moving it to the end of its siblings draws it over earlier effects under the same
		// parent.
		eff.transform.SetAsLastSibling();
	}
	BattlePartyDamageHPEff GetOrCreateCriticalEff()
	{
		BattlePartyDamageHPEff ret = m_critical_eff_list.FirstOrDefault((_item) =>{ return !_item.isEnable; });
		if(ret==null) {
			ret = CreateCriticalEff();
		}
		return ret;
	}
	BattlePartyDamageHPEff CreateCriticalEff()
	{
		if(!m_original_critical_eff) {
			return null;
		}
		BattlePartyDamageHPEff ret = CreateEff(m_original_critical_eff);
		m_critical_eff_list.Add(ret);
		return ret;
	}
	BattlePartyDamageHPEff CreateEff(BattlePartyDamageHPEff _original_eff)
	{
		BattlePartyDamageHPEff ret = Instantiate<BattlePartyDamageHPEff>(_original_eff, m_create_parent);
		ret.gameObject.SetActive(false);
		return ret;
	}

	/// <summary>
	/// Closes every enabled effect when the manager is disabled; idle ones are skipped.
	/// </summary>
	void OnDisable()
	{
		foreach(BattlePartyDamageHPEff crit in m_critical_eff_list) {
			if(!crit.isEnable) {
				continue;
			}
			crit.Close();
		}
	}
}
