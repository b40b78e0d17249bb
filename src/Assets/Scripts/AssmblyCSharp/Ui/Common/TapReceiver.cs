/*
 * Forwards each OnPress call to the cb_onPress callback through NullCheckUtil.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class StageSymbolTapReceiver : MonoBehaviour
{
	// タップ時に呼ぶ
	public Action cb_onPress{ get; set; }

	public void OnPress()
	{
		NullCheckUtil.Execute_Action(cb_onPress);
	}
}
