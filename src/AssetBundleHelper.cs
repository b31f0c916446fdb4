/*
 * Shows the loading view at 0% with the app version, then calls the Java method DownloadApk on
 * Android's current activity with that version string. The using blocks dispose both Java handles.
 */
using UnityEngine;

public class AssetBundleHelper
{
    /// <summary>
    /// 把当前版本交给 Android 端，由它比对版本并下载新的 apk；下载进度由 AssetBundleDownloader 显示
    /// </summary>
    public static void checkApkVersion()
    {
        ComponentSingleton<LoadingUI>.Ins.Show();
        ComponentSingleton<LoadingUI>.Ins.forceSetLoadingText(0f, "checking apk version " + Application.version);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("DownloadApk", Application.version);
            }
        }
    }
}
