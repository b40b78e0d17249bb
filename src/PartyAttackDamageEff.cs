/*
 * Damage number popup. StartEff writes the number and shows the object, and Update hides it once
 * its timer reaches mMaxMs.
 */
using UnityEngine;

public class PartyAttackDamageEff : MonoBehaviour
{
	[SerializeField] private TMPro.TextMeshPro m_damageText;

	[SerializeField] private PartyAttackDamageEffAlpha m_alpha_controller;

	protected float mSumMs;

	protected float mNormalize = 1f;

	protected int mMaxMs = 20;

	public virtual void StartEff(int _damage)
	{
		if (m_damageText != null)
		{
			m_damageText.text = _damage.ToString();
		}
		this.mNormalize = 0f;
		this.mSumMs = 0f;
		base.gameObject.SetActive(true);
	}

	protected virtual void Update()
	{
		// The timer counts hundredths of a second, so an mMaxMs of 20 hides the popup after about
		// 0.2 seconds.
		this.mSumMs += Time.deltaTime * 100f;
		this.mNormalize = Mathf.Clamp01(this.mSumMs / (float)this.mMaxMs);
		if (this.mNormalize >= 1f)
		{
			base.gameObject.SetActive(false);
		}
	}

	protected virtual void SetAlpha(float _normalize)
	{
		if (this.m_alpha_controller)
		{
			this.m_alpha_controller.SetAlpha(_normalize);
		}
	}
}
