/*
 * Applies one alpha to every listed SpriteRenderer and TextMeshPro while keeping each color's red,
 * green and blue.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyAttackDamageEffAlpha : MonoBehaviour
{
	[SerializeField] private List<SpriteRenderer> m_renders;

	[SerializeField] private List<TMPro.TextMeshPro> m_text_mesh_pros;

	public virtual void SetAlpha(float _normalize_alpha)
	{
		foreach (var render in this.m_renders)
		{
			// Unity color alpha runs from 0 to 1, so callers pass a value in that range.
			render.color = new Color(
				render.color.r,
				render.color.g,
				render.color.b,
				_normalize_alpha
			);
		}
		foreach (var text in this.m_text_mesh_pros)
		{
			text.color = new Color(
				text.color.r,
				text.color.g,
				text.color.b,
				_normalize_alpha
			);
		}
	}
}
