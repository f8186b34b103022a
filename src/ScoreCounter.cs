using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks the run's score and the saved highscore, and stores pearls for Player; one instance is
/// reachable through scoreCounter.
/// </summary>
public class ScoreCounter : MonoBehaviour {

    public Text ScoreText;
    private int score;
    public static ScoreCounter scoreCounter;
    private int highscore;
    public Text currentHighscore;    
    public float speed;
    public float deltaTime;
    private int pearls = 0;




	// Update is called once per frame
	void Update ()
    {
        // Smoothed frame time, where each frame moves it 10% toward the new value: 0.016 with a
        // 0.026 frame becomes 0.017.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // This runs on every frame while DEAD is "True", so the score is stored and submitted each
        // frame until the scene changes; Player resets DEAD to "False" in Start.
        if (PlayerPrefs.GetString("DEAD") == "True")
        {
            PlayerPrefs.SetString("Latest_Score", ScoreText.text);
            LeaderboardHandlerScript.AddScoreToLeaderboard(highscore, "YOUR_LEADERBOARD_ID");
        }
	}

    //When the player passes an obstacle a score is added.
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag ("Point") == true)
        {
            score = score + 1;
            SetText();
        }
    }

    private void SetText()
    {
        ScoreText.text = score.ToString();
    }

    //When the scene is loaded the highscore is loaded from the save file.
    void Awake()
    {
        // vSync has to be off for targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        if (scoreCounter == null)
        {
            scoreCounter = this;
        }
        else if (scoreCounter != this)
        {
            // A newer instance takes over and carries the highscore, then the old component is
            // destroyed; Load below replaces it when a save file exists.
            highscore = scoreCounter.highscore;
            Destroy(scoreCounter);
            scoreCounter = this;
        }
        if (!Load())
        {
            // With no save file the label shows no number.
            currentHighscore.text ="Highscore: ";
        }
        else
        {
           currentHighscore.text ="Highscore: "+highscore;
        }
    }

    //serialize the data into binary and save it
    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/highscore.minerush");
        PlayerData data = new PlayerData();
        data.highscore = highscore;
        bf.Serialize(file, data);
        file.Close();

    }
    //Deserialize binary data into the variables
    public bool Load()
    {
        if (File.Exists(Application.persistentDataPath + "/highscore.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/highscore.minerush", FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();
            highscore = data.highscore;

            return true;
        }
        else
        {
            return false;
        }
    }

    //serialize the data into binary and save it for pearls
    public void SavePearls(int amount)
    {
        pearls = amount;
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/pearls.minerush");
        PearlData data = new PearlData();
        data.currentPearls = pearls;
        bf.Serialize(file, data);
        file.Close();

    }
    //Deserialize binary data into the variables for the pearls
    public int LoadPearls()
    {
        // A missing pearls file counts as 0 pearls.
        if (File.Exists(Application.persistentDataPath + "/pearls.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/pearls.minerush", FileMode.Open);
            PearlData data = (PearlData)bf.Deserialize(file);
            file.Close();
            pearls = data.currentPearls;

            return pearls;
        }
        else
        {
            return 0;
        }
    }


    //Sets a new highscore if the current score is greater than the previous, saves it and updates the text.
    public void SetNewHighscore()
    {
        // A highscore of 0 is always replaced, even by a score of 0; otherwise only a higher score
        // counts, so 7 stays when the score is 5.
        if (highscore > 0)
        {
            if (highscore < score)
            {
                highscore = score;
                PlayerPrefs.SetInt("currentHighscore", highscore);
                Save();
                currentHighscore.text ="Highscore: "+highscore;
            }
        }
        else
        {
            highscore = score;
            PlayerPrefs.SetInt("currentHighscore", highscore);
            Save();
            currentHighscore.text ="Highscore: "+highscore;
        }
    }
}
