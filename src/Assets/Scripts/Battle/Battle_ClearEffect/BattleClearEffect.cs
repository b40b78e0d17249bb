using UnityEngine;

using TMPro;

/// <summary>
/// バトルのクリア演出View
/// </summary>
public class BattleClearEffect : MonoBehaviour
{
    /// <summary>
    /// クリアエフェクトのアニメータ取得
    /// </summary>
    [SerializeField]
    private Animator m_animator;

    /// <summary>
    /// 表示するゲットエネ
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_getGpText;

    /// <summary>
    /// 表示する「ゲットエネ」の置換元テキスト
    /// </summary>
    private string gpTextTemplate;
    /// <summary>
    /// 表示する「ゲットエネ」の置換元テキストの取得キー
    /// </summary>
    private string[] TEXT_ACCEESS_KEY = new string[] { "BattleClearEffectGPText" };

    /// <summary>
    /// クリアエフェクトのアニメータ取得
    /// </summary>
    public Animator getAnimator
    {
        get { return m_animator; }
    }

    /// <summary>
    /// 獲得GPの演出取得
    /// </summary>
    /// <param name="_gp">獲得GP</param>
    public void SetGp(int _gp)
    {
        if (!m_getGpText) { return; }

        if (gpTextTemplate == null)
        {
            gpTextTemplate = StaticTextLoader.GetBranchText(TEXT_ACCEESS_KEY);
        }
        string gpText = gpTextTemplate;

        m_getGpText.text = string.Format(gpText, _gp);
    }

}
