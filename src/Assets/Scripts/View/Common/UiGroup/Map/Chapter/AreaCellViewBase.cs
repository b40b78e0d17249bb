/*
 * Abstract MonoBehaviour base that lets a serialized field hold an IAreaCellView; subclasses
 * supply the chapter callbacks, the initialized flag, Initialize and ChangeContent.
 */
using System;
using UnityEngine;

public abstract class AreaCellViewBase : MonoBehaviour, IAreaCellView
{
    public abstract Action<int, int, int> cb_onSelectChapter { get; set; }
    public abstract Action<int, int, int> cb_onDetailChapter { get; set; }
    public abstract Action cb_onPrev { get; set; }
    public abstract Action cb_onNext { get; set; }
    public abstract bool isInitialized { get; }
    public abstract void Initialize();
    public abstract void ChangeContent(AreaScrollCellData _scrollCellData);
}
