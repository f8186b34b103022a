using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashSceneScript : MonoBehaviour
{
    // when the splash scene starts, the timer starts

    private float time;

    // Update is called once per frame
    void Update()
    {
        // The check is strictly greater than 2.0, so the menu loads on the first frame after two
        // seconds.
        time += Time.deltaTime;

        // check if the timer has reached 2 seconds
        if (time > 2.0f)
        {
            // switch scene to the menu
            SceneManager.LoadScene("Menu_Scene");
        }
    }
}
