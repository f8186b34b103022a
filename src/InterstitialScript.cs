/*
 * Shows an interstitial ad once after the player dies. This happens only when the remove-ads flag
 * file is absent or false and a PlayerPrefs counter, raised once per Start, has reached 7. The
 * consent choice read from usersettings.minerush sets both the AppLovin consent flag and the ad
 * request's "npa" extra.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.AppLovin;
using UnityEngine;

public class InterstitialScript : MonoBehaviour
{
    private InterstitialAd interstitialAd;
    private bool AdHasBeenShown;
    private bool runAd;

    private void Start()
    {
        
        runAd = false;
        
        // Same bananpung.minerush check as in InAppPurchases: a stored true flag skips both
        // counting and ads.
        if(!bananPung())
        {
            // GetInt returns 0 for a missing key, so a first run falls to the else and starts at
            // 1; six more starts then reach 7.
            if (PlayerPrefs.GetInt("AdCounter") >= 1)
            {
                PlayerPrefs.SetInt("AdCounter", PlayerPrefs.GetInt("AdCounter") + 1);
            }

            else
            {
                PlayerPrefs.SetInt("AdCounter", 1);
            }

            // The counter is reset only in GameOver when an ad is shown, so if no ad loaded it
            // keeps climbing and every later start requests an ad.
            if (PlayerPrefs.GetInt("AdCounter") >= 7)
            {
                runAd = true;
                InitializeAd();
            }
        }
    }
    
    private bool bananPung()
    {
        if (File.Exists(Application.persistentDataPath + "/bananpung.minerush"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream stream = File.Open(Application.persistentDataPath + "/bananpung.minerush", FileMode.Open);
            BananPung banan = (BananPung) formatter.Deserialize(stream);
            stream.Close();
            return banan.bananflugor;
        }

        return false;
    }
    
    private void InitializeAd()
    {

        string androidAppID = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
        MobileAds.Initialize(androidAppID);
        
        RequestInterstitialAd();
    }
    
    private void RequestInterstitialAd()
    {
        string androidAdvertID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        interstitialAd = new InterstitialAd(androidAdvertID);

        AppLovin.SetHasUserConsent( GetBoolConsentDecision() );

        AdRequest request = new AdRequest.Builder()
            .AddExtra( "npa", GetConsentDecision() )
            .Build();

        interstitialAd.LoadAd(request);
    }

    
    /// <summary>
    /// Maps the stored choice to the "npa" value: "1" (non-personalized) when personalizedAds is
    /// false, "0" otherwise. FileMode.Open requires the file to exist already.
    /// </summary>
    private string GetConsentDecision()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();
        FileStream stream = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);
        UserSettings personalAdsChoice = (UserSettings) formatter.Deserialize(stream);
        stream.Close();

        if (personalAdsChoice.personalizedAds == true)
            return "0";
        else
            return "1";
    }

    private bool GetBoolConsentDecision()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();
        FileStream stream = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);
        UserSettings personalAdsChoice = (UserSettings) formatter.Deserialize(stream);
        stream.Close();
        return personalAdsChoice.personalizedAds;
    }

    private void GameOver()
    {
        // The counter resets to 0 only if the ad has finished loading; otherwise nothing is shown.
        if (interstitialAd.IsLoaded())
        {
            PlayerPrefs.SetInt("AdCounter", 0);
            interstitialAd.Show();
        }
    }

    private void Update()
    {
        // Polled every frame. AdHasBeenShown limits this to one attempt per object, and runAd is
        // false whenever no ad was requested, which also means interstitialAd was never created.
        if (PlayerPrefs.GetString("DEAD") == "True" && !AdHasBeenShown && runAd)
        {
            AdHasBeenShown = true;
            GameOver();
        }
    }
}
