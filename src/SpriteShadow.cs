/*
 * Scales and places a shadow every frame under a followed transform, in edit mode as well. The
 * work runs in LateUpdate so it reads the target's position after the target's own update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteShadow : MonoBehaviour
{
    [SerializeField]
    private Transform m_chase_transform;

    [SerializeField]
    private Transform m_imageTransform;

    // 影ズレオフセット
    public Vector3 m_offset;

    // デフォルトで調整する際の各パラメーター
    public float StandardMaxHeight = 10;
    public float StandardMaxZScale = 2.3f;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void LateUpdate()
    {
        // Example: with StandardMaxHeight 10, StandardMaxZScale 2.3 and z -5, the scale is 0.5 ×
        // 2.3 = 1.15, while a z of 0 or above gives 0. With y 3, StandardMaxZ is 15, and the
        // factor 1 - 3/15 = 0.8 makes the scale 0.92.
        float z = m_chase_transform.localPosition.z;

        // z /StandardMaxHeight...0が置いてあり、1が浮いてる状態みたいな値
        // たけえほど影がでかくなるので*-
        float scale = Mathf.Max(0,( -((StandardMaxHeight == 0) ? 0 : z / StandardMaxHeight) * StandardMaxZScale));

        // モデルが後ろにいけば影を遠ざける（斜投影なので上下に動く）
        float StandardMaxZ = StandardMaxHeight - z;
        // Scaleも0になるように(imageTransform.y = StandardMaxZで0になるように　*-
        scale *= Mathf.Max(0, (StandardMaxZ == 0) ? 0 : 1 - (m_chase_transform.localPosition.y / StandardMaxZ));

        // 影をイメージレイヤーに対して固定したいなら、親をrootにする必要があるので今はしない
        // パーティクル系にも今はしない
        // Transformは一つの方が、動かすときにトータル計算が早くなる
        transform.localScale = new Vector3(scale, scale, 1.0f);
        // The followed z is used as the shadow's y, and the shadow's z is pushed 0.1 behind.
        transform.localPosition = new Vector3(
            m_chase_transform.localPosition.x,
            z,
            m_chase_transform.localPosition.z + 0.1f); // 影とキャラをize分ずらす
    }
}
