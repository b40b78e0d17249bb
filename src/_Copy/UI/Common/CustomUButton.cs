/*
 * A Button that ignores clicks and submits whenever ConditionForButtonPressUtil.CanCommonPress
 * rejects this transform; only allowed presses reach the base Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 規定時間内でのボタン連打を防止する機能を追加したボタン
/// </summary>
public class CustomUButton : Button
{

	public override void OnPointerClick(PointerEventData eventData)
	{
		if(!ConditionForButtonPressUtil.CanCommonPress(transform))
		{
			return;
		}
		
		base.OnPointerClick(eventData);
	}

	public override void OnSubmit(BaseEventData eventData)
	{
		if(!ConditionForButtonPressUtil.CanCommonPress(transform))
		{
			return;
		}
		
		base.OnSubmit(eventData);
	}

}
