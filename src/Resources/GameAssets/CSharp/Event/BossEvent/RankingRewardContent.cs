/*
 * Fills a boss-event ranking reward panel from an array of point event rewards. Init activates the
 * panel and passes each reward to CreateRewardIcon along with one of three icon parents. It joins
 * the returned names into one multi-line label and takes the rank text from the first reward only.
 * Item-like rewards load an icon prefab asynchronously. When a new icon is inactive, its InitIcon
 * enumerator goes into m_IEnumerators, and Update starts that queue and then empties it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// ボスイベントランキング報酬コンテンツ
/// </summary>
public class RankingRewardContent : MonoBehaviour
{
    [SerializeField] private Transform m_itemIconParent1;                           // アイテムアイコン表示用
    [SerializeField] private Transform m_itemIconParent2;                           // アイテムアイコン表示用
    [SerializeField] private Transform m_itemIconParent3;                           // アイテムアイコン表示用
    [SerializeField] private TextMeshProUGUI m_rewardItemName;                      // 報酬アイテム名
    [SerializeField] private TextMeshProUGUI m_rankingText;                         // 対象順位

    EventData.PointEventReward[] m_rewardDatas = null;                              // ポイント報酬データ
    /// <summary>
    /// Holds icon setup enumerators waiting for Update to start them; it stays null until the first
    /// Init, which is why Update checks it.
    /// </summary>
    private List<IEnumerator> m_IEnumerators;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_reward_datas"></param>
    public void Init(EventData.PointEventReward[] _reward_datas)
    {
        m_rewardDatas = _reward_datas;

        gameObject.SetActive(true);

        int inRewardNum = 0;
        int inRareRewardNum = 0;

        m_rewardItemName.text = string.Empty;
        // A fresh list drops any enumerators that an earlier Init queued and Update has not yet
        // started.
        m_IEnumerators = new List<IEnumerator>();
        for( int i = 0; i < m_rewardDatas.Length; i++)
        {
            Transform parentTr;
            // Rewards 0 and 1 get their own parents, but every reward from index 2 on goes into
            // m_itemIconParent3, so a fourth reward adds a second icon there.
            if (i == 0)
            {
                parentTr = m_itemIconParent1;
            }else if(i == 1)
            {
                parentTr = m_itemIconParent2;
            }
            else
            {
                parentTr = m_itemIconParent3;
            }

            // The name comes back at once from text data, even while the icon is still loading.
            string date_name = CreateRewardIcon(m_rewardDatas[i], parentTr);

            // A newline goes only between entries, so the label never starts with a blank line.
            if (!string.IsNullOrEmpty(m_rewardItemName.text))
            {
                m_rewardItemName.text += "\n";
            }

            m_rewardItemName.text += string.Format(StaticTextLoader.GetCommonText("EventRewardName"), date_name, m_rewardDatas[i].num);

            // Only the first reward sets the rank label, and later rewards' needParamMin/Max are
            // ignored. For example, min 3 and max 3 give the unique-rank text with 3, while min 4
            // and max 10 give the range text with 4 and 10.
            if (i == 0)
            {
                inRewardNum = (int)m_rewardDatas[i].needParamMin;
                inRareRewardNum = (int)m_rewardDatas[i].needParamMax;

                if (inRewardNum == inRareRewardNum)
                {
                    m_rankingText.text = string.Format(StaticTextLoader.GetCommonText("EventRankingUnique"), m_rewardDatas[i].needParamMin);
                }
                else
                {
                    m_rankingText.text = string.Format(StaticTextLoader.GetCommonText("EventRankingDistance"), m_rewardDatas[i].needParamMin, m_rewardDatas[i].needParamMax);
                }
            }
        }
    }


    /// <summary>
    /// Activates the given parent, starts an icon load for money, egg and item rewards, and returns
    /// the display name. The name is empty when no text record exists or the type is not handled.
    /// Job and Unit rewards get a name but no icon, yet their parent is still activated.
    /// </summary>
    private string CreateRewardIcon(EventData.PointEventReward _reward_data, Transform _parent)
    {

        _parent.gameObject.SetActive(true);
        string c_name = string.Empty;
        switch (_reward_data.type)
        {
            case GameClass.eAssetType.Money:
            case GameClass.eAssetType.GoldEgg:
            case GameClass.eAssetType.Item:
            case GameClass.eAssetType.SilverEgg:
                {

                    // The callback runs when the prefab is ready, so the icon may be created after
                    // this method has returned.
                    StaticResourcePool.GetAsync_UiIconObject(
                        StaticResourcePool.eIconResourceType.IconItem,
                        (GameObject asset) =>
                        {
                            int id = Constants.GetSystemItemId(_reward_data.type, _reward_data.id);
                            UIIcon.IconItem itemIcon = (Instantiate(asset, _parent) as GameObject).GetComponent<UIIcon.IconItem>();

                            UIIcon.IconItem.IconItemData itemData = new UIIcon.IconItem.IconItemData()
                            {
                                itemId = id,
                                itemCount = _reward_data.num,
                            };
                            // An inactive icon's coroutine is queued instead, so Update starts it
                            // on a later frame, after this callback has activated the icon.
                            if (itemIcon.gameObject.activeSelf)
                            {
                                StartCoroutine(itemIcon.InitIcon(itemData));
                            }
                            else
                            {
                                m_IEnumerators.Add(itemIcon.InitIcon(itemData));
                            }
                            itemIcon.SetActiveMask(false);
                            itemIcon.SetEnableButton(false);

                            itemIcon.gameObject.SetActive(true);
                        }
                    );

                    // 報酬名の取得
                    s_item_text.Record reward_item = StaticTextLoader.GetItemText(Constants.GetSystemItemId(_reward_data.type, _reward_data.id));
                    // A missing record leaves the name empty, and Init still appends a formatted
                    // line for it.
                    if (reward_item != null)
                    {
                        c_name = reward_item.name;
                    }
                    break;
                }
            case GameClass.eAssetType.Job:
                {
                    // 報酬名の取得
                    s_job_text.Record reward_job = StaticTextLoader.GetJobText(_reward_data.id);
                    if (reward_job != null)
                    {
                        c_name = reward_job.name;
                    }
                    break;
                }
            case GameClass.eAssetType.Unit:
                {
                    // 報酬名の取得
                    s_unit_text.Record reward_unit = StaticTextLoader.GetUnitText(_reward_data.id);
                    if (reward_unit != null)
                    {
                        c_name = reward_unit.name;
                    }
                    break;
                }
            default: break;
        }

        return c_name;
    }


    /// <summary>
    /// Starts each queued InitIcon coroutine on this component once and then empties the list; this
    /// happens only while the panel is active.
    /// </summary>
    private void Update()
    {
        if(m_IEnumerators != null && m_IEnumerators.Count > 0)
        {
            for(int i = 0; i < m_IEnumerators.Count; i++)
            {
                StartCoroutine(m_IEnumerators[i]);
            }
            m_IEnumerators.Clear();
        }
    }
}
