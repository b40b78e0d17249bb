/*
 * Keeps this object at the enemy body's position every frame, with z set to zero; the body and its
 * rigidbody transform are found lazily and cached.
 */
using UnityEngine;

public class EnemyBodyTracer : MonoBehaviour
{
    EnemyBody m_enemyBody;

    EnemyBody enemyBody {
        get {
            // Unity's null check also treats destroyed objects as null, so the search under
            // GameManager repeats every frame until a body is found.
            if( !m_enemyBody ){
                m_enemyBody = TransformUtil.FindComponentChildrenWithSelf<EnemyBody>( Singleton<GameManager>.Instance.transform );
            }

            return m_enemyBody;
        }
    }

    Transform m_enemyBodyTransform;

    Transform enemyBodyTransform
    {
        get {
            if( !enemyBody ){
                return null;
            }
        
            // The transform is cached once found; if the body has no Rigidbody2D it stays null and
            // Update does nothing.
            if( !m_enemyBodyTransform ){
                if( !enemyBody.getRigidbody2D ){
                    m_enemyBodyTransform = null;
                }else{
                    m_enemyBodyTransform = enemyBody.getRigidbody2D.transform;
                }
            }

            return m_enemyBodyTransform;
        }
    }

    Transform m_transform;

    Transform cacheTransform {
        get {
            if( !m_transform ){
                m_transform = transform;
            }

            return m_transform;
        }
    }

    void Update(){
        if( !enemyBodyTransform ){
            return;
        }

        var pos = enemyBodyTransform.position;
        Transform parent_tf = transform.parent;
        if ( parent_tf == null )
        {
            cacheTransform.position = new Vector3( pos.x, pos.y, 0.0f );
            return;
        }
        // In parent space, z is zeroed relative to the parent, not the world.
        var localPos = parent_tf.InverseTransformPoint( pos );
        localPos.z = 0.0f;
        cacheTransform.localPosition = localPos;
    }
}
