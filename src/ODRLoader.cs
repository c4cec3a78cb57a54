/*
 * Boot screen that shows a launch image, switches to a download view after one second and drives
 * ResourcesLoader's bundle download. Update polls the loader each frame, updating the progress
 * bar, showing an error popup with a retry button, or loading Intro on success. It survives scene
 * loads, and HideAllCameras removes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ODRLoader : MonoBehaviour
{
    [SerializeField] private UIProgressBar progressBar;
    [SerializeField] private GameObject     errorRoot;
    [SerializeField] private UILabel        msgTxt;
    [SerializeField] private UIButton       retryBtn;
    [SerializeField] GameObject downloadingScreen;
    [SerializeField] GameObject launchImageScreen;
    [SerializeField] UILabel noInternetLabel;


    /// <summary>
    /// Set once Intro starts loading, making Update a no-op from then on.
    /// </summary>
    private bool disableUpdate = false;

    
    
    public void HideAllCameras()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(false);

        DestroyImmediate(this.gameObject);
        
    }
    
    private void Awake()
    {
        if ( disableUpdate ) 
            return;
        
        _instance = this;

        DontDestroyOnLoad(gameObject);

        noInternetLabel.enabled = false;
        ShowLaunchImage();
        // start the coroutine
        StartCoroutine(ShowLoadingScreenAfterTimeOut(1.0f));
    }

    private void OnDestroy()
    {
        _instance = null;
    }


    /// <summary>
    /// StopAllCoroutines on success cancels this switch if it has not fired yet.
    /// </summary>
    IEnumerator ShowLoadingScreenAfterTimeOut(float timeOut)
    {
        // wait for n seconds
        yield return new WaitForSeconds(timeOut);
        ShowDownloadingScreen();
    }

    private void Start() {
        if ( disableUpdate ) 
            return;
        
        retryBtn.AddOnClick(new EventDelegate(OnRetryClick));
        errorRoot.SetActive(false);
        ResourcesLoader.instance.StartLoadingResourcesBundle();
    }

    private void Update() {
        if ( disableUpdate ) 
            return;
        // The no-internet label follows reachability every frame, even while the error popup is
        // open.
        noInternetLabel.enabled = Application.internetReachability == NetworkReachability.NotReachable;

        // While the popup is open, polling pauses; retrying restarts the download and closes it.
        // On finish, FinishLoadingResourcesBundle runs before ErrorString is checked.
        if (!errorRoot.activeSelf) {
            if (ResourcesLoader.instance.IsLoadingFinished) {
                ResourcesLoader.instance.FinishLoadingResourcesBundle();
                if (ResourcesLoader.instance.ErrorString != null) {
                    ShowErrorPopup(ResourcesLoader.instance.ErrorString);
                }
                else {
                    StopAllCoroutines();
                    SetProgress(1);
                    SceneManager.LoadScene("Intro");
                    disableUpdate = true;
                }
            }
            else if (ResourcesLoader.instance.ErrorString != null) {
                ShowErrorPopup(ResourcesLoader.instance.ErrorString);
            }
            else {
                SetProgress(ResourcesLoader.instance.LoadingProgress);
            }
        }
    }

    void ShowLaunchImage()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(true);
    }

    void ShowDownloadingScreen()
    {
        downloadingScreen.SetActive(true);
        launchImageScreen.SetActive(false);
    }

    void SetProgress(float value01) {
        progressBar.value = value01;
    }

    void ShowErrorPopup(string msg) {
        ShowDownloadingScreen();
        errorRoot.SetActive(true);
        msgTxt.text = msg;
    }

    /// <summary>
    /// The popup closes only after loading restarts, so the next Update polls the new attempt.
    /// </summary>
    void OnRetryClick() {
        ResourcesLoader.instance.StartLoadingResourcesBundle();
        errorRoot.SetActive(false);

    }


    private static ODRLoader _instance = null;

    public static ODRLoader instance
    {
        get { return _instance; }
    }
}
