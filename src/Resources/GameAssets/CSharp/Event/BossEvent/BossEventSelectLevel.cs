/*
 * Shows one boss event stage's recommended level through a localized template and its point reward
 * as a plain number. Init stores the stage and fills whichever of the two texts is assigned, and
 * the stage button only plays the OK sound.
 */
using UnityEngine;
using TMPro;

public class BossEventSelectLevel : MonoBehaviour
{
    // 推奨レベル
    [SerializeField] private TextMeshProUGUI m_recommendLevel;
    // 報酬ポイント
    [SerializeField] private TextMeshProUGUI m_getPoint;

    private EventData.BossEventStage m_BossEventStage;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_data"></param>
    public void Init(EventData.BossEventStage _data)
    {
        m_BossEventStage = _data;

        // 推奨レベルの設定
        if (m_recommendLevel != null)
        {
            m_recommendLevel.text = string.Format(StaticTextLoader.GetCommonText("RecommendLevel"), m_BossEventStage.recommendLevel);
        }

        // 獲得ポイントの設定
        if (m_getPoint != null)
        {
            m_getPoint.text = m_BossEventStage.point.ToString();
        }
    }

    /// <summary>
    /// ステージ選択
    /// </summary>
    public void OnPressStageSelect()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }
}
