/*
 * Loads the Title scene whenever OnGoTitle is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FinalEnd : MonoBehaviour {
    public void OnGoTitle()
	{
		SceneManager.LoadScene("Title");
	}
}
