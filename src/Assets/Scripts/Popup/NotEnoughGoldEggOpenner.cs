/*
 * Runs a two-step popup flow for a shortage of gold eggs. First comes an OK/Cancel confirmation;
 * on OK it is followed by either the gold egg shop or, when there is no payment shop data, an
 * OK-only notice. The caller's callback runs at the end of whichever path is taken: directly on
 * cancel, or after the shop or notice closes. Each popup's lambdas capture a PopupQueHander
 * created beforehand, and the handle returned by PopupManager.Open is stored into it afterwards,
 * so the buttons can close that popup once it is up.
 */
using System;
using UnityEngine;

/// <summary>
/// purchase.csvに現状金色のタマゴに使うアイテムIDが無いためこんなことになっている
/// </summary>
public static class NotEnoughGoldEggOpenner
{
  static String NotEnoughGoldEggKey = "NotEnoughGoldEgg";
  static readonly String POPUP_NOT_IMPLEMENTED_KEY = "NotImplemented";

  public static void Open(Action _onClosed)
  {
    // Missing window text leaves the title and content empty instead of failing.
    s_window_text.Record recordText = StaticTextLoader.GetWindowText(NotEnoughGoldEggKey);
    PopupQueHander commonPopup = new PopupQueHander();
    
    Popup_Common.PopupCommonParam commonParam = new Popup_Common.PopupCommonParam
    {
      buttonType = Popup_Common.eButtonType.OkCancel,
      title = recordText == null ? string.Empty : recordText.title,
      content = recordText == null ? string.Empty : recordText.content,
      onPressCancel = () =>
      {
        PopupManager.Instance.Close(commonPopup);
      },
      onPressOk = () =>
      {
        PopupManager.Instance.Close(commonPopup);
        OpenBuyPopup(() =>
        {
          NullCheckUtil.Execute_Action(_onClosed);
        });
      },
      onClosed = (bool _selectOk) =>
      {
        // The OK path has already passed the caller's callback on to OpenBuyPopup, so it is
        // skipped here and runs only on the other kind of close.
        if (_selectOk) 
        {
          return; 
        }
        NullCheckUtil.Execute_Action(_onClosed);
      }
    };

    commonPopup.OverrideQue(PopupManager.Instance.Open<Popup_Common>(new System.Object[] { commonParam }));
  }

  private static void OpenBuyPopup(Action _onClosed)
  {
    Action closed = _onClosed;
    if (DB.mPaymentShopData != null 
      && DB.mPaymentShopData.Length > 0)
    {
      PopupManager.Instance.Open<Popup_Shop_Goldegg>( new System.Object[]
      {
        (Action)(() =>
        {
          NullCheckUtil.Execute_Action(closed);
        })
      });
      return;
    }

    //未購入商品が無いのでPOPUP作るのがめんどくさくて用意してないダイアログを表示している
    s_window_text.Record recordText = StaticTextLoader.GetWindowText(POPUP_NOT_IMPLEMENTED_KEY);

    PopupQueHander handler = new PopupQueHander();

    Popup_Common.PopupCommonParam commonParam = new Popup_Common.PopupCommonParam
    {
      enableWarningIcon = false,
      title = recordText.title,
      content = recordText.content,
      buttonType = Popup_Common.eButtonType.OkOnly,
      onPressOk = () =>
      {
        PopupManager.Instance.Close(handler);
      },
      onClosed = (bool _notUse) =>
      {
        NullCheckUtil.Execute_Action(closed);
      }
    };
    handler.OverrideQue( PopupManager.Instance.Open<Popup_Common>(new System.Object[] { commonParam }));
    
  }
}
