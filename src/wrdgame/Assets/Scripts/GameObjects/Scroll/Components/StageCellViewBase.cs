/*
 * Abstract MonoBehaviour base for stage views, so a cell can serialize a reference to any concrete
 * view and use it through IStageCellView.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public abstract class StageCellViewBase : MonoBehaviour , IStageCellView
{
    public abstract System.Action<int,int,int,int>	cb_onSelect { get; set; }
	public abstract System.Action<int,int,int,int>	cb_onDetail { get; set; }
	
    public abstract bool isInited { get; }
	public abstract void Init();
	public abstract void ChangeContent( GameData.StageData _data );
}
