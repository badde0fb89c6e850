using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class UpdateVideoFiles_panel : MonoBehaviour
{
    public Image progressBar;

    private completedCallback callback;

    public delegate void completedCallback(bool bAllOk, bool bNoNetwork = false);


    void Start()
    {
        
    }

    private void OnEnable()
    {
        // The bar is reset on every enable, before any download progress is read.
        progressBar.fillAmount = 0.0f;
    }

    public void StartDownload(completedCallback callback)
    {

        TopicVideoManagerMP4.Instance.InitialiseDataFromQuizData();

        TopicVideoManagerMP4.Instance.DownloadVideos();

        // StartDownload must be called before Update first reaches a callback.
        this.callback = callback;
    }

    void Update()
    {

        // if we can't access data, then lets stop this download
        // but we might start it later...
        if (GeneralData.CantAccessInternet())
        {
            //Bodge to stop us hitting the retry button if we're running from Corporate portal
            if (!GeneralData.SalesVersion_Login && !GeneralData.SalesVersion)
            {
                if (TopicVideoManagerMP4.Instance.CalculateVideosToDownload() != 0)
                {
                    callback(false, true);// not successful 
                }
                else
                {
                    // Without a network this still counts as success when nothing is left to
                    // download.
                    callback(true, true); //successful as we've got our videos
                }


                // The callback fires on every frame this condition holds, so the receiver must
                // disable the panel or tolerate repeated calls.
                return;
            }
        }

        float progress = TopicVideoManagerMP4.Instance.GetDownloadProgress();

        progressBar.fillAmount = progress;

        if (TopicVideoManagerMP4.Instance.AreAllDownloaded())
        {
            TopicVideoManagerMP4.Instance.SaveVideoData();

            callback(true);
        }

        if (TopicVideoManagerMP4.Instance.DownloadError_DownloadingVideos())
        {
            Debug.LogError("UpdateVideoFiles_panel exiting with error");
            TopicVideoManagerMP4.Instance.SaveVideoData();
            callback(false);
        }

       
    }

   
}
