/*
 * Turns a walker's vertical position in a field into a 0-to-1 scroll value, kept far enough from
 * both ends to fit half the scroll rect's height.
 */
using UnityEngine;
public class FieldScroller
{
    float target_normal;
    float current_normal;
    public float UpdateScroll(RectTransform _scroll_trans, RectTransform _field_trans, RectTransform _walker_transform)
    {
        if(_scroll_trans == null)
        {
            // If any transform is missing, the last value is returned unchanged; it is 0 before
            // the first successful update.
            return current_normal;
        }
        if (_field_trans == null)
        {
            return current_normal;
        }
        if (_walker_transform == null)
        {
            return current_normal;
        }

        UpdateTargetNormal(_scroll_trans, _field_trans, _walker_transform);
        current_normal = target_normal;
        current_normal = Mathf.Clamp01(current_normal);
        return current_normal;
    }

    void UpdateTargetNormal(RectTransform _scroll_trans, RectTransform _field_trans, RectTransform _walker_transform)
    {
        //スクロールさせるスクロールバーの参照を取得する。
        RectTransform scrollBar = _scroll_trans;
        //フィールドの高さを取得する。
        float fieldHeight = _field_trans.rect.height;
		// Example: a field height of 2000 and a scroll height of 500 give limits of 0.125 and
		// 0.875. A walker at y 1000 with height 80 gives 980/2000 = 0.49, while one at y 100 gives
		// 0.04, which is clamped to 0.125.
		float walkerFieldY = _walker_transform.localPosition.y - _walker_transform.rect.height / 4.0f;
		float walkerNormalize = walkerFieldY * 1.0f / fieldHeight;
        float scrollbar_height_half = scrollBar.rect.height / 2.0f;
        float scrollbarNormalize = scrollbar_height_half / fieldHeight;
        float offsetNormalizeMin = scrollbarNormalize;
        float offsetNormalizeMax = 1.0f - scrollbarNormalize;
        target_normal = Mathf.Clamp(walkerNormalize, offsetNormalizeMin, offsetNormalizeMax);
    }
}
