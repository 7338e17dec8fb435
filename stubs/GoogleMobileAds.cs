// Stand-in for Google's mobile ads SDK, an ad service that cannot be reached here. An ad unit id of
// the form ca-app-pub-<digits>/<digits> loads and any other fails, answered on the next frame; a shown
// ad is only written to standard output.
using System;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    // The stand-in's own base of both kinds of ad.
    public abstract class Ad
    {
        protected bool loaded;

        protected void Load(string adUnitId, Action failed)
        {
            SceneManager.nextFrame.Add(() =>
            {
                loaded = Regex.IsMatch(adUnitId, @"^ca-app-pub-\d+/\d+$");
                if (!loaded)
                    failed();
            });
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Console.WriteLine(GetType().Name + " shown");
                Shown();
            }
        }

        protected virtual void Shown()
        {
        }
    }

    public class InterstitialAd : Ad
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(adUnitId, () => { });
        }

        // Releases the ad: it can no longer be shown.
        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load(adUnitId, () => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs()));
        }

        // As if the video was watched to the end.
        protected override void Shown()
        {
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
