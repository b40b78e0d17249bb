/*
 * Turns tag strings from the web page into callback types and stores one callback per type.
 * Setting a type again replaces its callback. ExecCallBack looks up the tag's type, fetches that
 * type's callback, and invokes it with the parameter.
 */
using System;
using System.Collections.Generic;

public class WebViewTagCallBackReceiver
{
    public enum eCallBackType
    {
        None,
        Close,
        Accept,
        Refuse
    }

    /// <summary>
    /// The keys include the leading "#", which matches the tags WebViewService passes through.
    /// </summary>
    public static readonly Dictionary<string, eCallBackType> CALL_BACK_TAG_DIC = new Dictionary<string, eCallBackType>
    {
        {
            "#close", eCallBackType.Close
        },
        {
            "#accept", eCallBackType.Accept
        },
        {
            "#refuse", eCallBackType.Refuse
        },
    };

    readonly Dictionary<eCallBackType, Action<string>> CallBackDic = new Dictionary<eCallBackType, Action<string>>();

    public WebViewTagCallBackReceiver()
    {
    }

    public void SetCallBack(eCallBackType _callBackTypeType, Action<string>_callback)
    {
        CallBackDic.AddOrUpdateDictionary(_callBackTypeType, _callback);
    }

    public Action<string> GetCallBack(eCallBackType _callBackTypeType)
    {
        return CallBackDic.GetDataFromDictionary((_callBackTypeType));
    }

    public void ClearCallBack()
    {
        // Removes every registered callback; tags received afterwards find no callback until new
        // ones are set.
        CallBackDic.Clear();
    }

    public void ExecCallBack(string _tag, string _param)
    {
        var type = CALL_BACK_TAG_DIC.GetDataFromDictionary(_tag);
        var callBack = GetCallBack(type);

        NullCheckUtil.Execute_Action(callBack, _param);
    }
}
