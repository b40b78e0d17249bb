/*
 * Shows the detail popup for a set item: its icon, its title, and a description that lists every
 * item in the set. Everything is built once in Load from the ShopData passed as the first
 * parameter. The icon loads asynchronously and stays hidden until its sprite arrives.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Shop_Goldegg_SetItemDetail : PopupBase
{
    //!==========================================================================
    //
    // Inspector
    //
    //!==========================================================================
    [SerializeField] private Image m_ImgIcon;
    [SerializeField] private TextMeshProUGUI m_txtTitle;
    [SerializeField] private TextMeshProUGUI m_txtDesc;
    
    //!==========================================================================
    private SystemData.ShopData m_shopData;

    // ================================================================================
    // Load & Init & Open/Close
    // ================================================================================

    /// <summary>
    /// _param[0] ShopData
    /// </summary>
    public override System.Collections.IEnumerator Load(params object[] _param)
    {
        m_shopData = NullCheckUtil.GetDataFromObjectArray<SystemData.ShopData>(_param, 0);
        //セットアイテムの画像取得
        m_ImgIcon.enabled = false;
        s_item_text.Record record = StaticTextLoader.GetItemText(m_shopData.setItemId);
        StaticResourcePool.GetAsync_ItemIconSprite(record.image_id, (_spr) =>
        {
            // Unity's null check stops the callback from touching the image if the popup was
            // destroyed before the sprite loaded.
            if (m_ImgIcon != null)
            {
                m_ImgIcon.sprite = _spr;
                m_ImgIcon.enabled = true;
            }
        });

        m_txtTitle.text = m_shopData.title;
        //表示内容組み立て
        string descStr = StaticTextLoader.GetCommonText("ShopSetItemDetail_Title");
        for (int i = 0; i < m_shopData.content.Length; i++)
        {
            // A newline is added even for unhandled content types, so those entries leave an empty
            // line.
            descStr += "\n";
            switch (m_shopData.content[i].contentType)
            {
                case GameClass.eAssetType.GoldEgg:
                case GameClass.eAssetType.Item:
                case GameClass.eAssetType.SilverEgg:
                    // Gold eggs, items and silver eggs share the item format, filled with the
                    // looked-up name and the quantity.
                    record = StaticTextLoader.GetItemText(Constants.GetSystemItemId(m_shopData.content[i].contentType, m_shopData.content[i].contentId));
                    descStr += String.Format(StaticTextLoader.GetCommonText("ShopSetItemDetail_Item"), record.name, m_shopData.content[i].contentNum);
                    break;
                case GameClass.eAssetType.Money:
                    record = StaticTextLoader.GetItemText(Constants.GetSystemItemId(m_shopData.content[i].contentType, m_shopData.content[i].contentId));
                    // The money line passes only the amount to the GP format. The looked-up record
                    // is not used in the text.
                    descStr += String.Format(StaticTextLoader.GetCommonText("ShopSetItemDetail_GP"), m_shopData.content[i].contentNum);
                    break;
                case GameClass.eAssetType.Job:
                    s_job_text.Record job_record = StaticTextLoader.GetJobText(m_shopData.content[i].contentId);
                    // Jobs and units show only a name, with no quantity.
                    descStr += String.Format(StaticTextLoader.GetCommonText("ShopSetItemDetail_job"), job_record.name);
                    break;
                case GameClass.eAssetType.Unit:
                    s_unit_text.Record unit_record = StaticTextLoader.GetUnitText(m_shopData.content[i].contentId);
                    descStr += String.Format(StaticTextLoader.GetCommonText("ShopSetItemDetail_Unit"), unit_record.name);
                    break;
                default:
                    break;
            }
        }

        m_txtDesc.text = descStr;
        
        return base.Load(_param);
    }

    // ================================================================================
    // Button Event
    // ================================================================================

    /// <summary> 閉じる </summary>
    public void OnPressClose()
    {
        // ポップアップを閉じる
        PopupManager.Instance.Close(this);
        //! サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
    }
}
