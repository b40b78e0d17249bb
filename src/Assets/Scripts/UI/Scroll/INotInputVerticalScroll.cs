using UnityEngine;

/// <summary>
/// 入力を受けない縦スクロール
/// </summary>
public interface INotInputVerticalScroll
{
	/// <summary>
	/// スクロールさせる対象
	/// </summary>
	RectTransform scrolltarget { get; }
}
