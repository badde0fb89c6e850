/*
 * Keeps a saved record for each quiz topic's media assets and downloads each topic's videos and
 * subtitles into the persistent data folder. One instance survives scene loads. LoadVideoData
 * restores the records, InitialiseDataFromQuizData matches them to GameDataJSON_Data's topics and
 * deletes stale files, and DownloadVideos starts a coroutine that sends BestHTTP requests for
 * whatever is not yet Downloaded. VideoPartDownloaded appends streamed video fragments to disk,
 * while VideoSubtitlesDownloaded writes each subtitle response whole; both set the DownloadState
 * of the topic named in the request's tag. Callers poll GetDownloadProgress, AreAllDownloaded and
 * DownloadError_DownloadingVideos, and SaveVideoData stores the records whenever the app pauses.
 */
using UnityEngine;
using BestHTTP;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

public class TopicVideoManagerMP4 : MonoBehaviour {       
    /// <summary>
    /// One record per quiz topic, kept at the same index as GameDataJSON_Data.data.quiz.topic; the
    /// NonSerialized fields hold values for the current run only.
    /// </summary>
    [Serializable]
    public class TopicAnimation
    {
        /// <summary>
        /// Byte count from the progress callback of whichever of this topic's video requests
        /// reported last; CalcDownloadedAmounts adds these up across topics.
        /// </summary>
        [NonSerialized]
        public long downloadedBytes;
        /// <summary>
        /// Total length reported by that same request; the overall total uses it only when the
        /// server gives no length for the topic's first asset.
        /// </summary>
        [NonSerialized]
        public long downloadedLength;
        // The topic's videos sent in this download whose request has not ended yet.
        [NonSerialized]
        public int videosLeft;

        /// <summary>
        /// Server media assets as last copied by InitialiseDataFromQuizData; the next call compares
        /// fresh server data against this copy before replacing it.
        /// </summary>
        public QD_MediaAsset[] localMedia = new QD_MediaAsset[0];
        /// <summary>
        /// Video file names relative to persistentDataPath, taken from the last segment of each
        /// asset's video_url and kept at the same index as localMedia.
        /// </summary>
        public string[] localFilenames = new string[0];
        /// <summary>
        /// Subtitle file names, built the same way from subtitles_url and also kept at the same
        /// index as localMedia.
        /// </summary>
        public string[] localFilenamesSubtitles = new string[0];
        /// <summary>
        /// Fraction from 0 to 1 for each asset's video download, written by
        /// VideoPartDownloadedProgress; the subtitle rebuild also resets entries in this array.
        /// </summary>
        [NonSerialized]
        public float[] progress = new float[0];
        /// <summary>
        /// Both states start as Uninitialised, so a new record counts as needing a download; the
        /// callbacks move them on to Downloading, Downloaded, Error or FileNotFound.
        /// </summary>
        public DownloadState videoDownloadState = DownloadState.Uninitialised;
        public DownloadState subtitleDownloadState = DownloadState.Uninitialised;

        /// <summary>
        /// Builds a path relative to the demo folder named by GeneralData.DemoVideoMnemonic from
        /// the file name of localMedia[0]'s HQ download URL. Returns null when there are no assets
        /// or that URL is null or empty. For a URL ending in /v/intro_hq.mp4, the result is the
        /// mnemonic, the platform separator, then intro_hq.mp4.
        /// </summary>
        public string GetDemoLocalHigh(int index)
        {
            if (localMedia.Length > 0)
            { 
            	if (localMedia[0].video_download_HQ_url == null || localMedia[0].video_download_HQ_url == string.Empty)
                    return null;
                char s = Path.DirectorySeparatorChar;
                string filename = Path.GetFileName(localMedia[0].video_download_HQ_url);
                filename = GeneralData.DemoVideoMnemonic + s + filename;
                return filename;
            }
            return null;

        }

        /// <summary>
        /// Builds the same kind of relative path from localMedia[0]'s low-quality download URL, but
        /// without the checks in GetDemoLocalHigh, so localMedia must hold at least one asset.
        /// </summary>
        public string GetDemoLocalLow(int index)
        {
            char s = Path.DirectorySeparatorChar;
            string filename = Path.GetFileName(localMedia[0].video_download_url);
            filename = GeneralData.DemoVideoMnemonic + s + filename;
            return filename;
        }

        /// <summary>
        /// Same as GetDemoLocalLow, but built from localMedia[0]'s video_url.
        /// </summary>
        public string GetDemoLocalPath(int index)
        {
            char s = Path.DirectorySeparatorChar;
            string filename = Path.GetFileName(localMedia[0].video_url);
            filename = GeneralData.DemoVideoMnemonic + s + filename;
            return filename;
        }


        /// <summary>
        /// Absolute path of the video file at this index in localFilenames, inside
        /// persistentDataPath.
        /// </summary>
        public string LocalFullPath(int index)
        {
		    return GetFullPathFromFilename(localFilenames[index]);
        }

        public string LocalFullPathSubtitles(int index)
        {
		    return GetFullPathFromFilename(localFilenamesSubtitles[index]);
        }

        /// <summary>
        /// Unlike LocalFullPathSubtitles, this looks in the demo folder under streamingAssetsPath
        /// and keeps only the file-name part of the stored name.
        /// </summary>
        public string GetDemoLocalFullPathSubtitles(int index)
        {
            char s = Path.DirectorySeparatorChar;
            string filename = Path.GetFileName(localFilenamesSubtitles[index]);
            filename = Application.streamingAssetsPath + s + GeneralData.DemoVideoMnemonic + s + filename;
            return filename;
        }

       
        /// <summary>
        /// Every local video and subtitle path is resolved here, so the files sit directly in
        /// persistentDataPath; for example, intro.mp4 becomes persistentDataPath/intro.mp4.
        /// </summary>
        public static string GetFullPathFromFilename(string filename)
        {
            return Application.persistentDataPath + "/" + filename;
        }

       
        /// <summary>
        /// Error and Downloading also count as needing a download, so a topic that failed or was
        /// cut short is fetched again by the next DownloadVideos.
        /// </summary>
        public bool NeedToDownloadVideo()
        {
            return videoDownloadState != DownloadState.Downloaded;
        }

     
        /// <summary>
        /// FileNotFound counts as done: a subtitle the server answered with 404 is not requested
        /// again until something resets the state.
        /// </summary>
        public bool NeedToDownloadSubtitles()
        {
            return subtitleDownloadState != DownloadState.Downloaded 
                && subtitleDownloadState != DownloadState.FileNotFound;
        }
       
        public bool NeedToDownloadData()
        {
            return NeedToDownloadVideo() || NeedToDownloadSubtitles();
        }

      
        /// <summary>
        /// Resetting to Uninitialised makes NeedToDownloadSubtitles true again, even after an
        /// earlier 404.
        /// </summary>
        public void ForceSubtitleDownload()
        {
            subtitleDownloadState = DownloadState.Uninitialised;
        }

       
        /// <summary>
        /// Compares video URLs in order. Returns true only when both arrays have the same length
        /// and each index holds the same video_url, so two empty arrays match. The first pair that
        /// differs is logged.
        /// </summary>
        public bool CompareServerVideos(QD_MediaAsset[] serverMedia)
        {
            if (localMedia == null)
                return false;
            if (serverMedia.Length != localMedia.Length)
                return false;
            for (int count = 0; count < localMedia.Length; ++count)
            {
                if (localMedia[count].video_url != serverMedia[count].video_url)
                {
                    Debug.Log(localMedia[count].video_url + " != " + serverMedia[count].video_url);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same check as CompareServerVideos, applied to subtitles_url and without logging.
        /// </summary>
        public bool CompareServerSubtitle(QD_MediaAsset[] serverMedia)
        {
            if (localMedia == null)
                return false;
            if (serverMedia.Length != localMedia.Length)
                return false;
            for (int count = 0; count < localMedia.Length; ++count)
            {
                if (localMedia[count].subtitles_url != serverMedia[count].subtitles_url)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Holds all topic records, which are saved and loaded as one object through
    /// playerPrefsLoadSave.
    /// </summary>
    [Serializable]
    public class TopicAnimations : playerPrefsLoadSave
    {     
        public TopicAnimation[] topicAnimations = new TopicAnimation[0];        
    }

    /// <summary>
    /// Set by the first instance's Awake; GetDownloadProgress reads the totals through it.
    /// </summary>
    public static TopicVideoManagerMP4 Instance { get; private set; }

    /// <summary>
    /// Switched once, when the first instance wakes: imageToDisable is hidden and imageToEnable is
    /// shown; either one may be left unassigned.
    /// </summary>
    public GameObject imageToDisable;
    public GameObject imageToEnable;

    public TopicAnimations topicAnimationsData = new TopicAnimations();

    /// <summary>
    /// Steps through the topic records, moving forward before reading, so with three records
    /// successive calls return indices 1, 2, 0, 1.
    /// </summary>
    int DEBUG_videoTopicIndex = 0;
    public TopicAnimation DEBUG_GetNextTopic()
    {

        DEBUG_videoTopicIndex += 1;
        if (DEBUG_videoTopicIndex >= topicAnimationsData.topicAnimations.Length)
        {
            DEBUG_videoTopicIndex = 0;
        }
		
        return topicAnimationsData.topicAnimations [DEBUG_videoTopicIndex];
    }

    /// <summary>
    /// Any instance created after the first destroys its own GameObject at once and returns before
    /// touching the images or Instance. The first instance is kept across scene loads and remains
    /// the only manager.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        if (imageToDisable != null)
            imageToDisable.SetActive(false);

        if (imageToEnable != null)
            imageToEnable.SetActive(true);

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Restores records from the key TopicAnimationsData_bin. If that yields null, it falls back to
    /// the TopicAnimationsData key and parses that value as JSON. If parsing also gives null, an
    /// empty container is used. InitialiseDataFromQuizData then compares against whatever this
    /// loaded.
    /// </summary>
    public void LoadVideoData()
    {
        topicAnimationsData = playerPrefsLoadSave.Load<TopicAnimations>("TopicAnimationsData_bin", true);
        if (topicAnimationsData == null)
        {
            string json = playerPrefsLoadSave.Load<string>("TopicAnimationsData", false);
            if (json != null)
                Debug.Log(json);

            topicAnimationsData = JsonUtility.FromJson<TopicAnimations>(json);
            if (topicAnimationsData == null)
            {
                Debug.Log("Failed to convert json - topicAnimationsData is null");
                topicAnimationsData = new TopicAnimations();
            }
        }
    }

    /// <summary>
    /// Writes only the _bin key, so later loads take the first branch of LoadVideoData. Nothing is
    /// saved while GeneralData.DontAccessInternet() returns true.
    /// </summary>
    public void SaveVideoData()
    {
        if (GeneralData.DontAccessInternet())
            return;
      	
        playerPrefsLoadSave.Save<TopicAnimations>("TopicAnimationsData_bin", topicAnimationsData, true);
    }

    /// <summary>
    /// Saves the states and file names reached so far each time the app pauses; resuming does
    /// nothing here.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            SaveVideoData();
    }
	
    void OnDestroy()
    {
    }


    /// <summary>
    /// True when every recorded subtitle file exists, which includes the case where none are
    /// recorded.
    /// </summary>
    public bool SubtitleFilesExist(TopicAnimation topicToCheck)
    {
        foreach (string filename in topicToCheck.localFilenamesSubtitles)
        {
            string fullPath = TopicAnimation.GetFullPathFromFilename(filename);
            if (File.Exists(fullPath) == false)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Checks only that the files exist; VideoFilesExistAndCorrectSize also checks their sizes.
    /// </summary>
    public bool VideoFilesExist(TopicAnimation topicToCheck)
    {
        foreach (string filename in topicToCheck.localFilenames)
        {
            string fullPath = TopicAnimation.GetFullPathFromFilename(filename);
            if (File.Exists(fullPath) == false)
            {
                Debug.Log("Local file " + filename + " does NOT Exits!!!!");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Pairs local files with server assets by index. Each file must exist and, where the server
    /// gives a nonzero video_url_length, must be exactly that many bytes. Server entries beyond the
    /// local names are not checked, and an empty name list passes.
    /// </summary>
    public bool VideoFilesExistAndCorrectSize(TopicAnimation topicToCheck, QD_MediaAsset[] serverMedia)
    {
        if (serverMedia.Length < topicToCheck.localFilenames.Length)
        {
            Debug.LogWarning("serverMedia length does not match topicToCheck.localFilenames Length " + serverMedia.Length + " and " + topicToCheck.localFilenames.Length);
            return false;
        }

        int count = 0;
        foreach (string filename in topicToCheck.localFilenames)
        {
            string fullPath = TopicAnimation.GetFullPathFromFilename(filename);
            if (File.Exists(fullPath) == false)
            {
                Debug.Log("Local file " + fullPath + " does NOT Exits!!!!");
                return false;
            }

            // A length of 0 means the server gave no size, so only the file's existence is
            // checked.
            if (serverMedia[count].video_url_length == 0)
            {
                Debug.LogWarning("serverMedia[count].video_url_length == 0, ignoring length check for " + serverMedia[count].video_url);
            }
            else
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fullPath);
                if (fi.Length != serverMedia[count].video_url_length)
                {
                    Debug.Log("fi.Length (" + fi.Length + ") != serverMedia[count].video_url_length (" + serverMedia[count].video_url_length +")");
                    return false;
                }
            }
            ++count;
        }

        return true;
    }

    /// <summary>
    /// Resets both states to Uninitialised and deletes every recorded video and subtitle file. If
    /// one file fails, the error is logged and the remaining files are still tried. The arrays of
    /// file names are kept.
    /// </summary>
    public void DeleteLocalFilesForTopic(TopicAnimation topicToDelete)
    {
        topicToDelete.videoDownloadState = DownloadState.Uninitialised;
        foreach (string filename in topicToDelete.localFilenames)
        {
            try
            {
                File.Delete(TopicAnimation.GetFullPathFromFilename(filename));
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        topicToDelete.subtitleDownloadState = DownloadState.Uninitialised;
        foreach (string filename in topicToDelete.localFilenamesSubtitles)
        {
            try
            {
                File.Delete(TopicAnimation.GetFullPathFromFilename(filename));
            }
            catch(System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Deletes every file whose extension is exactly .mp4 (a case-sensitive match, top level of
    /// persistentDataPath only), whether or not a record names it. It then resets the video state
    /// of each quiz topic's record.
    /// </summary>
    public void DeleteLocal_VideoFiles()
    {
        //Delete ALL Files called .mp4
        var videoFiles = System.IO.Directory.GetFiles(Application.persistentDataPath);
        foreach (string filePath in videoFiles)
        {
            string ext = System.IO.Path.GetExtension(filePath);
            Debug.Log("filename : "+ filePath + " Ext:"  +ext);
            if (ext == ".mp4")
            {
                //Delete file
                File.Delete(filePath);
            }
        }

        // Expects at least as many records as quiz topics, which InitialiseDataFromQuizData sets
        // up.
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
        {
            DeleteLocal_Video_FilesForTopic(topicAnimationsData.topicAnimations[count]);
        }
    }
    /// <summary>
    /// Resets the subtitle state and deletes the recorded subtitle files of each quiz topic; files
    /// that no record names are left in place.
    /// </summary>
    public void DeleteLocal_Subtitles()
    {
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
        {
            DeleteLocal_Subtitle_FilesForTopic(topicAnimationsData.topicAnimations[count]);
        }
    }
    /// <summary>
    /// Skips missing files and logs exceptions rather than throwing them, so callers can loop over
    /// many names.
    /// </summary>
    public void DeleteLocalFile(string localFilename)
    {
        try
        {
		    string path = TopicAnimation.GetFullPathFromFilename(localFilename);
		    if (File.Exists(path))
                File.Delete(path);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Marks the topic's videos as needing a download again and deletes its recorded video files;
    /// the list of names itself is kept.
    /// </summary>
    public void DeleteLocal_Video_FilesForTopic(TopicAnimation topicToDelete)
    {        
        topicToDelete.videoDownloadState = DownloadState.Uninitialised;
        foreach (string filename in topicToDelete.localFilenames)
        {

		    DeleteLocalFile(filename);
        }
    }

    /// <summary>
    /// Marks the topic's subtitles as needing a download again and deletes their recorded files;
    /// the list of names is kept.
    /// </summary>
    public void DeleteLocal_Subtitle_FilesForTopic(TopicAnimation topicToDelete)
    {        
        topicToDelete.subtitleDownloadState = DownloadState.Uninitialised;
        foreach (string filename in topicToDelete.localFilenamesSubtitles)
        {

		    DeleteLocalFile(filename);
        }
    }

    /// <summary>
    /// Local names are only the last segment of the URL, so a URL ending in /media/intro.mp4 is
    /// stored as intro.mp4 and assets with the same URL share one file.
    /// </summary>
    public string URLtoLocalFilename(string url)
    {
        return Path.GetFileName(url);
    }

    /// <summary>
    /// Matches the current records in topicAnimationsData to the server's quiz topics, which must
    /// already be loaded. For each topic, the video names are rebuilt and the old files deleted
    /// when the count of names, the file sizes or the URLs no longer match. Subtitles are rebuilt
    /// when their URLs, count or files differ. localMedia is replaced last, because
    /// CompareServerVideos and CompareServerSubtitle must still compare against the previous
    /// assets.
    /// </summary>
    public void InitialiseDataFromQuizData()
    {
        if (GameDataJSON_Data.data.quiz.topic.Count == 0)
        {
            Debug.LogError("GameDataJSON_Data.data.quiz.topic.Count == 0 - Quiz data not loaded? App will crash!");
        }

        if (topicAnimationsData == null)
        {
            Debug.LogError("topicAnimationsData is null");
            topicAnimationsData = new TopicAnimations();
        }

        if (topicAnimationsData.topicAnimations == null)
        {
            Debug.LogError("topicAnimationsData.topicAnimations is null");
        }

        // When the counts differ, the whole array is replaced with new Uninitialised records, so
        // every topic will be downloaded again.
        if (topicAnimationsData.topicAnimations.Length != GameDataJSON_Data.data.quiz.topic.Count)
        {
            topicAnimationsData.topicAnimations = new TopicAnimation[GameDataJSON_Data.data.quiz.topic.Count];
            for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
            {
                topicAnimationsData.topicAnimations[count] = new TopicAnimation();
            }
        }

        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
        {
            // Example: a topic has two assets and both saved files exist, but one is shorter than
            // its video_url_length. notCorrectSize is then true, so both videos are deleted and
            // the topic is fetched again.
            int nameCount = GameDataJSON_Data.data.quiz.topic[count].mediaAssets.Length;

            bool notEnoughFiles = topicAnimationsData.topicAnimations[count].localFilenames.Length != nameCount;
            bool notCorrectSize = !VideoFilesExistAndCorrectSize(topicAnimationsData.topicAnimations[count], GameDataJSON_Data.data.quiz.topic[count].mediaAssets);
            // Compares against the localMedia saved earlier, which has not yet been replaced for
            // this topic.
            bool notCorrectVideo = !topicAnimationsData.topicAnimations[count].CompareServerVideos(GameDataJSON_Data.data.quiz.topic[count].mediaAssets);
            if (notCorrectVideo || notEnoughFiles || notCorrectSize)
            {
                Debug.Log("notCorrectVideo=" + notCorrectVideo + " notEnoughFiles=" + notEnoughFiles + " notCorrectSize=" + notCorrectSize);
                if(notEnoughFiles)
                    Debug.Log("topicAnimationsData.topicAnimations[count].localFilenames.Length != subarraylength " + topicAnimationsData.topicAnimations[count].localFilenames.Length + "," + nameCount);
                // Deletes the files under the old names and resets the video state to
                // Uninitialised, so DownloadVideos fetches this topic again.
                DeleteLocal_Video_FilesForTopic(topicAnimationsData.topicAnimations[count]);
                topicAnimationsData.topicAnimations[count].localFilenames = new string[nameCount];
                topicAnimationsData.topicAnimations[count].progress = new float[nameCount];
                for (int nameIndex = 0; nameIndex < nameCount; ++nameIndex)
                {
                    Debug.Log("Count = " + count + " nameCount =" + nameIndex);
                    string url = GameDataJSON_Data.data.quiz.topic[count].mediaAssets[nameIndex].video_url;
                    Debug.Log("URL = " + url);
                    string localFilename = URLtoLocalFilename(url);
                    // Removes any leftover file with the new name, because video fragments are
                    // later appended to it.
                    DeleteLocalFile(localFilename);
                    topicAnimationsData.topicAnimations[count].localFilenames[nameIndex] = localFilename;
                    topicAnimationsData.topicAnimations[count].progress[nameIndex] = 0;
                }
            }

            // Subtitles count as changed when their URLs or their count differ from the saved
            // record.
            bool subtitlesChanged = topicAnimationsData.topicAnimations[count].CompareServerSubtitle(GameDataJSON_Data.data.quiz.topic[count].mediaAssets) == false
                || topicAnimationsData.topicAnimations[count].localFilenamesSubtitles.Length != nameCount;
            if (subtitlesChanged
                || SubtitleFilesExist(topicAnimationsData.topicAnimations[count]) == false)
            {
                // A subtitle recorded as 404 is left alone while the server names the same ones.
                // Otherwise the missing file would fail SubtitleFilesExist and cause a refetch on
                // every launch.
                if (subtitlesChanged || topicAnimationsData.topicAnimations[count].subtitleDownloadState != DownloadState.FileNotFound)
                {
                    // Replaces the subtitle file names and state; progress is reset too, because
                    // the videos use the same per-asset array.
                    DeleteLocal_Subtitle_FilesForTopic(topicAnimationsData.topicAnimations[count]);
                    topicAnimationsData.topicAnimations[count].localFilenamesSubtitles = new string[nameCount];
                    if (topicAnimationsData.topicAnimations[count].progress.Length != nameCount)
                        topicAnimationsData.topicAnimations[count].progress = new float[nameCount];
                    for (int nameIndex = 0; nameIndex < nameCount; ++nameIndex)
                    {
                        Debug.Log("Count = " + count + " nameCount =" + nameIndex);
                        string url = GameDataJSON_Data.data.quiz.topic[count].mediaAssets[nameIndex].subtitles_url;
                        Debug.Log("URL = " + url);
                        string localFilename = URLtoLocalFilename(url);
                        DeleteLocalFile(localFilename);
                        topicAnimationsData.topicAnimations[count].localFilenamesSubtitles[nameIndex] = localFilename;
                        topicAnimationsData.topicAnimations[count].progress[nameIndex] = 0;
                    }
                }
            }

            // Stored only after both comparisons above, so the next call compares against this
            // server data.
            topicAnimationsData.topicAnimations[count].localMedia = GameDataJSON_Data.data.quiz.topic[count].mediaAssets;
        }
    }

    /// <summary>
    /// True when the same video_url appears at an earlier position. Topics are scanned in order,
    /// and within the current topic only assets before currentAssetIndex count. If topic 0 asset 1
    /// and topic 2 asset 0 share a URL, position (2,0) is a duplicate and (0,1) is not. The earlier
    /// asset's state is not checked; both share one local file name, so only the first one is
    /// fetched.
    /// </summary>
    bool IsDuplicate(int currentTopicIndex, int currentAssetIndex)
    {
        for (int count = 0; count <= currentTopicIndex; ++count)
        {
            if (topicAnimationsData.topicAnimations[count].localMedia.Length > 0)
            {
                for (int name = 0; name < topicAnimationsData.topicAnimations[count].localMedia.Length; ++name)
                {
                    if (count == currentTopicIndex && name >= currentAssetIndex)
                        return false;
                    if (topicAnimationsData.topicAnimations[count].localMedia[name].video_url == topicAnimationsData.topicAnimations[currentTopicIndex].localMedia[currentAssetIndex].video_url)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    //Returns the number of topics that still need video or subtitle data
    public int CalculateVideosToDownload()
    {
        // With GeneralData.bForceVideoLoad set, every record counts, which matches DownloadVideos
        // resetting all states in that case.
        if (GeneralData.bForceVideoLoad)
            return topicAnimationsData.topicAnimations.Length;
        int topicsToDownload = 0;
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
        {
            // A quiz topic that has no record yet also counts as one to download.
            if (topicAnimationsData.topicAnimations.Length <= count || topicAnimationsData.topicAnimations[count].NeedToDownloadData())
            {
                ++topicsToDownload;
            }
        }

        return topicsToDownload;
    }

    /// <summary>
    /// Starts the download coroutine unless one is already running. Needs
    /// InitialiseDataFromQuizData to have sized the records and filled localMedia and the file
    /// names. With GeneralData.bForceVideoLoad set, every quiz topic's states are reset first, so
    /// all topics are fetched again.
    /// </summary>
    public void DownloadVideos()
    {
        if (bCoroutineRunning)
            return;

        bCoroutineRunning = true;

        if (GeneralData.bForceVideoLoad)
        {
            for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; ++count)
            {
                topicAnimationsData.topicAnimations[count].videoDownloadState = DownloadState.Uninitialised;
                topicAnimationsData.topicAnimations[count].subtitleDownloadState = DownloadState.Uninitialised;
            }
        }
        downloadCoroutine = StartCoroutine(DownloadVideos_Async());
    }

    /// <summary>
    /// Number of topics from CalculateVideosToDownload, set at the start of each run.
    /// </summary>
    int numToDownload = 0;
    /// <summary>
    /// Increased by VideoPartDownloaded when a video request times out, fails or finishes
    /// streaming; the coroutine waits for it to change.
    /// </summary>
    int videoCallbackCount = 0;
    Coroutine downloadCoroutine;
    /// <summary>
    /// True from DownloadVideos until the coroutine has sent its last request, not until the
    /// responses arrive; AreAllDownloaded returns false during that time.
    /// </summary>
    bool bCoroutineRunning = false;
    /// <summary>
    /// Deadline for the current wait: 2.5 s after a video request is sent, then moved to 0.5 s
    /// after each VideoPartDownloaded callback.
    /// </summary>
    float timeoutTime = 0;
    /// <summary>
    /// Set when a wait runs out; later sends then pause only 0.5 s, until a callback clears it.
    /// </summary>
    bool bTimeout = false;
    /// <summary>
    /// Overall downloaded bytes and total length, both set by CalcDownloadedAmounts and read by
    /// GetDownloadProgress.
    /// </summary>
    public long downloadedAmount;
    public long downloadLength;
    /// <summary>
    /// Walks the quiz topics in order. Video requests are sent one at a time, each followed by a
    /// wait, while subtitle requests are all sent at once without waiting. Topics with no assets
    /// are marked Downloaded for both videos and subtitles.
    /// </summary>
    public IEnumerator DownloadVideos_Async()
    {
        numToDownload = CalculateVideosToDownload();

        bTimeout = false;
        for (int topicAnimationIndex = 0; topicAnimationIndex < (GameDataJSON_Data.data.quiz.topic.Count); ++topicAnimationIndex)
        {
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length > 0)
            {
                if (topicAnimationsData.topicAnimations[topicAnimationIndex].NeedToDownloadVideo())
                {
                    Debug.Log("DownloadVideos topic Index=" + topicAnimationIndex);
                    // Fetching a topic's videos again also fetches its subtitles again, even ones
                    // marked FileNotFound.
                    topicAnimationsData.topicAnimations[topicAnimationIndex].ForceSubtitleDownload();

                    topicAnimationsData.topicAnimations[topicAnimationIndex].progress = new float[topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length];
                    // Each asset that is no duplicate is fetched and counted; the topic is
                    // Downloaded at once only when every asset is a duplicate.
                    topicAnimationsData.topicAnimations[topicAnimationIndex].videosLeft = 0;
                    for (int nameCount = 0; nameCount < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length; ++nameCount)
                    {
                        if (IsDuplicate(topicAnimationIndex, nameCount) == false)
                            ++topicAnimationsData.topicAnimations[topicAnimationIndex].videosLeft;
                    }
                    // If every asset is a duplicate, the topic is marked Downloaded without any
                    // request.
                    topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = topicAnimationsData.topicAnimations[topicAnimationIndex].videosLeft == 0 ? DownloadState.Downloaded : DownloadState.Downloading;

                    for (int countName = 0; countName < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length; ++countName)
                    {
                        // Once a callback has marked this topic Error, its remaining assets are
                        // not requested in this run.
                        if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Downloading && IsDuplicate(topicAnimationIndex, countName) == false)
                        {
                            // Copy of the counter, so the wait below ends when any video callback
                            // increases it.
                            int nCurrentCallbackCount = videoCallbackCount;
                            timeoutTime = Time.time + 2.5f;

                            // Create the Request object.         
                            HTTPRequest request = new HTTPRequest(new Uri(topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[countName].video_url), VideoPartDownloaded);
                            Debug.Log("Downloading video from " + topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[countName].video_url);
                            topicAnimationsData.topicAnimations[topicAnimationIndex].progress[countName] = 0;
                            topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloading;
                            // The fragments are appended, so a file left by an earlier download goes first.
                            DeleteLocalFile(topicAnimationsData.topicAnimations[topicAnimationIndex].localFilenames[countName]);

                            // The tag tells the callbacks which record and which asset the
                            // response belongs to.
                            request.Tag = new downloadVideoData(topicAnimationIndex, countName);

                            request.OnProgress = VideoPartDownloadedProgress;

                            // Streaming hands the body to VideoPartDownloaded in fragments as it
                            // arrives, rather than holding the whole video in memory.
                            request.UseStreaming = true;
                            request.EnableTimoutForStreaming = true;

                            // How big chunks we would like to receive. In this case its 512 kilobytes.
                            request.StreamFragmentSize = 512 * 1024;
                            request.DisableCache = true; // already saving to a file, so turn off caching

                            // Start processing the request
                            request.Send();

                            // Each fragment callback moves timeoutTime 0.5 s ahead, so a video
                            // that keeps streaming holds this wait until it ends. Example: the
                            // first fragment arrives 1 s after sending, then one every 0.3 s; the
                            // wait ends when the final callback increases videoCallbackCount. If
                            // nothing arrives for 2.5 s, the loop moves on.
                            if(bTimeout)
                                yield return new WaitForSeconds(0.5f);
                            else
                                yield return new WaitUntil(() => nCurrentCallbackCount != videoCallbackCount|| Time.time > timeoutTime);


                            // A timeout only switches later waits to the fixed 0.5 s pause; the
                            // request is not cancelled here.
                            if (Time.time > timeoutTime)
                            {
                                Debug.Log("Timeout !!!!! videoCallbackCount = " + videoCallbackCount);
                                bTimeout = true;
                            }
                            else
                            {

                                Debug.Log("videoCallbackCount = " + videoCallbackCount);
                            }
                        }
                    }
                }

                // Checked even right after the videos were sent, because ForceSubtitleDownload has
                // just made the subtitles needed.
                if (topicAnimationsData.topicAnimations[topicAnimationIndex].NeedToDownloadSubtitles())
                {
                    Debug.Log("DownloadSubtitles Index=" + topicAnimationIndex);
                    // The topic keeps one subtitle state for all its assets, and each response
                    // overwrites it, so the last response to arrive sets the final state. Example:
                    // asset 0 answers 200, then asset 1 answers 404, which leaves FileNotFound.
                    topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState = DownloadState.Uninitialised;
                    for (int nameCount = 0; nameCount < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length; ++nameCount)
                    {
                        // Create the Request object.
                        HTTPRequest request = new HTTPRequest(new Uri(topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[nameCount].subtitles_url), VideoSubtitlesDownloaded);
                        Debug.Log("Download subtitles at " + topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[nameCount].subtitles_url);

                        request.Tag = new downloadVideoData(topicAnimationIndex, nameCount);

                        request.DisableCache = true; // already saving to a file, so turn off caching

                        // Not waited for: responses reach VideoSubtitlesDownloaded, possibly after
                        // the coroutine has ended.
                        request.Send();
                    }
                }
            }
            else
            {
                // A topic without assets has nothing to fetch, so both states go straight to
                // Downloaded.
                topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState = DownloadState.Downloaded;
                topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloaded;
            }
        }

        // Cleared once every request has been sent, while responses may still be on their way.
        bCoroutineRunning = false;
    }

    /// <summary>
    /// Writes one subtitle response as text to the asset's subtitle file and sets the topic's
    /// subtitle state from the outcome.
    /// </summary>
    public void VideoSubtitlesDownloaded(HTTPRequest request, HTTPResponse response)
    {
        downloadVideoData thedata = request.Tag as downloadVideoData;
        Debug.Log("VideoSubtitlesDownloaded request.State = " + request.State);
        if (response != null)
            Debug.Log("response.StatusCode = " + response.StatusCode);

        switch (request.State)              
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // BestHTTP reports Finished for any HTTP status. A 404 means no subtitles; any
                // other error status is an error.
                if (response.StatusCode == 404)
                { 
                    //File not found, NOT an error
                    topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].subtitleDownloadState = DownloadState.FileNotFound;
                }
                else if (response.IsSuccess)
                {

                    // CreateText replaces any earlier file, and the whole body is written in one
                    // call.
                    System.IO.StreamWriter writer = File.CreateText(topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].LocalFullPathSubtitles(thedata.countName));
                    writer.Write(response.DataAsText);
                    writer.Dispose();
                    topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].subtitleDownloadState = DownloadState.Downloaded;
                }
                else
                {
                    lastError = "An Error occured (Code:" + response.StatusCode + ")";
                    topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].subtitleDownloadState = DownloadState.Error;
                }
                break;

            // Timeouts mark the topic Error, so DownloadError_DownloadingVideos reports it and a
            // later run tries again.
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                // The server is not responding in a timely manner.
                if(thedata != null)
                    topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].subtitleDownloadState = DownloadState.Error;
                lastError = "The connecton timed out.  You may have a poor quality internet connection.  Please try again.";
                    break;

                // Any other error.
                default:
                    if (request.Exception != null)
                        lastError = request.Exception.Message;
                    else
                        lastError = "An Error occured (" + request.State.ToString() + ")";

                    topicAnimationsData.topicAnimations[thedata.topicAnimationIndex].subtitleDownloadState = DownloadState.Error;
                    break;
        }
    }



    /// <summary>
    /// Stores this request's fraction for its asset, and this request's byte counts for the whole
    /// topic, then recomputes the overall totals. For example, 5 MB of 20 MB gives a progress of
    /// 0.25.
    /// </summary>
    public void VideoPartDownloadedProgress(HTTPRequest originalRequest, long downloaded, long downloadLength)
    {

        downloadVideoData data = originalRequest.Tag as downloadVideoData;
        float prog = (float)downloaded / (float)downloadLength;

        topicAnimationsData.topicAnimations[data.topicAnimationIndex].progress[data.countName] = prog;
        topicAnimationsData.topicAnimations[data.topicAnimationIndex].downloadedBytes = downloaded;
        topicAnimationsData.topicAnimations[data.topicAnimationIndex].downloadedLength = downloadLength;


        CalcDownloadedAmounts();
    }

    /// <summary>
    /// The total uses the server's length for the first asset only, falling back to the reported
    /// length when that is 0 or the topic has no asset. For example, assets of 30 MB and 20 MB in
    /// one topic still add 30 MB to the total.
    /// </summary>
    void CalcDownloadedAmounts()
    {
        // The totals are rebuilt from the per-topic values on every call, so repeated progress
        // callbacks never add the same bytes twice.
        downloadedAmount = 0;
        downloadLength = 0;
        for (int topicAnimationIndex = 0; topicAnimationIndex < (GameDataJSON_Data.data.quiz.topic.Count); ++topicAnimationIndex)
        {
            // downloadedBytes holds only the count from the topic's last reporting request.
            downloadedAmount += (topicAnimationsData.topicAnimations[topicAnimationIndex].downloadedBytes);
            if (GameDataJSON_Data.data.quiz.topic[topicAnimationIndex].mediaAssets.Length > 0 && GameDataJSON_Data.data.quiz.topic[topicAnimationIndex].mediaAssets[0].video_url_length != 0)
            {
                downloadLength += (GameDataJSON_Data.data.quiz.topic[topicAnimationIndex].mediaAssets[0].video_url_length);
            }
            else
                downloadLength += topicAnimationsData.topicAnimations[topicAnimationIndex].downloadedLength;
        }
    }
    /// <summary>
    /// Reads the singleton's totals, so calling it on any reference gives the same answer; for
    /// example, 12 MB of 48 MB gives 0.25.
    /// </summary>
    public float GetDownloadProgress()
    {
        return (float)Instance.downloadedAmount / (float)Instance.downloadLength;
    }

    /// <summary>
    /// The most recent message set by a video or subtitle callback; empty until the first failure.
    /// </summary>
    public string GetLastError()
    {
        return lastError;
    }
    /// <summary>
    /// Called by BestHTTP for each streamed batch (Processing), at the end (Finished) and on
    /// failure. Each call first moves timeoutTime 0.5 s ahead and clears bTimeout, which keeps the
    /// coroutine waiting while data is still arriving.
    /// </summary>
    public void VideoPartDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        timeoutTime = Time.time + 0.5f;
        bTimeout = false;

        downloadVideoData data = null;
        if (req == null)
        {
            Debug.Log("VideoPartDownloaded, req==null");
            return;
        }
        data = req.Tag as downloadVideoData;

        if (resp != null)
        {
            Debug.Log("VideoPartDownloaded - state is " + req.State + " code is " + resp.StatusCode);
        }
        else
            Debug.Log("VideoPartDownloaded - state is " + req.State + " code is null");
        // The counter goes up on timeouts, on other failures and when streaming ends, but not for
        // batches in between, so the coroutine waits for each video to end.
        switch (req.State)
        {            
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if(data != null)
                    topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                lastError = "The connecton timed out.  You may have a poor quality internet connection.  Please try again.";
                videoCallbackCount++;
                break;
            default:
                if (req.Exception != null && req.Exception.Message != string.Empty)
                {
                    lastError = req.Exception.Message;
                    if (resp != null)
                        lastError += " (Code:"+ resp.StatusCode+")";
                }
                else
                    lastError = "An Error occured (" + req.ToString() + ")";
                Debug.Log(lastError);

                if(data != null)
                    topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                videoCallbackCount++;
                break;
            case HTTPRequestStates.Processing:
            case HTTPRequestStates.Finished:
                // Fragments are written only for success statuses, so an error response body is
                // not appended to the video file.
                List<byte[]> fragments = resp.GetStreamedFragments();
                if (fragments != null && resp.IsSuccess)
                {
                    // Write out the fragments to the disk.
                    try
                    {
                        // Append mode builds the file across callbacks. Any existing file is
                        // deleted before the request is sent.
                        using (FileStream fs = new FileStream(TopicAnimation.GetFullPathFromFilename(topicAnimationsData.topicAnimations[data.topicAnimationIndex].localFilenames[data.countName]), FileMode.Append))
                        {
                            foreach (var frag in fragments)
                            {
                                if (frag != null)
                                {
                                    fs.Write(frag, 0, frag.Length);
                                }
                            }

                            fs.Flush();
                            fs.Close();
                            fs.Dispose();
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A failed write marks the topic Error, but the callback carries on so the
                        // end of streaming is still counted.
                        Debug.LogError(e.Message);
                        topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                    }
                }

                if (resp.IsStreamingFinished)
                {
                    // An error status is no video; the topic is Downloaded when its last video
                    // ends and none failed.
                    if (resp.IsSuccess == false)
                    {
                        lastError = "An Error occured (Code:" + resp.StatusCode + ")";
                        topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                    }
                    else if (--topicAnimationsData.topicAnimations[data.topicAnimationIndex].videosLeft == 0 && topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState == DownloadState.Downloading)
                        topicAnimationsData.topicAnimations[data.topicAnimationIndex].videoDownloadState = DownloadState.Downloaded;
                    videoCallbackCount++;
                }
                break;
        }
    }

    /// <summary>
    /// Requires the videos to be Downloaded and the subtitles done: a subtitle left at FileNotFound
    /// counts as none, as NeedToDownloadSubtitles says.
    /// </summary>
    public bool AreAllDownloaded()
    {
        // No topic counts as complete while the coroutine is still sending requests.
        if(bCoroutineRunning)
            return false;
        for (int topicAnimationIndex = 0; topicAnimationIndex < (GameDataJSON_Data.data.quiz.topic.Count); ++topicAnimationIndex)
        {
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.Downloaded)
                return false;
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].NeedToDownloadSubtitles())
                return false;
        }

        return true;
    }

    /// <summary>
    /// True if any quiz topic's video or subtitle state is Error. The state stays Error until a
    /// reset or a new run changes it, and NeedToDownloadVideo treats Error as needing a download,
    /// so a later DownloadVideos tries again.
    /// </summary>
    public bool DownloadError_DownloadingVideos()
    {
        for (int topicAnimationIndex = 0; topicAnimationIndex < (GameDataJSON_Data.data.quiz.topic.Count); ++topicAnimationIndex)
        {
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Error
                || topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState == DownloadState.Error)
                return true;

        }
        return false;
    }

    /// <summary>
    /// Downloaded has the value 0 and so is this enum's default value; the record fields start at
    /// Uninitialised through explicit initializers.
    /// </summary>
    public enum DownloadState
    {
        Downloaded, Downloading, Error, FileNotFound,Uninitialised
    }

    string lastError = string.Empty;

    /// <summary>
    /// Request tag that pairs a topic index with an asset index (countName); the callbacks use it
    /// to find the record, the progress slot and the file name.
    /// </summary>
    public class downloadVideoData
    {
        public int topicAnimationIndex;
        public int countName;

        public downloadVideoData(int topicAnimationIndex,int countName)
        {
            this.topicAnimationIndex = topicAnimationIndex;
            this.countName = countName;
        }
    }



}
