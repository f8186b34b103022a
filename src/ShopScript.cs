using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// These fields form the skins.minerush layout; renaming or retyping one stops existing save files
/// from reading back.
/// </summary>
[Serializable]
class SubmarineData
{
    public string currentSubmarine;
    public bool blueOwned;
    public bool greyOwned;
    public bool greenOwned;
    public bool standardOwned;
    public bool blackOwned;
    public bool whiteOwned;
}

// only allow the save data types to be read back from the save files
class SaveDataBinder : SerializationBinder
{
    /// <summary>
    /// Matches on full type name only and ignores assemblyName; a new save type must be added here
    /// or its file cannot be read.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(SubmarineData).FullName)
        {
            return typeof(SubmarineData);
        }
        if (typeName == typeof(PearlData).FullName)
        {
            return typeof(PearlData);
        }
        if (typeName == typeof(PlayerData).FullName)
        {
            return typeof(PlayerData);
        }
        if (typeName == typeof(Failure).FullName)
        {
            return typeof(Failure);
        }
        if (typeName == typeof(SoundData).FullName)
        {
            return typeof(SoundData);
        }
        if (typeName == typeof(UserSettings).FullName)
        {
            return typeof(UserSettings);
        }
        // Any other type named in a save file makes Deserialize throw here.
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

public class ShopScript : MonoBehaviour
{
    /// <summary>
    /// Every non-standard skin costs the same; 400 pearls buys two skins and leaves 100.
    /// </summary>
    private int skinPrice = 150;
    /// <summary>
    /// Holds "standard", "blue", "grey", "green", "black" or "white"; SetCurrentSkinText labels
    /// nothing for any other value.
    /// </summary>
    private string currentSubmarine;

    public Sprite subBlueFirst;
    public Sprite subGreyFirst;
    public Sprite subGreenFirst;
    public Sprite subStandardFirst;
    public Sprite subBlackFirst;
    public Sprite subWhiteFirst;

    /// <summary>
    /// These flags and currentSubmarine are the in-memory copy of the skins file; UpdateSkinsFile
    /// rewrites the file from them.
    /// </summary>
    private bool blueOwned;
    private bool greyOwned;
    private bool greenOwned;
    private bool standardOwned;
    private bool blackOwned;
    private bool whiteOwned;

    public Button blueSubButton;
    public Button greySubButton;
    public Button greenSubButton;
    public Button standardSubButton;
    public Button blackSubButton;
    public Button whiteSubButton;
    public Button backButton;

    /// <summary>
    /// This label is not bound to pearls; it has to be set again after every change to the balance.
    /// </summary>
    public Text currentPearls;
    private int pearls;

    // Start is called before the first frame update
    void Start()
    {
        // Ownership and selection must be loaded or created before the buttons below read them.
        // With no file, only standard is owned and selected.
        if (!LoadSkins()) // if there is no saved-skins-file
        {
            // create a saved-skins-file with the skin we will start with
            CreateSkinsFile();
        }

        // load saved-pearls-file
        pearls = LoadPearls();
        // With no pearls file this shows 0.
        currentPearls.text = pearls.ToString();

        // Show sprites that player unlocked but its not selected
        if (blueOwned)
        {
            // GameObject.Find matches the scene object by exact name and returns only active
            // objects. This clearing must run before the Selected label is set, or an owned
            // selected skin would lose that label.
            GameObject.Find("blueSubButton").GetComponentInChildren<Text>().text = string.Empty;
            blueSubButton.image.sprite = subBlueFirst;
        }

        if (greyOwned)
        {
            GameObject.Find("greySubButton").GetComponentInChildren<Text>().text = string.Empty;
            greySubButton.image.sprite = subGreyFirst;
        }

        if (greenOwned)
        {
            GameObject.Find("greenSubButton").GetComponentInChildren<Text>().text = string.Empty;
            greenSubButton.image.sprite = subGreenFirst;
        }

        if (blackOwned)
        {
            GameObject.Find("blackSubButton").GetComponentInChildren<Text>().text = string.Empty;
            blackSubButton.image.sprite = subBlackFirst;
        }

        if (whiteOwned)
        {
            GameObject.Find("whiteSubButton").GetComponentInChildren<Text>().text = string.Empty;
            whiteSubButton.image.sprite = subWhiteFirst;
        }

        // Let the player know which skin she/he has currently selected
        SetCurrentSkinText("Selected");

        // Listeners are added after loading, so every click works on the saved state.
        standardSubButton.onClick.AddListener(StandardButtonClick);
        blueSubButton.onClick.AddListener(BlueButtonClick);
        greySubButton.onClick.AddListener(GreyButtonClick);
        greenSubButton.onClick.AddListener(GreenButtonClick);
        blackSubButton.onClick.AddListener(BlackButtonClick);
        whiteSubButton.onClick.AddListener(WhiteButtonClick);
        backButton.onClick.AddListener(BackButtonClick);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns false only when the skins file is missing, leaving the fields unchanged; an existing
    /// file that cannot be read throws instead.
    /// </summary>
    public bool LoadSkins()
    {
        if (File.Exists(Application.persistentDataPath + "/skins.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder limits the file to the save record types.
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/skins.minerush", FileMode.Open);
            // If the file holds a PearlData record, the binder lets it through and this cast
            // throws InvalidCastException.
            SubmarineData data = (SubmarineData)bf.Deserialize(file);
            file.Close();
            // load skin data from the file into our global variables
            blueOwned = data.blueOwned;
            greyOwned = data.greyOwned;
            greenOwned = data.greenOwned;
            standardOwned = data.standardOwned;
            blackOwned = data.blackOwned;
            whiteOwned = data.whiteOwned;
            currentSubmarine = data.currentSubmarine;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// File.Create replaces any existing skins file, so this resets ownership to the starting
    /// state.
    /// </summary>
    public void CreateSkinsFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // create saved-skins-file
        FileStream file = File.Create(Application.persistentDataPath + "/skins.minerush");
        // Starting state: only standard is owned and selected.
        SubmarineData data = new SubmarineData();

        // ------START OF STANDARD OVERRIDE-----
        data.blueOwned = false;
        data.greyOwned = false;
        data.greenOwned = false;
        data.standardOwned = true;
        data.blackOwned = false;
        data.whiteOwned = false;
        data.currentSubmarine = "standard";
        // -----END OF STANDARD OVERRIDE-----
        // set our global variables to the saved file
        blueOwned = data.blueOwned;
        greyOwned = data.greyOwned;
        greenOwned = data.greenOwned;
        standardOwned = data.standardOwned;
        blackOwned = data.blackOwned;
        whiteOwned = data.whiteOwned;
        currentSubmarine = data.currentSubmarine;
        // serialize the wonderful data and write it to the file
        bf.Serialize(file, data);
        // close the file to make sure every data is going to be saved with no issues
        file.Close();
    }

    /// <summary>
    /// Writes the whole record from the fields. It must be called after every ownership or
    /// selection change, or that change is lost on the next load.
    /// </summary>
    public void UpdateSkinsFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // create saved-skins-file
        FileStream file = File.Create(Application.persistentDataPath + "/skins.minerush");
        SubmarineData data = new SubmarineData();

        // set all the variables that we saved in the class above to our global values that are updated throughout our game session
        data.blueOwned = blueOwned;
        data.greyOwned = greyOwned;
        data.greenOwned = greenOwned;
        data.standardOwned = standardOwned;
        data.blackOwned = blackOwned;
        data.whiteOwned = whiteOwned;

        data.currentSubmarine = currentSubmarine;
        // serialize the wonderful data and write it to the file
        bf.Serialize(file, data);
        // close the file to make sure every data is going to be saved with no issues
        file.Close();
    }

    /// <summary>
    /// Sets the pearls field only when the file exists. Start uses the returned value, so a missing
    /// file still yields 0.
    /// </summary>
    public int LoadPearls()
    {
        if (File.Exists(Application.persistentDataPath + "/pearls.minerush"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/pearls.minerush", FileMode.Open);
            PearlData data = (PearlData)bf.Deserialize(file);
            file.Close();
            // Load pearls from the file into this scripts global property
            pearls = data.currentPearls;
            // Return current amount of pearls
            return pearls;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Stores amount as given and overwrites the whole pearls file.
    /// </summary>
    public void SavePearls(int amount)
    {
        pearls = amount;
        BinaryFormatter bf = new BinaryFormatter();
        // create saved-pearls-file
        FileStream file = File.Create(Application.persistentDataPath + "/pearls.minerush");
        PearlData data = new PearlData();

        data.currentPearls = pearls;
        // serialize it to the file
        bf.Serialize(file, data);
        // close the file to make sure every data is going to be saved with no issues
        file.Close();
    }

    /// <summary>
    /// The label goes on the button matching currentSubmarine. Callers clear it before changing
    /// currentSubmarine and set "Selected" after, so only one button shows it.
    /// </summary>
    private void SetCurrentSkinText(string text)
    {
        if (currentSubmarine == "standard")
        {
            GameObject.Find("standardSubButton").GetComponentInChildren<Text>().text = text;

        }
        else if (currentSubmarine == "blue")
        {
            GameObject.Find("blueSubButton").GetComponentInChildren<Text>().text = text;
        }
        else if (currentSubmarine == "grey")
        {
            GameObject.Find("greySubButton").GetComponentInChildren<Text>().text = text;
        }
        else if (currentSubmarine == "green")
        {
            GameObject.Find("greenSubButton").GetComponentInChildren<Text>().text = text;
        }
        else if (currentSubmarine == "black")
        {
            GameObject.Find("blackSubButton").GetComponentInChildren<Text>().text = text;
        }
        else if (currentSubmarine == "white")
        {
            GameObject.Find("whiteSubButton").GetComponentInChildren<Text>().text = text;
        }
    }

    /// <summary>
    /// Standard is never bought, so it can always be selected.
    /// </summary>
    private void StandardButtonClick()
    {
        // Only try to change the skin if it's not already the current skin
        if (!(currentSubmarine == "standard"))
        {
            SetCurrentSkinText(string.Empty);
            currentSubmarine = "standard";
            SetCurrentSkinText("Selected");
            UpdateSkinsFile();
        }
    }

    /// <summary>
    /// Owned: select it if it is not already selected. Not owned: buy and select only if pearls
    /// &gt;= skinPrice, otherwise the click does nothing. Example: 160 pearls buys it and leaves
    /// 10.
    /// </summary>
    private void BlueButtonClick()
    {
        // if player already owns this skin
        if (blueOwned)
        {
            // Only try to change the skin if it's not already the current skin
            if (!(currentSubmarine == "blue"))
            {
                // Clearing has to happen while currentSubmarine still names the old skin, because
                // SetCurrentSkinText finds the button from it.
                SetCurrentSkinText(string.Empty);
                currentSubmarine = "blue";
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
        else // try to buy the skin
        {
            // check if player has enough pearls to purchase
            if (pearls >= skinPrice)
            {
                // decrease pearls with the amount
                pearls = pearls - skinPrice;
                // save the new amount of pearls to the file
                SavePearls(pearls);
                // Update the current text saying how many pearls the player has
                currentPearls.text = pearls.ToString();
                // show sprite that player has purchased
                blueSubButton.image.sprite = subBlueFirst;
                // The pearls file has already been written at this point; ownership reaches the
                // skins file only at UpdateSkinsFile below.
                blueOwned = true;

                // clear the text saying which skin they mean that theyre using
                SetCurrentSkinText(string.Empty);

                // Buying a skin also selects it.
                currentSubmarine = "blue";

                // save the skin that the player just selected, and that it was purchased correctly
                SetCurrentSkinText("Selected");
                // Saves both the new ownership and the new selection in one write.
                UpdateSkinsFile();
            }
        }
    }

    /// <summary>
    /// Same flow as BlueButtonClick, for grey.
    /// </summary>
    private void GreyButtonClick()
    {
        // if player already owns this skin
        if (greyOwned)
        {
            // Only try to change the skin if it's not already the current skin
            if (!(currentSubmarine == "grey"))
            {
                SetCurrentSkinText(string.Empty);
                currentSubmarine = "grey";
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
        else // try to buy the skin
        {
            // check if player has enough pearls to purchase
            if (pearls >= skinPrice)
            {
                // decrease pearls with the amount
                pearls = pearls - skinPrice;
                // save the new amount of pearls to the file
                SavePearls(pearls);
                // Update the current text saying how many pearls the player has
                currentPearls.text = pearls.ToString();
                // show sprite that player has purchased
                greySubButton.image.sprite = subGreyFirst;
                greyOwned = true;

                // clear the text saying which skin they mean that theyre using
                SetCurrentSkinText(string.Empty);

                currentSubmarine = "grey";

                // save the skin that the player just selected, and that it was purchased correctly
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
    }

    /// <summary>
    /// Same flow as BlueButtonClick, for green.
    /// </summary>
    private void GreenButtonClick()
    {
        // if player already owns this skin
        if (greenOwned)
        {
            // Only try to change the skin if it's not already the current skin
            if (!(currentSubmarine == "green"))
            {
                SetCurrentSkinText(string.Empty);
                currentSubmarine = "green";
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
        else // try to buy the skin
        {
            // check if player has enough pearls to purchase
            if (pearls >= skinPrice)
            {
                // decrease pearls with the amount
                pearls = pearls - skinPrice;
                // save the new amount of pearls to the file
                SavePearls(pearls);
                // Update the current text saying how many pearls the player has
                currentPearls.text = pearls.ToString();
                // show sprite that player has purchased
                greenSubButton.image.sprite = subGreenFirst;
                // set which skin was just bought
                greenOwned = true;
                // clear the text saying which skin they mean that theyre using
                SetCurrentSkinText(string.Empty);

                currentSubmarine = "green";

                // save the skin that the player just selected, and that it was purchased correctly
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
    }

    /// <summary>
    /// Same flow as BlueButtonClick, for black.
    /// </summary>
    private void BlackButtonClick()
    {
        // if player already owns this skin
        if (blackOwned)
        {
            // Only try to change the skin if it's not already the current skin
            if (!(currentSubmarine == "black"))
            {
                SetCurrentSkinText(string.Empty);
                currentSubmarine = "black";
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
        else // try to buy the skin
        {
            // check if player has enough pearls to purchase
            if (pearls >= skinPrice)
            {
                // decrease pearls with the amount
                pearls = pearls - skinPrice;
                // save the new amount of pearls to the file
                SavePearls(pearls);
                // Update the current text saying how many pearls the player has
                currentPearls.text = pearls.ToString();
                // show sprite that player has purchased
                blackSubButton.image.sprite = subBlackFirst;
                //set which skin was just bought
                blackOwned = true;

                // clear the text saying which skin they mean that theyre using
                SetCurrentSkinText(string.Empty);

                currentSubmarine = "black";

                // save the skin that the player just selected, and that it was purchased correctly
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
    }

    /// <summary>
    /// Same flow as BlueButtonClick, for white.
    /// </summary>
    private void WhiteButtonClick()
    {
        // if player already owns this skin
        if (whiteOwned)
        {
            // Only try to change the skin if it's not already the current skin
            if (!(currentSubmarine == "white"))
            {
                SetCurrentSkinText(string.Empty);
                currentSubmarine = "white";
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
        else // try to buy the skin
        {
            // check if player has enough pearls to purchase
            if (pearls >= skinPrice)
            {
                // decrease pearls with the amount
                pearls = pearls - skinPrice;
                // save the new amount of pearls to the file
                SavePearls(pearls);
                // Update the current text saying how many pearls the player has
                currentPearls.text = pearls.ToString();
                // show sprite that player has purchased
                whiteSubButton.image.sprite = subWhiteFirst;
                //set which skin was just bought
                whiteOwned = true;

                // clear the text saying which skin they mean that theyre using
                SetCurrentSkinText(string.Empty);

                currentSubmarine = "white";

                // save the skin that the player just selected, and that it was purchased correctly
                SetCurrentSkinText("Selected");
                UpdateSkinsFile();
            }
        }
    }

    private void BackButtonClick()
    {
        // Loading by name needs Menu_Scene in the build's scene list. Shop changes are already on
        // disk, so nothing is saved here.
        SceneManager.LoadScene("Menu_Scene");
    }
}
