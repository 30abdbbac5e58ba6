/*
 * Offers static entry points for registering an app id and sharing an image, but here
 * InitWithAppID always returns false and SendImageMoments calls back at once with a fixed negative
 * error code. The private screenshot helper waits for the frame to finish rendering and then
 * captures a centred 16:9 band of the screen.
 */
using UnityEngine;
using System.Collections;

// ReSharper disable once CheckNamespace
public class WeChatBridgeCS {
    public delegate void SendImageMomentsCallback(int error);

    private static void TakeScreenshot(System.Action<Texture2D> callback)
    {
        CoroutineTaskManager.AddTask(TakeScreenshotStart(callback));
    }

    private static IEnumerator TakeScreenshotStart(System.Action<Texture2D> callback)
    {
        yield return new WaitForEndOfFrame();

        var width = Screen.width;

        // On a 1080x1920 screen the band is 1080*9/16 = 607 rows high after integer division, and
        // it starts ceil((1920-607)/2) = 657 rows from the bottom.
        var gameHeight = Screen.width * 9 / 16;
        var deltaHeight = Mathf.CeilToInt((Screen.height - gameHeight) * 0.5f);

        var tex = new Texture2D(width, gameHeight, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, deltaHeight, width, gameHeight), 0, 0);
        tex.Apply();

        if (callback != null)
            callback(tex);
    }

    public static bool InitWithAppID(string appID) {
        return _InitWithAppID(appID);
    }

    public static void SendImageMoments(SendImageMomentsCallback callback) {
        _SendImageMoments(callback);
    }

    private static bool _InitWithAppID(string appID) {
        return false;
    }
    private static void _SendImageMoments(SendImageMomentsCallback callback) {
        if (callback != null)
            callback(-12345);
    }
}
