using UnityEngine;
using UnityEngine.SceneManagement;

public class menuPlay : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    void PlayScene()
    {
        SceneManager.LoadScene("Play_Scene");
    }

    /// <summary>
    /// Needs a collider on this object. "Play_Scene" must be in the build's scene list.
    /// </summary>
    private void OnMouseDown()
    {
        PlayScene();
    }
}
