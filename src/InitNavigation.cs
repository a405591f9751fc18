/*
 * Starts loading the Navigation scene asynchronously when this component starts.
 */
using UnityEngine;
using DRAVATRO;
using UnityEngine.SceneManagement;

public class InitNavigation : MonoBehaviour
{
	void Start ()
	{
        SceneManager.LoadSceneAsync("Navigation");
	}
}
