/*
 * After the base computes the child maxima each frame, sets this rect's size to them on each
 * flagged axis and leaves the other axis unchanged.
 */
using UnityEngine;

public class RectTransformWrapResizer : RectTransformMaxAggregate
{
	public bool m_is_resize_height;
	public bool m_is_resize_width;

    protected override void Update()
    {
        base.Update();

		RectTransform rect_transform = (RectTransform)this.transform;

        rect_transform.sizeDelta = new Vector2(m_is_resize_width ? m_max_width : rect_transform.sizeDelta.x
			, m_is_resize_height ? m_max_height : rect_transform.sizeDelta.y);
    }
}
