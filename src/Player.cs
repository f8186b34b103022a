/*
 * Runs the player's submarine for one run: each new touch moves it up one of four fixed lanes and
 * wraps from the top lane back to the bottom, a mine contact ends the run, and a pickup contact
 * adds a pearl. Start reads the sound setting, saved pearl count and chosen skin from binary files
 * in the persistent data path, and must fill the three skin frames before the first sprite is set.
 * Update swaps the propeller frame every few frames while alive. After a death it bumps a failure
 * count, saves pearls through ScoreCounter and loads the menu scene. The "DEAD" PlayerPrefs string
 * is shared with ScoreCounter, which checks it every frame.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{

    /// <summary>
    /// The lanes are changed by writing the transform position directly, so no forces act on this
    /// body.
    /// </summary>
    private Rigidbody2D player;
    /// <summary>
    /// Update matches the current position against these with Vector3 ==, so the player has to sit
    /// exactly on one of them or a tap moves nothing.
    /// </summary>
    private Vector3 pos1, pos2, pos3, pos4;
    /// <summary>
    /// Set by a mine contact; the next Update then runs the death steps.
    /// </summary>
    private bool dead = false;
    public UnityEngine.UI.Text pearlText;
    private int collectedPearls = 0;
    public AudioClip pickupSound, explosionSound, movementSound;
    private Sprite submarineFirst, submarineSecond, submarineThird;
    public Sprite subBlueFirst, subBlueMiddle, subBlueLast,
        subGreyFirst, subGreyMiddle, subGreyLast, subGreenFirst,
        subGreenMiddle, subGreenLast, subStandardFirst, subStandardMiddle,
        subStandardLast, subBlackFirst, subBlackMiddle, subBlackLast,
        subWhiteFirst, subWhiteMiddle, subWhiteLast;

    /// <summary>
    /// Frames since the last propeller swap; compared with changeAC in Update.
    /// </summary>
    private int animateCounter;
    private float deadTimer;


    //Spawnpoints
    private float x = -1.5f;

    /// <summary>
    /// Starting from 0, the first swap happens on the sixth frame; after that the counter is reset
    /// to 0 and incremented in the same frame, so swaps come every fifth frame.
    /// </summary>
    int changeAC = 5;


    // Use this for initialization
    void Start()
    {
        // LoadSound returns false when no sound file exists, so sound stays paused until a saved
        // setting turns it on.
        if (!LoadSound())
        {
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
        }

        //Sets the rigidbody for moving
        player = GetComponent<Rigidbody2D>();

        //Sets the positions for the different spawn points
        pos1 = new Vector3(x, -1.33f, -6);
        // The lanes are 1.5 units apart, from -1.33 up to 3.17, all at the same x and z.
        pos2 = new Vector3(x, 0.17f, -6);
        pos3 = new Vector3(x, 1.67f, -6);
        pos4 = new Vector3(x, 3.17f, -6);

        //Sets if the player is dead or not
        PlayerPrefs.SetString("DEAD", "False");

        //Gets the saved pearls if they exists.
        this.collectedPearls = ScoreCounter.scoreCounter.LoadPearls();

        //Sets the text for the collected amounts of pearls
        pearlText.text = collectedPearls.ToString();

        //Sets the position for the player
        player.transform.position = pos1;


        //Choses the skin for the player, first checks if a skin is used otherwise standard skin is grabbed instead, then sets the skin on the player
        LoadSkinOnPlayer(LoadSkins());
        // This must come after LoadSkinOnPlayer, because animatePropeller only steps when the
        // shown sprite equals one of the three stored frames.
        GetComponent<SpriteRenderer>().sprite = submarineFirst;
    }


    // Update is called once per frame
    void Update()
    {
        if (dead)
        {
            IncreaseFailureRate();
            // The failure count is written first, then the pearl total, before the scene change
            // ends this object.
            ScoreCounter.scoreCounter.SavePearls(collectedPearls);
            SceneManager.LoadScene("Menu_Scene");
        }
        else
        {
            // Only the first touch counts, and only in the frame it begins, so holding a finger
            // moves the player one lane.
            if (Input.touchCount > 0)
            {

                //Gets the touch input from either phone or mobile emulator
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Began)
                {
                    AudioSource.PlayClipAtPoint(movementSound, transform.position, 0.1f);
                    if (player.transform.position == pos1) player.transform.position = pos2;
                    else if (player.transform.position == pos2) player.transform.position = pos3;
                    else if (player.transform.position == pos3) player.transform.position = pos4;
                    else if (player.transform.position == pos4) player.transform.position = pos1;
                }

            }

            // Example: with changeAC at 5 the counter runs 1 to 5, the frame swaps and the counter
            // goes back to 0, then up to 1 again.
            if (animateCounter == changeAC)
            {
                animatePropeller();
                animateCounter = 0;
            }
            animateCounter++;
        }
    }

    /// <summary>
    /// Reads the stored failure count, adds one and writes it back; with no file yet, a new one is
    /// created holding 1.
    /// </summary>
    private void IncreaseFailureRate()
    {
        if (FailureRateFileExists())
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder is set on the formatter before Deserialize, so it decides how the types
            // in the file are resolved.
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/failurerate.minerush", FileMode.Open);
            Failure data = (Failure)bf.Deserialize(file);
            file.Close();
            data.failureRate = data.failureRate + 1;
            // File.Create truncates the existing file, so the new count replaces the old data
            // rather than being appended to it.
            file = File.Create(Application.persistentDataPath + "/failurerate.minerush");
            bf.Serialize(file, data);
            file.Close();
        }
        else
        {
            CreateFailureRateFile();
        }
    }
    private bool FailureRateFileExists()
    {
        if (File.Exists(Application.persistentDataPath + "/failurerate.minerush"))
        {
            return true;
        }
        return false;
    }

    private void CreateFailureRateFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/failurerate.minerush");
        Failure data = new Failure();
        data.failureRate = 1;
        bf.Serialize(file, data);
        file.Close();
    }


    /// <summary>
    /// A mine vibrates the device, marks the run dead, raises the shared DEAD flag and asks
    /// ScoreCounter to compare its score with the saved highscore.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Mine"))
        {
            Handheld.Vibrate();
            dead = true;
            PlayerPrefs.SetString("DEAD", "True");
            ScoreCounter.scoreCounter.SetNewHighscore();
        }

        else if (other.gameObject.CompareTag("Pickup"))
        {
            AudioSource.PlayClipAtPoint(pickupSound, transform.position);
            this.collectedPearls++;
            pearlText.text = collectedPearls.ToString();
            // The pearl object is destroyed so the same pickup cannot be counted a second time.
            Destroy(other.gameObject);
        }
    }

    /// <summary>
    /// Steps through the frames First, Second, Third and back to First; a sprite that is none of
    /// the three stays as it is.
    /// </summary>
    private void animatePropeller()
    {
        if (GetComponent<SpriteRenderer>().sprite == submarineFirst)
        {
            GetComponent<SpriteRenderer>().sprite = submarineSecond;
        }
        else if (GetComponent<SpriteRenderer>().sprite == submarineSecond)
        {
            GetComponent<SpriteRenderer>().sprite = submarineThird;
        }
        else if (GetComponent<SpriteRenderer>().sprite == submarineThird)
        {
            GetComponent<SpriteRenderer>().sprite = submarineFirst;
        }
    }



    //Loads the skin that is currently used
    private string LoadSkins()
    {
        // Returns the saved skin name, or "standard" when no skins file exists.
        if (File.Exists(Application.persistentDataPath + "/skins.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/skins.minerush", FileMode.Open);
            SubmarineData data = (SubmarineData)bf.Deserialize(file);
            file.Close();

            return data.currentSubmarine;
        }
        else
        {
            return "standard";
        }

    }


    //Sets the submarine on the player
    private void LoadSkinOnPlayer(string currentSubmarine)
    {
        // Any name not listed here leaves the three frames unchanged.
        if (currentSubmarine == "standard")
        {
            this.submarineFirst = subStandardFirst;
            this.submarineSecond = subStandardMiddle;
            this.submarineThird = subStandardLast;
        }
        else if (currentSubmarine == "blue")
        {
            this.submarineFirst = subBlueFirst;
            this.submarineSecond = subBlueMiddle;
            this.submarineThird = subBlueLast;
        }
        else if (currentSubmarine == "grey")
        {
            this.submarineFirst = subGreyFirst;
            this.submarineSecond = subGreyMiddle;
            this.submarineThird = subGreyLast;
        }
        else if (currentSubmarine == "green")
        {
            this.submarineFirst = subGreenFirst;
            this.submarineSecond = subGreenMiddle;
            this.submarineThird = subGreenLast;
        }
        else if (currentSubmarine == "black")
        {
            this.submarineFirst = subBlackFirst;
            this.submarineSecond = subBlackMiddle;
            this.submarineThird = subBlackLast;
        }
        else if (currentSubmarine == "white")
        {
            this.submarineFirst = subWhiteFirst;
            this.submarineSecond = subWhiteMiddle;
            this.submarineThird = subWhiteLast;
        }
    }
    /// <summary>
    /// Returns true only when the sound file exists and its soundOn value is true; a missing file
    /// counts as sound off.
    /// </summary>
    public bool LoadSound()
    {
        //Check if sound is on or off then sets the sound to on or off
        if (File.Exists(Application.persistentDataPath + "/sound.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/sound.minerush", FileMode.Open);
            SoundData data = (SoundData)bf.Deserialize(file);
            file.Close();

            if (data.soundOn == false)
            {
                return false;
            }
            else
                return true;
        }
        else
        {
            return false;
        }
    }
}
