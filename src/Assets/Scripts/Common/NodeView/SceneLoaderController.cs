/*
 * Keeps a stack of Unity scenes: pushScene loads a scene asynchronously and popScene unloads the
 * topmost loaded one. The SceneManager callbacks hooked in the constructor keep the active scene
 * pointing at the top of that stack. A scene is made active as soon as it finishes loading, and
 * after an unload the highest remaining loaded scene takes over. Listeners hear of both through
 * the two events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class SceneLoaderController {

	public delegate void SceneDelegate(Scene scene);
	public event SceneDelegate OnSceneLoadedEvent;
	public event SceneDelegate OnSceneUnloadedEvent;

	protected List<string> pIgnoredObjectScene{ get; set; }

	// data 
	private Scene currentScene() {
		return SceneManager.GetActiveScene ();
	}

	/// <summary>
	/// Walks the scene list from the highest index down and returns the first scene that has
	/// finished loading, so a scene still loading is skipped; with one scene, or none loaded, it
	/// falls back to the active scene.
	/// </summary>
	private Scene lastScene() {
		int count = SceneManager.sceneCount;
		if (count <= 1) return currentScene ();
		for (int i = count - 1; i >= 0; i--) {
			Scene scene = SceneManager.GetSceneAt (i);
			if (scene.isLoaded == false)
				continue;
			return scene;
		}
		return currentScene ();
	}

	////////////////////////////////
	/// PUBLIC METHODS
	public SceneLoaderController()
	{	
		// Each instance adds its own handlers to these static SceneManager events, so every event
		// reaches every controller created.
		SceneManager.sceneLoaded += (Scene scene, LoadSceneMode loadSceneMode) => {
			onSceneLoaded (scene);
		};
		SceneManager.sceneUnloaded += scene => {
			onSceneUnloaded(scene);
		};
		SceneManager.activeSceneChanged += (Scene sceneA, Scene sceneB) => {
			onCurrentChanged(sceneA, sceneB);
		};

		pIgnoredObjectScene = new List<string> (2);
		pIgnoredObjectScene.Add ("Camera 2D");
		pIgnoredObjectScene.Add ("EventSystem");
	}

	/// <summary>
	/// Additive mode stacks the new scene over the open ones, while Single closes them all; the
	/// load completes later, when onSceneLoaded makes the new scene active.
	/// </summary>
	public void pushScene(string sceneToShow, bool additive = true, bool hidePreviousScene = true) {
		if (additive) {
			SceneManager.LoadSceneAsync (sceneToShow, LoadSceneMode.Additive);
		} else {
			SceneManager.LoadSceneAsync (sceneToShow, LoadSceneMode.Single);
		}
	}

	/// <summary>
	/// True only when more than one scene is open and one of them has the main game scene name, so
	/// the main game scene alone does not count as an overlay.
	/// </summary>
	public bool gameSceneHasOverlay {
		get {
			int count = SceneManager.sceneCount;
			if (count <= 1)
				return false;
			for (int i = 0; i < count; ++i) {
				Scene scene = SceneManager.GetSceneAt (i);
				if (scene.name == SharedData.sceneNameMainGameScene)
					return true;
			}
			return false;
		}
	}

	public bool visibleSceneIsAlert {
		get {
			Scene last = lastScene();
			return (last.name == SharedData.sceneNameGUIMsBoxScene);
		}
	}

	public AsyncOperation popScene() {
		// Once Unity reports this unload, onSceneUnloaded activates the next loaded scene below
		// it.
		Scene last = lastScene ();
		return SceneManager.UnloadSceneAsync(last);
	}

	public AsyncOperation popScene(Scene scene) {
		return SceneManager.UnloadSceneAsync(scene);
	}

	public bool contains(Scene scene) {
		// Matches by name only; a lookup that yields the default Scene value counts as absent.
		return SceneManager.GetSceneByName(scene.name) != default(Scene);
	}

	////////////////////////////////
	/// PROTECTED METHODS
	protected void onSceneLoaded(Scene scene) {
		// The scene becomes active before listeners are told, so handlers of the event already see
		// it as the active scene.
		SceneManager.SetActiveScene (scene);
		if (OnSceneLoadedEvent != null)
			OnSceneLoadedEvent (scene);
	}


	/// <summary>
	/// Raises the scene unloaded event.
	/// </summary>
	/// <param name="scene">Scene.</param>
	protected void onSceneUnloaded(Scene scene) {
		Scene last = lastScene ();

		// Skipping the scene being unloaded and any scene not yet loaded keeps either from being
		// made active.
		if (scene != last && last.isLoaded) {
			SceneManager.SetActiveScene(last);
		}

		if (OnSceneUnloadedEvent != null)
			OnSceneUnloadedEvent (scene);
	}

	protected void onCurrentChanged(Scene sceneA, Scene sceneB) {
	}
}
