using UnityEngine;

public class QuitGameScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //Checks on what platform the game is played on, on Android this object is kept so that the back button can quit the game
        if (Application.platform == RuntimePlatform.Android)
        {
            // Kept across scene loads on Android so the back button, which Unity reports as
            // Escape, quits from any scene.
            DontDestroyOnLoad(this);
        }
        else
            Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
