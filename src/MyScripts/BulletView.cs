/*
 * Serves as the base for pooled bullets, where subclasses override StartBullet and call
 * OnHitBullet and OnEndBullet to report back through the assigned callbacks.
 */
using System;
using UnityEngine;

public class BulletView : MonoBehaviour
{
    public bool isActive;
    public Action<BulletView> OnEnd;
    public Action<BulletView> OnHit;

    private Rigidbody2D m_rigid_body;
    public Rigidbody2D bulletRigidbody2D
    {
        get
        {
            if (m_rigid_body == null)
            {
                // Looked up once in this object and its children, then cached.
                m_rigid_body = TransformUtil.FindComponentChildrenWithSelf<Rigidbody2D>(this.transform, true);
            }

            return m_rigid_body;
        }
    }

    public virtual void StartBullet() { }
    public virtual void SetParams() { }
    
    /// <summary>
    /// このバレットによる攻撃が終了したことを伝えるメソッド
    /// </summary>
    protected void OnEndBullet()
    {
        NullCheckUtil.Execute_Action(OnEnd, this);
    }

    /// <summary>
    /// このバレットが指定された対象に当たったことを伝えるメソッド
    /// </summary>
    protected void OnHitBullet()
    {
        NullCheckUtil.Execute_Action(OnHit, this);
    }
}

public class BulletView_NoTime : BulletView
{
    public override void StartBullet()
    {
        base.StartBullet();
        // Resolves at once: it is marked inactive so the pool can reuse it, and the hit is
        // reported before the end.
        isActive = false;
        OnHitBullet();
        OnEndBullet();
    }
}
