/*
 * Takes a screenshot to a file in a coroutine and reports progress through callbacks. One frame
 * after the capture is requested it calls capturedCallBack, then polls every frame, for up to 10
 * seconds, for the file to appear. On success it waits half a second of real time and calls
 * endCallBack; on timeout it calls errorCallBack and never calls endCallBack.
 */
using UnityEngine;
using System.Collections;

public class CaptureScreen : MonoBehaviour {

    /// <summary>
    /// スクリーンショットを撮ります
    /// </summary>
    /// <param name="file_name">保存するファイル名（パスを含む）</param>
    /// <param name="capturedCallBack">キャプチャが完了した時に呼ぶ</param>
    /// <param name="endCallBack">スクリーンキャプチャ処理が、終了した時に呼ぶ</param>
    /// <param name="errorCallBack">スクリーンキャプチャ処理が失敗した時に呼ぶ</param>
    /// <param name="superSize">キャプチャするサイズの解像度 1が基本</param>
	public void ScreenShot(string file_name, System.Action capturedCallBack, System.Action endCallBack, System.Action errorCallBack, int superSize = 1) {
        StartCoroutine(_ScreenShot(file_name, capturedCallBack, endCallBack, errorCallBack, superSize));
	}

    private IEnumerator _ScreenShot(string file, System.Action capturedCallBack, System.Action endCallBack, System.Action errorCallBack, int superSize) {
        // Without an end callback, nothing is captured at all.
        if (endCallBack == null) {
            Debug.LogError("終了時のコールバックがありません.");
            yield break;
        }
        // レンダリングが終わったタイミング
        yield return new WaitForEndOfFrame();
		
		
		// スクリーンキャプチャは非同期
        string capture_path = file;
        // The capture is requested after WaitForEndOfFrame so the frame is fully rendered;
        // superSize multiplies the resolution, so 2 gives twice the width and height.
        Application.CaptureScreenshot(capture_path, superSize);
        yield return null;
        NullCheckUtil.Execute_Action(capturedCallBack);

        // スクリーンキャプチャが完了するまで、10秒間待ってみる
        bool isSuccess = false;
        System.DateTime startTime = System.DateTime.Now;
        // A file already at this path counts as success at once, because the wait checks only that
        // the file exists, not that the new image has been written.
        while ((System.DateTime.Now - startTime).Seconds < 10) {
            if (System.IO.File.Exists(capture_path))
            {
                isSuccess = true;
                break;
            }
            yield return null;
        }
        if (!isSuccess) {
            NullCheckUtil.Execute_Action(errorCallBack);
            Debug.LogWarning("スクリーンキャプチャに失敗しました: " + capture_path);
            yield break;
        }

        // This is a real-time wait, so a Time.timeScale of 0 does not stall it.
        yield return new WaitForSecondsRealtime(0.5f);
        NullCheckUtil.Execute_Action(endCallBack);
        yield return null;
	}
}
