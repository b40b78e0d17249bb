/*
 * Drives one message window prefab. SetActive shows or hides the whole object and switches between
 * a talker layout and a plain one, depending on whether a talker sprite is passed. The frame
 * height swaps between two inspector values so the text area resizes when no portrait is shown,
 * and RectTransform is looked up once and cached for callers that reposition the window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 冒険用のメッセージウィンドウ
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class AdventureMessageWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject m_imageWindow;
    [SerializeField]
    private Image m_talkerImage;
    [SerializeField]
    private TextMeshProUGUI m_text;
    [SerializeField]
    private RectTransform m_frame;
    [SerializeField]
    private float m_frameHeightUsingTalker;
    [SerializeField]
    private float m_frameHeightNotUsingTalker;

    RectTransform m_rectTransform;
    /// <summary>
    /// 使用しているRectTransform
    /// コンポーネントで取得したRectTransform
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed cached transform as missing, so
            // it is fetched again.
            if( !m_rectTransform )
            {
                m_rectTransform = transform as RectTransform;
            }
            return m_rectTransform;
        }
    }

    public TextMeshProUGUI Text
    {
        get
        {
            return m_text;
        }
    }

    public void SetActive( bool _active , Sprite _talkerSprite = null )
    {
        GameObjectUtil.SetActiveWhenNeeded( gameObject , _active );
        bool talkerExist = _talkerSprite != null;
        GameObjectUtil.SetActiveWhenNeeded( m_imageWindow , talkerExist );
        if( m_talkerImage )
        {
            m_talkerImage.sprite = _talkerSprite;
            // A clear colour hides the image while the component stays enabled, so a null sprite
            // never draws a white box.
            m_talkerImage.color = talkerExist ? Color.white : Color.clear;
        }
        if( m_frame )
        {
            // Only the height changes; the width keeps its current sizeDelta value.
            m_frame.sizeDelta = new Vector2( m_frame.sizeDelta.x , talkerExist ? m_frameHeightUsingTalker : m_frameHeightNotUsingTalker );
        }
    }


}
