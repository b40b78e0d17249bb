/*
 * Shows the Sprite passed as the first UpdateContent argument in one Image, and makes the Image
 * invisible when no sprite is given.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画像を1枚表示するスクロールセル（マップチップ等）
/// </summary>
public class ImageScrollCell : DataScrollCell
{
	[SerializeField]
	private Image m_image;

	/// <summary>
	/// 表示する Sprite を受け取る。null なら何も表示しない。
	/// </summary>
	public override void UpdateContent(params object[] objects)
	{
		if (m_image == null)
		{
			return;
		}

		Sprite sprite = NullCheckUtil.GetDataFromObjectArray<Sprite>(objects, 0);
		if (m_image.sprite != sprite)
		{
			m_image.sprite = sprite;
		}
		// A clear color keeps an empty cell blank instead of drawing a plain rectangle.
		m_image.color = sprite == null ? Color.clear : Color.white;
	}
}
