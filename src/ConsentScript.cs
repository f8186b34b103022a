/*
 * Asks the player whether ads may be personalized. Start wires both buttons and shows the canvas
 * only while consentfile.minerush is missing from persistentDataPath. Either button serializes a
 * UserSettings record to usersettings.minerush with BinaryFormatter. The record holds the choice
 * and the local time. The button then creates the empty marker file and hides the canvas.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class ConsentScript : MonoBehaviour
{
    public Canvas consentCanvas;
    public Button acceptButton, declineButton;

    // Start is called before the first frame update
    void Start()
    {
        acceptButton.onClick.AddListener(AcceptButtonClick);
        declineButton.onClick.AddListener(DeclineButtonClick);

        // the question is asked once: it shows until the consent file exists
        consentCanvas.gameObject.SetActive(!File.Exists(Application.persistentDataPath + "/consentfile.minerush"));
    }

    private void AcceptButtonClick()
    {
        SaveConsent(true);
    }

    private void DeclineButtonClick()
    {
        SaveConsent(false);
    }

    private void SaveConsent(bool personalizedAds)
    {
        BinaryFormatter bf = new BinaryFormatter();
        UserSettings data = new UserSettings();
        data.personalizedAds = personalizedAds;
        data.dateAndTime = System.DateTime.Now.ToString("yyyy-MM-dd-HH:mm");

        FileStream file = File.Create(Application.persistentDataPath + "/usersettings.minerush");
        bf.Serialize(file, data);
        file.Close();

        // The marker comes only after the settings are written, so if writing them throws, the
        // question is asked again on the next Start.
        File.Create(Application.persistentDataPath + "/consentfile.minerush").Close();
        consentCanvas.gameObject.SetActive(false);
    }
}
