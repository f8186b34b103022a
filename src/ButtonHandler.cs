/*
 * Drives the main menu: on Start it wires the play, shop, leaderboard and sound buttons, shows the
 * saved latest score, highscore and pearl count, and makes sure the sound and skins save files
 * exist. Save files live under Application.persistentDataPath and are read and written with
 * BinaryFormatter, and the readers return 0 or false when a file is absent. The soundOn field
 * mirrors sound.minerush, so LoadSound or CreateSoundFile must run before UpdateSoundFile toggles
 * it. CreateSkinsFile must come before SetShopButtonImage, which opens the skins file
 * unconditionally.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System.Collections;

public class ButtonHandler : MonoBehaviour
{
    public Button playButton;
    public Button shopButton;
    public Button leaderBoardButton;
    public Button soundButton;
    /// <summary>
    /// Mirrors the saved sound setting, and UpdateSoundFile flips it and rewrites the file from
    /// this value.
    /// </summary>
    bool soundOn;
    public Sprite muteSound;
    public Sprite unMuteSound;
    public Sprite subBlue;
    public Sprite subGrey;
    public Sprite subGreen;
    public Sprite subStandard;
    public Sprite subBlack;
    public Sprite subWhite;

    public Text leaderBoardText;
    public Text LatestScoreText;
    public Text HighscoreText;
    public Text PearlText;

    // Use this for initialization
    void Start()
    {

        PlayerPrefs.SetString("DEAD", "False");

        leaderBoardText.enabled = false;

        // LoadSound returns false only when sound.minerush is missing; the default file then has
        // sound on, while the button keeps whatever sprite it already had.
        if (!LoadSound())
        {
            CreateSoundFile();
        }

        playButton.onClick.AddListener(StartGame);
        shopButton.onClick.AddListener(GoToShop);
        leaderBoardButton.onClick.AddListener(GoToLeaderBoard);
        soundButton.onClick.AddListener(UpdateSoundFile);

        // Shows the latest score exactly as stored, with no number formatting.
        if (PlayerPrefs.GetString("Latest_Score") != null)
        {
            LatestScoreText.text = PlayerPrefs.GetString("Latest_Score");
        }

        PearlText.text = LoadPearls().ToString();

        int highscore = LoadHighscore();
        // A highscore of 0 or less, including a missing file, shows only the label, so 0 gives
        // "Highscore: " and 120 gives "Highscore: 120".
        if (highscore <= 0)
        {
            HighscoreText.text = "Highscore: ";
        }

        else
        {
            HighscoreText.text = "Highscore: " + highscore;
        }

        // Must run before SetShopButtonImage, which opens skins.minerush without checking that it
        // exists.
        if (!SkinsFileExists())
        {
            CreateSkinsFile();
        }

        SetShopButtonImage();
    }

    bool SkinsFileExists()
    {
        if (File.Exists(Application.persistentDataPath + "/skins.minerush"))
        {
            return true;
        }

        return false;
    }

    void CreateSkinsFile()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // File.Create overwrites any existing file, and Start calls this only when the skins file
        // is missing, so saved ownership is not reset.
        FileStream stream = File.Create(Application.persistentDataPath + "/skins.minerush");

        // Default save: only the standard submarine is owned and selected.
        SubmarineData data = new SubmarineData();
        data.blueOwned = false;
        data.greyOwned = false;
        data.greenOwned = false;
        data.standardOwned = true;
        data.blackOwned = false;
        data.whiteOwned = false;

        data.currentSubmarine = "standard";

        binaryFormatter.Serialize(stream, data);
        stream.Close();
    }

    int LoadHighscore()
    {
        if (File.Exists(Application.persistentDataPath + "/highscore.minerush"))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new SaveDataBinder();
            FileStream stream = File.Open(Application.persistentDataPath + "/highscore.minerush", FileMode.Open);

            PlayerData data = (PlayerData)binaryFormatter.Deserialize(stream);
            stream.Close();

            return data.highscore;
        }

        // No file yet means no score, reported as 0.
        return 0;
    }

    int LoadPearls()
    {
        if (File.Exists(Application.persistentDataPath + "/pearls.minerush"))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new SaveDataBinder();
            FileStream stream = File.Open(Application.persistentDataPath + "/pearls.minerush", FileMode.Open);

            PearlData data = (PearlData)binaryFormatter.Deserialize(stream);
            stream.Close();

            return data.currentPearls;
        }

        // A missing pearl file reads as 0 pearls.
        return 0;
    }

    void StartGame()
    {
        SceneManager.LoadScene("Play_Scene");
    }

    void GoToShop()
    {
        SceneManager.LoadScene("Shop_Scene");
    }

    void GoToLeaderBoard()
    {

        // Opening the leaderboard goes through LeaderboardHandlerScript's static instance, which
        // must already exist in some loaded scene.
        LeaderboardHandlerScript.leaderboardHandlerScript.OpenLeaderboard();
    }

    /// <summary>
    /// Shows a message on the leaderboard text for delay seconds and then hides it again, running
    /// as a coroutine.
    /// </summary>
    IEnumerator ShowMessage(string message, float delay)
    {
        leaderBoardText.text = message;
        leaderBoardText.enabled = true;
        yield return new WaitForSeconds(delay);
        leaderBoardText.enabled = false;
    }

    void SetShopButtonImage()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new SaveDataBinder();
        FileStream stream = File.Open(Application.persistentDataPath + "/skins.minerush", FileMode.Open);

        SubmarineData data = (SubmarineData)binaryFormatter.Deserialize(stream);
        stream.Close();

        string submarineName = data.currentSubmarine;

        // An unrecognized name leaves the button's current sprite unchanged.
        if (submarineName == "standard")
        {
            shopButton.image.sprite = subStandard;
        }

        else if (submarineName == "blue")
        {
            shopButton.image.sprite = subBlue;
        }

        else if (submarineName == "grey")
        {
            shopButton.image.sprite = subGrey;
        }

        else if (submarineName == "green")
        {
            shopButton.image.sprite = subGreen;
        }

        else if (submarineName == "black")
        {
            shopButton.image.sprite = subBlack;
        }

        else if (submarineName == "white")
        {
            shopButton.image.sprite = subWhite;
        }
    }

    public bool LoadSound()
    {
        if (File.Exists(Application.persistentDataPath + "/sound.minerush"))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new SaveDataBinder();
            FileStream stream = File.Open(Application.persistentDataPath + "/sound.minerush", FileMode.Open);

            SoundData data = (SoundData)binaryFormatter.Deserialize(stream);
            stream.Close();

            soundOn = data.soundOn;

            // The sprite shows the saved state: mute when sound is off, unmute when it is on.
            if (soundOn == false)
            {
                soundButton.image.sprite = muteSound;
            }

            else
            {
                soundButton.image.sprite = unMuteSound;
            }

            return true;
        }

        return false;
    }

    public void CreateSoundFile()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        FileStream stream = File.Create(Application.persistentDataPath + "/sound.minerush");

        SoundData data = new SoundData();
        data.soundOn = true;
        soundOn = true;

        binaryFormatter.Serialize(stream, data);
        stream.Close();
    }

    public void UpdateSoundFile()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // File.Create truncates any existing file, so the whole setting is rewritten on each
        // toggle.
        FileStream stream = File.Create(Application.persistentDataPath + "/sound.minerush");

        SoundData data = new SoundData();
        // Toggles the setting: on becomes off with the mute sprite, off becomes on with the unmute
        // sprite, and the field and the file are kept equal.
        if (soundOn)
        {
            data.soundOn = false;
            soundOn = false;
            soundButton.image.sprite = muteSound;
        }
        else
        {
            data.soundOn = true;
            soundOn = true;
            soundButton.image.sprite = unMuteSound;
        }

        binaryFormatter.Serialize(stream, data);
        stream.Close();
    }
}
