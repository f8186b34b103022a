/*
 * Keeps one banner-ad controller alive across scenes and polls saved files each frame to decide
 * whether a bottom banner should be shown. Awake hands the banner and its flag from any older
 * instance to the newest one. Update destroys the banner when the bananpung file's flag is set,
 * and otherwise requests a banner once a consent file exists. Ad events reset bannerExists so that
 * a failed or dismissed banner is requested again, and the user settings file decides whether
 * personalized ads are allowed.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GoogleMobileAds.Api;


public class BannerScript : MonoBehaviour
{
    private BannerView bannerView;
    public static BannerScript bannerScript;
    /// <summary>
    /// True from the moment a request starts or a banner loads, and false after a load failure,
    /// open, close or leaving the app, which lets Update request again.
    /// </summary>
    bool bannerExists;

    private void Awake()
    {
        if (bannerScript == null)
        {
            bannerScript = this;
            bannerExists = false;

            DontDestroyOnLoad(bannerScript);
        }

        else if (bannerScript != this)
        {
            // A newer instance takes over the old banner and flag before the old object is
            // destroyed, so the live banner is neither lost nor duplicated.
            bannerView = bannerScript.bannerView;
            bannerExists = bannerScript.bannerExists;

            Destroy(bannerScript.gameObject);

            bannerScript = this;

            DontDestroyOnLoad(bannerScript);
        }
    }

    private void Update()
    {
        if(BananPung())
        {
            if(bannerExists)
            {
                bannerView.Destroy();
            }
        }

        else if (bannerExists == false && ConsentExists())
        {
            // Set before the request starts so that later frames do not start a second request
            // while this one is loading.
            bannerExists = true;

            InitializeAd();
        }
    }

    bool BananPung()
    {
        // Runs every frame, and with no file it returns false, so ads stay allowed.
        if (File.Exists(Application.persistentDataPath + "/bananpung.minerush"))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream stream = File.Open(Application.persistentDataPath + "/bananpung.minerush", FileMode.Open);

            BananPung data = (BananPung)binaryFormatter.Deserialize(stream);
            stream.Close();

            return data.bananflugor;
        }

        return false;
    }

    bool ConsentExists()
    {
        // Only the file's presence counts, not its contents.
        if (File.Exists(Application.persistentDataPath + "/consentfile.minerush"))
        {
            return true;
        }

        return false;
    }

    public void InitializeAd()
    {
        //Mobile ads app ID
        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);

        RequestBanner();
    }

    private void RequestBanner()
    {
        //Adunit ID
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        // Removing any earlier banner first keeps a single banner view on screen.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        // Both consent helpers open usersettings.minerush, and File.Open throws if it is missing,
        // so that file must exist once the consent file does.
        GoogleMobileAds.Api.Mediation.AppLovin.AppLovin.SetHasUserConsent(GetBoolConsentDecision());

        AdRequest request = new AdRequest.Builder()
            .AddExtra("npa", GetConsentDecision())
            .Build();

        bannerView.LoadAd(request);
    }

    private void HandleOnAdLeavingApplication(object sender, EventArgs e)
    {
        bannerExists = false;
    }

    private void HandleOnAdClosed(object sender, EventArgs e)
    {
        bannerExists = false;
    }

    private void HandleOnAdOpened(object sender, EventArgs e)
    {
        bannerExists = false;
    }

    private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // Clearing the flag makes the next Update frame that finds consent request a fresh banner.
        bannerExists = false;
    }

    private void HandleOnAdLoaded(object sender, EventArgs e)
    {
        bannerExists = true;
    }

    //Retrieve the user settings and return a string containing whether consent is on or not
    string GetConsentDecision()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new SaveDataBinder();
        FileStream stream = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);

        UserSettings data = (UserSettings)binaryFormatter.Deserialize(stream);
        stream.Close();

        //personalizedAds is true which means that npa is 0(boolean has been negated)
        if (data.personalizedAds == true)
        {
            return "0";
        }

        else
        {
            return "1";
        }
    }

    //Retrieve the user settings and return a boolean containing whether consent is on or not
    bool GetBoolConsentDecision()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new SaveDataBinder();
        FileStream stream = File.Open(Application.persistentDataPath + "/usersettings.minerush", FileMode.Open);

        UserSettings data = (UserSettings)binaryFormatter.Deserialize(stream);
        stream.Close();

        return data.personalizedAds;
    }
}
