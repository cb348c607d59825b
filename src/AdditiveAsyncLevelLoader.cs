/*
 * Loads one scene on top of the open ones, later unloads it, and reports each finished step to
 * GameInstance. LoadEnvironment or UnloadEnvironment starts an async operation and sets the state.
 * Update polls that operation every frame until it is done, then calls the matching GameInstance
 * handler and returns to Ready. The scene name is kept between the calls, so an unload targets the
 * most recently loaded scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AdditiveAsyncLevelLoader : MonoBehaviour {

    [SerializeField] private Text _LoadingPercent;

    private AsyncOperation _AsyncOperation;

    private float _TimeToLoad;

    /// <summary>
    /// Update reads _AsyncOperation only while Loading or Unloading, so Ready means no operation is
    /// being watched.
    /// </summary>
    private State _State = State.Ready;
    private enum State {
        Ready = 0,
        Loading = 1,
        Unloading = 2
    }

    private string _LoadedLevel = string.Empty;

    private void Start () {
        
	}
    /*
     * Loads an environment by the name that is passed in.
     */
    public void LoadEnvironment(string inEnvironmentToLoad) {
        _LoadedLevel = inEnvironmentToLoad;
		Debug.Log ("Starting to load Environment:" + _LoadedLevel);

        _AsyncOperation = SceneManager.LoadSceneAsync(_LoadedLevel, LoadSceneMode.Additive);
        //Causes the scene to show before it's done loading all of its assets.
        _AsyncOperation.allowSceneActivation = true;
        // The state is set after the operation starts, so Update's first check already has an
        // operation to poll.
        _State = State.Loading;
    }

    /*
     * Unloads the environment, removing it from the current world. 
     */
    public void UnloadEnvironment() {

        _AsyncOperation = SceneManager.UnloadSceneAsync(_LoadedLevel);
        _State = State.Unloading;
    }

    private void Update() {
        if (_State == State.Loading) {
            if (_AsyncOperation.isDone) {
                GameInstance.Instance.HandleEnvironmentLoaded(_LoadedLevel);
                _State = State.Ready;
            }
        } else if (_State == State.Unloading) {
            if (_AsyncOperation.isDone) {
                if (GameInstance.Instance.HandleEnvironmentUnloaded != null) {
                    GameInstance.Instance.HandleEnvironmentUnloaded(_LoadedLevel);
                }
                // The name is cleared only after the unload handler has been given it.
                _LoadedLevel = null;
                _State = State.Ready;
            }
        }
    }
}
