/*
 * Registers its RectTransform with PaddingResizerManager on Start, then sets the bottom margin
 * whenever the manager reports the banner state.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class PaddingResizer : MonoBehaviour
{
    RectTransform m_rectTransform;

    RectTransform rectTransform
    {
        get
        {
            if (!m_rectTransform)
            {
                m_rectTransform = (RectTransform)transform;
            }
            return m_rectTransform;
        }
    }

    private void Start()
    {
        PaddingResizerManager.Add(this);
    }

    private void OnDestroy()
    {
    }

    public void Resize(bool _isBannerOpening)
    {
        if(!rectTransform)
        {
            return;
        }

        // With the banner shown, the helper applies the banner height. Otherwise only the y of
        // anchorMin is reset to 0 and x is kept, so the rect anchors to its parent's bottom again.
        if (_isBannerOpening)
        {
            TransformUtil.ApplyBannerHeightPadding(rectTransform);
            return;
        }
        //MEMO : 広告用のサイズに拡張していたものをマージン無しの状態にしていく
        rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0);
    }
}
