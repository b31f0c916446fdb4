using UnityEngine;
using System;
using System.Collections;
using Datas.Struct.Server;
using Res;

public class DownloadObbManager : MonoBehaviour
{
    string nextScene = "Preload";

    bool m_isLocalLoad = false;

    /// <summary>
    /// Static so it outlives this component: the next scene is requested at most once per run of
    /// the app, even though OnGUI sees isLoad on many GUI events.
    /// </summary>
    static bool m_loadPreload = false;

	float m_invokeSpan = 10f;

    

	#region attribute
	
    string m_obbLocalPath;
    


	#endregion
	
    #region Unity Events
	
	void Start()
	{

        Debug.Log("DownloadobbManager!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!start");
        DownloadFromCDN();
        Debug.Log("obbLocalPath:" + m_obbLocalPath);
	}

    void delayLoadLevel()
    {
        Debug.Log("download obb delay load~~~");
    }

    #endregion


    
    #region utility

    void log(string t)
    {
    }

    #endregion

    private void OnGUI()
    {
        if (!m_isLocalLoad) return;
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        log("expPath:" + expPath);
        if (expPath == null)
        {
            GUI.Label(new Rect(100, 100, Screen.width - 100, 50), "External storage is not available!");
        }
        else
        {
            //库是否都存在
            string MainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string PatchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

            log("mainpath:" + MainPath);
            log("patchPath:" + PatchPath);

            GUI.Label(new Rect(100, 2000, Screen.width - 100, 50),
                    "Main = ..." + ((MainPath == null) ? " NOT AVAILABLE" : MainPath));
            // The patch path is shown relative to the expansion directory by cutting off the
            // expPath prefix.
            GUI.Label(new Rect(100, 2000, Screen.width - 100, 50),
                "Patch = ..." + ((PatchPath == null) ? " NOT AVAILABLE" : PatchPath.Substring(expPath.Length)));
            if (MainPath == null || PatchPath == null)
            {
                // A 30x30 rect at (-29,-29) leaves one pixel inside the top-left corner; pressing
                // it asks GooglePlayDownloader to fetch the OBB.
                if (GUI.Button(new Rect(-29, -29, 30, 30), "__"))
                {
                    GooglePlayDownloader.FetchOBB();

                }
            }
            StartCoroutine(loadLevel());
        }

        if (isLoad)
        {

            ComponentSingleton<LoadingUI>.Ins.resetPreloadState();
            ComponentSingleton<LoadingUI>.Ins.Hide(true);
            if (!m_loadPreload)
            {
                Debug.Log("DownloadobbManager!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!loadscene");
                Application.LoadLevel(nextScene);
                m_loadPreload = true;
            }
        }
        log("Load Level status: Get main path-" + mainPath);
        log("Load Level status: Loading uri-" + uri);
        log("Load Level status: www err-" + wwwErr);
        log("Load Level status: " + status);
        GUI.Label(new Rect(100, 2000, Screen.width - 100, 50), "www err:" + wwwErr);
        GUI.Label(new Rect(100, 2000, Screen.width - 100, 50), "uri:" + uri);
        GUI.Label(new Rect(100, 2000, Screen.width - 100, 50), "status:" + status);
        if (www != null)
        {
            
            if (!www.isDone)
            {
                // While the WWW is in flight, its progress, from 0 to 1, is passed with the
                // message to LoadingUI.
                progress = www.progress;
                ComponentSingleton<LoadingUI>.Ins.forceSetLoadingText(progress, "loading OBB file ...");
            }
            
            GUI.Label(new Rect(100, 2000, Screen.width - 100, 50), "progress:" + www.progress);

        }
    }

    /// <summary>
    /// These fields are shared between OnGUI and loadLevel. OnGUI writes expPath for the coroutine,
    /// and the coroutine fills mainPath, uri, wwwErr, status, www and isLoad for OnGUI.
    /// </summary>
    string expPath,logtxt;
    bool alreadyLogged = false;
    bool downloadStarted = false;
    float progress;
    bool isLoad = false;
    string uri, mainPath,wwwErr,status;
    WWW www;
    protected IEnumerator loadLevel()
    {
        Debug.Log("DownloadObbManager loadLevel");


        Debug.Log("download obb load level~~~");
        do
        {
            // Checks every half second until GooglePlayDownloader reports a main OBB path for
            // expPath.
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
          
        } while (mainPath == null);


            if (!downloadStarted)
            {
                Debug.Log("download obb load level2~~~");
                downloadStarted = true;
                uri = "file://" + mainPath;

                www = WWW.LoadFromCacheOrDownload(uri, 0);
                yield return www;
                status = "www loaded";
                // On error isLoad stays false, so OnGUI keeps showing wwwErr and never loads the
                // next scene.
                if (www.error != null)
                {
                    Debug.Log("download obb load level 3~~~");
                    wwwErr = www.error;
                }
                else
                {

                    // Cancels any pending Invoke of delayLoadLevel by method name, so this string
                    // must match that method.
                    CancelInvoke("delayLoadLevel");

                    isLoad = true;
                   
                }

            }

        
    }


    #region  download
    private void DownloadFromCDN()
    {
        using (AndroidJavaClass pluginIns = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject pluginActivity = pluginIns.GetStatic<AndroidJavaObject>("currentActivity"))
        {
        }
    }

    public void obbDownloadComplete()
    {
        m_isLocalLoad = true;
        // A failure here is only logged; m_isLocalLoad is already set, so OnGUI proceeds either
        // way.
        try
        {
            MenuPlatform.igoneOpenAnimDur = true;
           
            ComponentSingleton<LoadingUI>.Ins.Show();
           
        }
        catch(Exception e) {
            Debug.Log(e.StackTrace);
        }
    }

    public void obbDownloadFailed()
    {
    }

    #endregion
}
