/*
 * Keeps a single scene manager and streams arena scenes in additively. LoadBackgroundScene loads
 * the shared game scene on first use and unloads the previous arena and its "_Env" scene on later
 * calls. It then loads the new arena's "_Env" scene followed by the arena scene itself. Arena
 * entries supply the scene names and the camera vignette colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Colorful;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Arena
{
	public string Name;

	public string Scene;

	public Color CameraVignetteColor;

	public List<GameObject> Companions;

	public List<GameObject> EnemyCompanions;
}

public class DorvovioSceneManager : Photon.MonoBehaviour
{
	private static DorvovioSceneManager sInstance;

	public static DorvovioSceneManager Get
	{
		get
		{
			return DorvovioSceneManager.sInstance;
		}
	}

	public int SceneIndex { get; private set; }

	public string CurrentScene { get; private set; }

	private void Awake()
	{
		if (DorvovioSceneManager.sInstance != null)
		{
			// A second instance removes only this component and leaves its GameObject in place.
			UnityEngine.Object.Destroy(this);
			return;
		}
		// -1 matches no arena, so the first call with any valid index goes ahead.
		this.SceneIndex = -1;
		DorvovioSceneManager.sInstance = this;
		Layers.Init();
	}

	public void ReturnToLobby()
	{
		Game.Get.ClearAll();
		// Single-mode loading replaces every additively loaded arena and game scene.
		SceneManager.LoadScene("Main");
	}

	public IEnumerator LoadBackgroundScene(int index)
	{
		if (index == this.SceneIndex)
		{
			yield break;
		}
		// State switches before the first yield, so a repeat call for the same index that arrives
		// while this one is still loading exits at once.
		string previousScene = this.CurrentScene;
		this.CurrentScene = this.Arenas[index].Scene;
		this.SceneIndex = index;
		yield return null;
		if (!string.IsNullOrEmpty(previousScene))
		{
			SceneManager.UnloadSceneAsync(previousScene);
			SceneManager.UnloadSceneAsync(previousScene + "_Env");
		}
		else
		{
			AsyncOperation gameOperation = SceneManager.LoadSceneAsync("GamePVPMobile", LoadSceneMode.Additive);
			while (!gameOperation.isDone)
			{
				yield return null;
			}
		}
		FollowPlayer.Get.GetComponent<FastVignette>().Color = this.Arenas[index].CameraVignetteColor;
		AsyncOperation operation = SceneManager.LoadSceneAsync(this.CurrentScene + "_Env", LoadSceneMode.Additive);
		while (!operation.isDone)
		{
			yield return null;
		}
		operation = SceneManager.LoadSceneAsync(this.CurrentScene, LoadSceneMode.Additive);
		while (!operation.isDone)
		{
			yield return null;
		}
	}

	public List<Arena> Arenas;
}
