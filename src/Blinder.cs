/*
 * Covers the screen with a curtain object that shows either a tips panel or a download progress
 * panel. SetEnable(true) cancels any pending hide, fills in a tip and shows the object at once.
 * SetEnable(false) hides it after a one second delay when it is visible, and at once when it is
 * not. ChangeDownloadAreaVisiblity switches between the two panels, and SetDownloadProgress
 * updates the percentage text while downloading.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// カーテン処理。
/// </summary>
public class Blinder : MonoBehaviour
{
    /// <summary>
    /// Tips表示エリアのタイトル
    /// </summary>
    [SerializeField] private TextMeshProUGUI m_textTitle;
    /// <summary>
    /// Tips表示エリアの本文
    /// </summary>
    [SerializeField] private TextMeshProUGUI m_textTips;

    /// <summary>
    /// Tipsエリアのゲームオブジェクト
    /// </summary>
    [SerializeField] private GameObject m_tipsArea;
    /// <summary>
    /// 現在ダウンロード中エリアのゲームオブジェクト
    /// </summary>
    [SerializeField] private GameObject m_nowDownloadingArea;
    /// <summary>
    /// ダウンロード中間割合を出すテキスト
    /// </summary>
    [SerializeField] private TextMeshProUGUI m_downloadProgress;

    // ダウンロードエリアの表記。％
    private const string DOWNLOAD_TEXT_FORMAT = "{0} %";

    /// <summary>
    /// True only when the object and all of its parents are active.
    /// </summary>
    public bool IsEnable { get { return gameObject.activeInHierarchy && gameObject.activeSelf; } }

    public void SetEnable(bool is_enable)
    {
        if (is_enable)
        {
            // Stops a pending BlinderHide first, so a hide started just before cannot switch the
            // curtain off after it has been shown again.
            StopAllCoroutines();
            SetText();
            gameObject.SetActive(true);
        }
        else
        {
            // A coroutine can only run on an active object, so the delayed hide is used only while
            // the curtain is visible; an inactive curtain is switched off directly.
            if (gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                // お好きなアニメーションで
                StartCoroutine(BlinderHide(1));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ダウンロードゲージ表示の変更
    /// </summary>
    /// <param name="progress">%表記</param>
    public void SetDownloadProgress(int progress)
    {
        if(m_downloadProgress != null) {
            // For example, a progress of 42 is shown as "42 %".
            m_downloadProgress.text = string.Format(DOWNLOAD_TEXT_FORMAT, progress);
        }
    }

    /// <summary>
    /// ダウンロード表示状態かどうか
    /// </summary>
    /// <param name="visible"></param>
    public void ChangeDownloadAreaVisiblity(bool visible)
    {
        // The two panels are always set opposite to each other: true shows the download panel and
        // hides the tips, false does the reverse. Either reference may be unassigned and is then
        // skipped.
        if (m_tipsArea != null)
            m_tipsArea.SetActive(!visible);
        if (m_nowDownloadingArea != null)
            m_nowDownloadingArea.SetActive(visible);
    }

    /// <summary>
    /// Blinderが有効になった際の処理
    /// </summary>
    void SetText()
    {
        // Uses a random tip's content as the body when one is available; otherwise both the title
        // and the body fall back to the localized default tip texts.
        var record = StaticTextLoader.GetTipsTextRandm();
        if (record != null && m_textTips != null) {
            m_textTips.text = record.content;
        }
        else
        {
            m_textTitle.text = StaticTextLoader.GetLocalText("DefaultTipsTitle");
            m_textTips.text = StaticTextLoader.GetLocalText("DefaultTips");
            return;
        }
    }

    /// <summary>
    /// Blinder解除
    /// </summary>
    IEnumerator BlinderHide(float wait_time)
    {
        // Keeps the curtain on screen for wait_time seconds before deactivating it;
        // SetEnable(true) cancels this wait.
        yield return new WaitForSeconds(wait_time);
        gameObject.SetActive(false);
    }
}
