/*
 * Starts loading a scene by build index as soon as this component wakes, after initializing
 * DOTween and keeping the screen awake, then makes that scene active once loading finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UILoadScenceHelper : MonoBehaviour
{

    [SerializeField]
    private int sceneIndex = 1;

    [SerializeField]
    private LoadSceneMode loadMode = LoadSceneMode.Single;

    [Range(0, 1), SerializeField]
    private float loadingScale = 0.75f;

    private void Awake()
    {
        TimeUtils.LogTime(true, "AwakeSplashScreen");
        DG.Tweening.DOTween.Init();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(LoadGameSceneAsync());
    }

    private System.Collections.IEnumerator LoadGameSceneAsync()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneIndex, loadMode);   //load scene in next scope

        // A null operation means nothing is loading, so the coroutine stops instead of waiting.
        if (async == null)
        {
            Debug.LogError("LoadGameSceneAsync: NULL");
            yield break;
        }

        async.allowSceneActivation = true;

        float currentPct = (loadingScale * async.progress) / (loadingScale);

        while (async.progress < loadingScale)
        {

            // Example: with loadingScale 0.75 and progress 0.5 this gives 50; the loop ends once
            // progress reaches 0.75.
            currentPct = Mathf.FloorToInt(100 * ((loadingScale * async.progress) / (loadingScale)));
            yield return null;
        }
        float perc = loadingScale;
        while (!async.isDone)
        {
            // Each frame perc moves a fraction 1 - loadingScale toward 1: from 0.75 with t 0.25 it
            // becomes 0.8125, then about 0.859.
            perc = Mathf.Lerp(perc, 1, 1 - loadingScale);
            yield return null;
        }
        TimeUtils.LogTime(false, "LoadMainScreenDone");
        // In Additive mode the loaded scene does not become active by itself, so it is made active
        // here.
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(sceneIndex));
    }

}
