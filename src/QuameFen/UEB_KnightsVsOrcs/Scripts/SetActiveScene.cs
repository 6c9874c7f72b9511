/*
 * Makes the loaded scene named SceneName the active scene when this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetActiveScene : MonoBehaviour
{
	public string SceneName;

	private void Start()
	{
		Scene NewScene = SceneManager.GetSceneByName(SceneName);
		SceneManager.SetActiveScene(NewScene);
	}
}
