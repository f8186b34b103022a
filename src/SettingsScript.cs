/*
 * Runs a settings panel whose toggle holds the personalized-ads consent saved in a usersettings
 * binary file. Start hides the panel and wires the buttons and the toggle. Opening the panel reads
 * the saved flag into the toggle. Changing the toggle reads the file, updates the flag and a
 * timestamp and writes it back. Both paths open the file with FileMode.Open, so it has to exist
 * already or File.Open throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour
{
    public Canvas settingsCanvas;
    public Button privacyButton, tcButton, closeButton, settingsButton;
    public Toggle consentToggle;

    // Start is called before the first frame update
    void Start()
    {
        consentToggle.onValueChanged.AddListener(ConsentToggleClick);

        settingsCanvas.gameObject.SetActive(false);
        privacyButton.onClick.AddListener(PrivacyButtonClick);
        tcButton.onClick.AddListener(TcButtonClick);
        closeButton.onClick.AddListener(CloseButtonClick);
        settingsButton.onClick.AddListener(SettingsButtonClick);

    }

    /// <summary>
    /// Reads the saved personalizedAds value; used only to set the toggle when the panel opens.
    /// </summary>
    private bool GetConsent()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveDataBinder();
        using FileStream file = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);
        UserSettings data = (UserSettings)bf.Deserialize(file);
        file.Close();

        return data.personalizedAds;
    }

    /// <summary>
    /// Read, change, rewrite: other values in UserSettings are kept because the whole object is
    /// read back before it is saved again.
    /// </summary>
    private void ConsentToggleClick(bool newValue)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveDataBinder();
        using FileStream file = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);
        UserSettings data = (UserSettings)bf.Deserialize(file);
        // The read stream is closed before File.Create opens the same path, so the file is no
        // longer held open when it is rewritten.
        file.Close();

        data.personalizedAds = newValue;
        // The local time of the change, stored as text in the form year-month-day-hour:minute.
        data.dateAndTime = System.DateTime.Now.ToString("yyyy-MM-dd-HH:mm");

        using FileStream newFile = File.Create(Application.persistentDataPath + "/usersettings.minerush");
        bf.Serialize(newFile, data);
        newFile.Close();

    }

    private void PrivacyButtonClick()
    {
        // Opens the privacy policy page in the system browser.
        Application.OpenURL("http://studio.example/privacy-policy.html");
    }
    private void TcButtonClick()
    {
        Application.OpenURL("http://studio.example/terms-and-conditions.html");
    }
    private void CloseButtonClick()
    {
        settingsCanvas.gameObject.SetActive(false);
    }

    private void SettingsButtonClick()
    {
        // SetIsOnWithoutNotify keeps ConsentToggleClick from firing, so opening the panel does not
        // rewrite the file or its timestamp.
        consentToggle.SetIsOnWithoutNotify(GetConsent());
        settingsCanvas.gameObject.SetActive(true);
    }
}
