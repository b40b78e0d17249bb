/*
 * Shows one buff sprite on a UI Image. A null sprite makes the image fully transparent and keeps
 * the old sprite. Otherwise the image gets a white tint and the new sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle画面のバフアイコン
/// </summary>
public class BattleBuffIcon : MonoBehaviour
{
    /// <summary>
    /// 表示するイメージ
    /// </summary>
    [SerializeField]
    private Image m_image;

    /// <summary>
    /// アイコンを表示する
    /// </summary>
    /// <param name="_sp">指定スプライト</param>
    public void ShowIcon(Sprite _sp)
    {
        if(!m_image)
        {
            return;
        }

        if (_sp == null)
        {
            m_image.color = Color.clear;
            return;
        }

        m_image.color = Color.white;
        m_image.sprite = _sp;
    }
}
