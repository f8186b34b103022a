// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api and its AppLovin mediation): no ad
// network is reached. Loading an ad succeeds at once (a banner fails when a test has set offline) and
// prints what was asked; Show and Destroy print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing in this stub, while the SDK's Initialize starts the Mobile Ads SDK before
        /// any ad is requested.
        /// </summary>
        public static void Initialize(string appId) { }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class AdRequest
    {
        internal Dictionary<string, string> extras = new Dictionary<string, string>();

        public override string ToString() =>
            string.Join(", ", extras.Select(e => e.Key + " " + e.Value)) + ", AppLovin consent " + Mediation.AppLovin.AppLovin.hasUserConsent;

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddExtra(string key, string value)
            {
                request.extras[key] = value;
                return this;
            }

            public AdRequest Build() => request;
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdPosition position;
        bool destroyed;
        // Only a test sets this: no network, so a banner fails to load.
        internal static bool offline;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner ad " + adUnitId + " at the " + position + ": " + request);
            if (offline) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            if (!destroyed) Debug.Log("Banner ad destroyed");
            destroyed = true;
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        /// <summary>
        /// Here the ad counts as loaded as soon as LoadAd returns; in the SDK the load completes
        /// later, over the network.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("Interstitial ad " + adUnitId + ": " + request);
            loaded = true;
        }

        public bool IsLoaded() => loaded;

        public void Show() => Debug.Log("Interstitial ad shown");
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        internal static bool hasUserConsent;

        public static void SetHasUserConsent(bool consent) => hasUserConsent = consent;
    }
}
