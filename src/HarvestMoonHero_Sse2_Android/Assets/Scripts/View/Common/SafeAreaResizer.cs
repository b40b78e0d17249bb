/*
 * At Start, fits this RectTransform to the full-screen safe area; does nothing for non-UI
 * transforms.
 */
using UnityEngine;

public class SafeAreaResizer : MonoBehaviour
{
    void Start()
    {
        RectTransform rectTransform = this.transform as RectTransform;
        if (rectTransform == null) {
            return;
        }

        TransformUtil.ApplySafeArea_FullScreen(rectTransform);
    }
}
