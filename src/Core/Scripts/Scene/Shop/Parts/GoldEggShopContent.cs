/*
 * Fills one paid shop entry from a PaymentShopData record and passes taps on its purchase button
 * to onPurcaseAction with that same record.
 */
using System;
using TMPro;
using UnityEngine;

using static SystemData;

public class GoldEggShopContent : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_txtTitle;
    [SerializeField] private GameObject m_objBonus;
    [SerializeField] private TextMeshProUGUI m_txtBonus;
    [SerializeField] private TextMeshProUGUI m_txtPrice;

    private readonly string KEY_PAYMENT_BONUS = "PaymentCcontentBonus";
    private readonly string KEY_PAYMENT_PRICE = "PaymentCcontentPrice";


    /// <summary>
    /// Stored by InitData so that OnPressPurcase can pass it back, so InitData has to run first.
    /// </summary>
    private PaymentShopData m_paymentShop;
    public Action<PaymentShopData> onPurcaseAction;

    public void InitData(PaymentShopData _paymentShop)
    {
        m_paymentShop = _paymentShop;

        if (m_txtTitle != null)
        {
            m_txtTitle.text = _paymentShop.name;
        }
        // The bonus object is toggled by whether the bonus count is positive, and the bonus text
        // is written only in that case.
        GameObjectUtil.SetActiveWhenNeeded(m_objBonus, _paymentShop.bonus_gold_egg_num > 0);

        if (_paymentShop.bonus_gold_egg_num > 0)
        {
            string text  = StaticTextLoader.GetCommonText(KEY_PAYMENT_BONUS);

            if (m_txtBonus != null)
            {
                m_txtBonus.text = string.Format(text, _paymentShop.bonus_gold_egg_num);
            }
        }

        {
            string text = StaticTextLoader.GetCommonText(KEY_PAYMENT_PRICE);

            if (m_txtPrice != null)
            {
                // The price is inserted into the format text; each text field is optional and is
                // skipped when it is not assigned.
                m_txtPrice.text = string.Format(text, _paymentShop.price);
            }
        }
    }

    public void OnPressPurcase()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        if (onPurcaseAction != null)
        {
            NullCheckUtil.Execute_Action(onPurcaseAction, m_paymentShop);
        }
    }
}
