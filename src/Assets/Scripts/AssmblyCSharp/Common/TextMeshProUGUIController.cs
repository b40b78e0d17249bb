using UnityEngine;
using TMPro;

public class TextMeshProUGUIController : MonoBehaviour
{
    /// <summary>
    /// このクラスで操作するテキスト
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI textObj;

    /// <summary>
    /// テキスト置き換え
    /// </summary>
    /// <param name="text">置換内容</param>
    public void ChangeText(string text)
    {
        textObj.text = text;
    }
}
