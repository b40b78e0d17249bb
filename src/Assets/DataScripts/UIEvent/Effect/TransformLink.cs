/*
 * Every frame, copies the selected local position, scale and rotation from a target transform onto
 * this object's own transform, so this object mirrors the target's local values under its own
 * parent. Nothing is copied while no target is assigned.
 */
using UnityEngine;


public class TransformLink : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;
    public bool LinkLocalPosition;
    public bool LinkLocalScale;
    public bool LinkLocalRotation;
    private Transform m_LocalTransform;
    /// <summary>
    /// Looks up this component's transform once and reuses it afterward.
    /// </summary>
    private Transform getTransform
    {
        get
        {
            if (m_LocalTransform == null)
            {
                m_LocalTransform = transform;
            }
            return m_LocalTransform;
        }
    }
    void Update()
    {
        if (!targetTransform)
        {
            return;
        }

        if (LinkLocalPosition && getTransform.localPosition != targetTransform.localPosition)
        {
            getTransform.localPosition = targetTransform.localPosition;
        }
        if (LinkLocalScale && getTransform.localScale != targetTransform.localScale)
        {
            getTransform.localScale = targetTransform.localScale;
        }
        if (LinkLocalRotation && getTransform.localRotation != targetTransform.localRotation)
        {
            getTransform.localRotation = targetTransform.localRotation;
        }
    }
}
