/*
 * Drives the loading screen. It starts an animation and fading-in audio, and after five seconds it
 * re-applies a stored ad-removal purchase. After three seconds it loads the home page scene in the
 * background, raising OnLoadStart, OnLoading and OnLoadEnd at those stages.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
public class MSceneLoadding1: MSenceManager {
    public event System.Action OnLoadStart;
    public event System.Action OnLoading;
    public event System.Action OnLoadEnd;
    public event System.Action OnRemoved;
    protected override void init()
    {
        MDelayAction action = this.gameObject.AddComponent<MDelayAction>();

        _finishNode._bat_2.state.SetAnimation(0, "9", false);


        _finishNode._bat_2.timeScale = 1;
        action._overCallFunc = delegate ()
        {
            // A stored value of 1 under this key marks ads as removed by purchase; any other
            // value, including the default 0, leaves the plugin unchanged.
            if (PlayerPrefs.GetInt("allUnLocked_1", 0) == 1)
            {
                PluginManager.Instance.IsAdRemovedByIAP = true;
            }
        };
        action._duringTime = 5;
        action.setAutoDestory(true);
        action.runAction();
        Info._streamPath = FileUtil.streamingAssetPath + "/Raw/";
        _audioPlayer.GetComponent<AudioController>().graduallyPlay();
        _finishNode._menghei.localScale = Vector3.zero;
        if (OnLoadStart != null)
        {
            OnLoadStart();
        }
        StartCoroutine(LoadScene());
    }
    public IEnumerator LoadScene()
    {
        yield return new WaitForSeconds(3f);
        if (OnLoading != null)
        {
            OnLoading();
        }
        // Activation is held back while the scene loads. Unity stops progress at 0.9 until
        // activation is allowed, so waiting for 0.88, checked every half second, detects a
        // finished load.
        AsyncOperation ao = SceneManager.LoadSceneAsync("homePage");
        ao.allowSceneActivation = false;
        while (ao.progress < 0.88)
        {
            yield return new WaitForSeconds(0.5f);
        }
        // The scene then switches, and isDone is polled every 0.1 seconds.
        ao.allowSceneActivation = true;
        while (!ao.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("Complete!");
        if (OnLoadEnd != null)
        {
            OnLoadEnd();
        }

    }

    protected override void dragStartCallfunc(int index)
    {

    }
    protected override void dragCallfunc(int index)
    {

    }
    protected override void desToryCallfunc(int index)
    {

    }
    protected override void boardCallfunc(int index)
    {

    }

    protected override void boardcloseCallfunc(int index)
    {

    }
}
