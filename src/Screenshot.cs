/*
 * Captures a screen region into a texture and can save it to disk as a JPEG. SaveOnDisk stores the
 * caller's callback in a static field and starts a coroutine. Until access has once been granted,
 * that coroutine creates a temporary permission object, polls it at each end of frame and caches
 * the result in hasAccess. With access, it waits for end of frame, reads the pixels, encodes them,
 * writes the file and reports true; a denied check reports false. The callback is cleared after
 * one report, so a second SaveOnDisk before the first finishes replaces the pending callback.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class Screenshot {

    private static bool hasAccess = false;
    private static Action<bool> callback;

    /// <summary>
    /// Available on all platforms
    /// </summary>
    /// <param name="screenRect">screen region to capture</param>
    /// <returns></returns>
    public static Texture2D GetScreenshot(Rect screenRect) {
        var _width = Mathf.CeilToInt(screenRect.width);
        var _height = Mathf.CeilToInt(screenRect.height);
        var screenshotTexture = new Texture2D(_width, _height, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render target, so the saving path calls this only
        // after WaitForEndOfFrame, once rendering is done.
        screenshotTexture.ReadPixels(screenRect, 0, 0);
        screenshotTexture.Apply();
        return screenshotTexture;
    }

    /// <summary>
    /// May take a while when first called due to Write permissions being checked.
    /// </summary>
    /// <param name="filePath">Name of the file.</param>
    /// <param name="screenRect">screen region to capture</param>
    /// <param name="callback">callback</param>
    public static void SaveOnDisk(string filePath, Rect screenRect, Action<bool> callback = null) {
        Screenshot.callback = callback;

        CoroutineStarter.StartCoroutine(CheckPermissionAndSave(filePath, screenRect));   
    }

    private static IEnumerator takeScreenshotAndSave(string filePath, Rect screenshotRect) {
        Debug.Log("screenshot takeScreenshotAndSave ! " + filePath);
        yield return new WaitForEndOfFrame();

        var screenshotTexture = GetScreenshot(screenshotRect);
        var screenshotBytes = screenshotTexture.EncodeToJPG();
        // The texture is destroyed right after encoding because only the bytes go to the file.
        UnityEngine.Object.Destroy(screenshotTexture);
        File.WriteAllBytes(filePath, screenshotBytes);

        NotifyResultAndClearCallback(true);
    }

    private static IEnumerator CheckPermissionAndSave(string filePath, Rect rect) {
        Debug.Log("Screenshot StartCheckPermission for Android");
        if (hasAccess) {
            yield return takeScreenshotAndSave(filePath, rect);
        } else {
            var permission = new GameObject("permission").AddComponent<WriteFilePermission>();
            permission.Check();
            while (!permission.isDone) {
                yield return new WaitForEndOfFrame();
            }

            // The granted result is kept for later calls; a denial is not, so the next save checks
            // again.
            hasAccess = permission.hasAccess;
            UnityEngine.Object.Destroy(permission.gameObject);

            if (hasAccess) {
                yield return takeScreenshotAndSave(filePath, rect);
            } else {
                NotifyResultAndClearCallback(false);
            }
        }
    }

    private static void NotifyResultAndClearCallback(bool success) {
        if (callback != null) {
            callback(success);
            callback = null;
        }
    }
}
