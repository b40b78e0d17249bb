/*
 * Shows one string in a TextMeshPro label: the first argument becomes the text, no arguments clear
 * the label, and the label is written only when the text differs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextScrollCell : DataScrollCell
{
    [SerializeField]
    private TextMeshProUGUI m_text;
 
    public override void UpdateContent(params object[] objects)
    {
		if (NullCheckUtil.IsNullOrEmpty_Collection<object>(objects))
		{
            m_text.text = string.Empty;
            return;
        }

        string content = NullCheckUtil.GetDataFromObjectArray<string>(objects, 0);
        if (m_text.text != content)
        {
            m_text.text = content;
        }
    }
}
