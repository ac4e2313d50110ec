/*
 * Reloads the active scene by loading its build index again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetScene : MonoBehaviour
{
    public void ResetSceneMethod()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
