using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene behind a loading screen that lives across scenes with its own camera, and
/// remembers the name of the level last asked for.
/// </summary>
public class LoadingSceneManager : MonoBehaviour
{
    private static LoadingSceneManager _instance;
    private static string _currentLevelName = "";

    public Camera LoadingCam;

    public static LoadingSceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LoadingSceneManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LoadingSceneManager>();
                _instance.LoadingCam = go.AddComponent<Camera>();
                _instance.LoadingCam.enabled = false;
            }
            return _instance;
        }
    }

    public static string CurrentLevelName
    {
        get { return _currentLevelName; }
    }

    public static void StartLoadingLevel(string levelName)
    {
        Debug.Log("[LoadingSceneManager] Loading " + levelName);
        _currentLevelName = levelName;
        InGameScene.ExitInGameScene();
        Instance.StartCoroutine(Instance.LoadLevel(levelName));
    }

    private IEnumerator LoadLevel(string levelName)
    {
        LoadingCam.enabled = true;
        yield return Application.LoadLevelAsync(levelName);
        LoadingCam.enabled = false;
    }
}
