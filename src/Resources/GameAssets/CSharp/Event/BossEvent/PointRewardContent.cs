/*
 * Fills one point-reward row from the first entry of a reward array. It activates the row,
 * resolves a display name by the reward's asset type, spawns an item icon for item-like rewards,
 * and writes the required-point text. Money, both egg types and items load an icon prefab
 * asynchronously, so their name lookup happens inside that callback. Job and unit rewards look up
 * their name at once and create no icon. Only index 0 of the array is read.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// ボスイベントポイント報酬報酬コンテンツ
/// </summary>
public class PointRewardContent : MonoBehaviour
{
    [SerializeField] private Transform m_itemIconParent;                           // アイテムアイコン表示用
    [SerializeField] private TextMeshProUGUI m_rewardItemName;                     // 報酬アイテム名
    [SerializeField] private TextMeshProUGUI m_needPointText;                      // 達成必須ポイント

    EventData.PointEventReward[] m_rewardDatas = null;                          // イベント報酬データ

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_reward_datas"></param>
    public void Init(EventData.PointEventReward[] _reward_datas)
    {
        m_rewardDatas = _reward_datas;

        gameObject.SetActive(true);

        m_rewardItemName.text = string.Empty;
        // With a null or empty array, no icon is spawned and the point text keeps its previous
        // value.
        if (m_rewardDatas != null && m_rewardDatas.Length > 0)
        {
            string c_name = string.Empty;
            switch (m_rewardDatas[0].type)
            {
                case GameClass.eAssetType.Money:
                case GameClass.eAssetType.GoldEgg:
                case GameClass.eAssetType.Item:
                case GameClass.eAssetType.SilverEgg:
                    {
                        StaticResourcePool.GetAsync_UiIconObject(
                            StaticResourcePool.eIconResourceType.IconItem,
                            (GameObject asset) =>
                            {
                                // Turns the asset type and its per-type id into the item id that
                                // both the icon data and the item text lookup use.
                                int id = Constants.GetSystemItemId(m_rewardDatas[0].type, m_rewardDatas[0].id);
                                UIIcon.IconItem itemIcon = (Instantiate(asset, m_itemIconParent) as GameObject).GetComponent<UIIcon.IconItem>();

                                UIIcon.IconItem.IconItemData itemData = new UIIcon.IconItem.IconItemData()
                                {
                                    itemId = id,
                                    itemCount = m_rewardDatas[0].num,
                                };

                                // InitIcon is a coroutine, so it is run on this component. The
                                // mask and the button are turned off so the icon only displays.
                                StartCoroutine(itemIcon.InitIcon(itemData));
                                itemIcon.SetActiveMask(false);
                                itemIcon.SetEnableButton(false);

                                itemIcon.gameObject.SetActive(true);

                                // 報酬名の取得
                                s_item_text.Record reward_item = StaticTextLoader.GetItemText(id);
                                if (reward_item != null)
                                {
                                    c_name = reward_item.name;
                                }
                            }
                        );
                        break;
                    }
                case GameClass.eAssetType.Job:
                    {
                        // 報酬名の取得
                        s_job_text.Record reward_job = StaticTextLoader.GetJobText(m_rewardDatas[0].id);
                        if (reward_job != null)
                        {
                            c_name = reward_job.name;
                        }
                        break;
                    }
                case GameClass.eAssetType.Unit:
                    {
                        // 報酬名の取得
                        s_unit_text.Record reward_unit = StaticTextLoader.GetUnitText(m_rewardDatas[0].id);
                        if (reward_unit != null)
                        {
                            c_name = reward_unit.name;
                        }
                        break;
                    }
                // Any other asset type gets an empty name and no icon.
                default: break;
            }
            m_rewardItemName.text = string.Format(StaticTextLoader.GetCommonText("EventRewardName"), c_name, m_rewardDatas[0].num);

            // needParamMin is shown as the threshold, using the same EventPoint template that the
            // boss controller uses for the player's own points.
            m_needPointText.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), m_rewardDatas[0].needParamMin);
        }

        // テキストは消しておく
        m_rewardItemName.text = string.Empty;
    }
}
