/*
 * Turns download reports, each a string, into on-screen feedback through the shared LoadingUI and
 * MSGBoxUI. Instance() lazily creates one shared object, which keeps no state of its own.
 */
using System.Globalization;

/// <summary>
/// 显示 Android 端下载的进度、失败和完成
/// </summary>
public class AssetBundleDownloader
{
    private static AssetBundleDownloader ms_instance;

    public static AssetBundleDownloader Instance()
    {
        if (ms_instance == null)
        {
            ms_instance = new AssetBundleDownloader();
        }

        return ms_instance;
    }

    /// <summary>
    /// content: 已下载的比例，0 到 1
    /// </summary>
    public void nativeDownloadProgress(string content)
    {
        ComponentSingleton<LoadingUI>.Ins.Show();
        // content must be an invariant-culture decimal: "0.25" becomes 0.25, which LoadingUI draws
        // as 25%. Any other text makes float.Parse throw.
        ComponentSingleton<LoadingUI>.Ins.forceSetLoadingText(float.Parse(content, CultureInfo.InvariantCulture), "downloading ...");
    }

    public void nativeDownloadFailed(string content)
    {
        ComponentSingleton<LoadingUI>.Ins.Hide(true);
        // The loading view is hidden first, so that only the OK-only message box with the reason
        // stays on screen.
        ComponentSingleton<MSGBoxUI>.Ins.CreateMsgBox(MSGBoxUI.MSGTYPE.ONLY_OK, "download failed: " + content);
    }

    public void nativeDownloadComplete(string content)
    {
        // This sets the view to 100% but neither shows nor hides it.
        ComponentSingleton<LoadingUI>.Ins.forceSetLoadingText(1f, "download complete: " + content);
    }
}
