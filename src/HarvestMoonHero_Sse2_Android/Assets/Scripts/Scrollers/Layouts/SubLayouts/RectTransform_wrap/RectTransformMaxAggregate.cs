/*
 * Every frame, recomputes from 0 the largest width and the largest height among the direct
 * children's sizeDelta for subclasses to use; children of (100,40) and (80,60) give 100 and 60.
 */
using UnityEngine;

public class RectTransformMaxAggregate : MonoBehaviour
{
    protected float m_max_width = 0f;
    protected float m_max_height = 0f;

    protected virtual void Update()
    {
        m_max_width = 0f;
        m_max_height = 0f;

        int childCount = this.transform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            RectTransform child = this.transform.GetChild(i) as RectTransform;
            m_max_width = Mathf.Max(m_max_width, child.sizeDelta.x);
            m_max_height = Mathf.Max(m_max_height, child.sizeDelta.y);
        }
    }
}
