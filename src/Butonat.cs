/*
 * Runs one round of a shape game: Armik-tagged objects approach, and each button method (Rreth,
 * Katror, Trekend) destroys the nearest one and scores a point if its clone name matches, or ends
 * the round if it does not. Start freezes time behind the start panel until Play or GameStart sets
 * timeScale back to 1. Gameover freezes time, shows the go panel and may show an interstitial ad.
 * Continue plays a rewarded video, whose reward event runs Cmimi to clear the board and resume the
 * round.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class Butonat : MonoBehaviour
{
    private GameObject go;
    private GameObject st;
    private GameObject pau;
    public GameObject conti;

    public Format con;
    /// <summary>
    /// Static, so it keeps its value when Restart reloads "Main"; Gameover sets it back to 0 after
    /// showing the interstitial.
    /// </summary>
    static int sceneCounter = 0;

    public static InterstitialAd intAd = null;
    public static RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Set only by the reward event, so Cmimi does nothing until a video has paid out.
    /// </summary>
    private bool endReward;
    private int pike;

    public Text score;
    public Text highscore;

    /// <summary>
    /// go and st must be found before Fillo toggles them, and rewardBasedVideo must be assigned
    /// before LoadRewardAds uses it.
    /// </summary>
    void Start()
    {
        go = GameObject.FindGameObjectWithTag("go");
        st = GameObject.FindGameObjectWithTag("start");

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        LoadInterstatialAds();
        LoadRewardAds();

        Fillo();
        Score();

        LoadRewardAds();

        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
    }

    /// <summary>
    /// The reward ad object is the library's shared instance and outlives this scene, so the
    /// handlers are removed here to stop a destroyed component getting its events.
    /// </summary>
    void OnDestroy()
    {
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        intAd.Destroy();
    }

    void LoadInterstatialAds()
    {
        string adUnitId = "ca-app-pub-3940256099942544/1033173712";
        intAd = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();
        intAd.LoadAd(request);
    }

    void LoadRewardAds()
    {
        string adUnitId = "ca-app-pub-3940256099942544/5224354917";
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        conti.SetActive(false);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
        endReward = true;
        conti.SetActive(false);
        Cmimi();
    }

    void Score()
    {
        score.text = "Score  " + pike.ToString();
    }

    void OnTriggerEnter(Collider plat)
    {
        if(plat.gameObject.tag == "Armik")
        {
            Gameover();
            
        }
    }

    public void Continue()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            
        }
    }


    /// <summary>
    /// Destroys every Armik object so the round restarts with an empty board, then resumes at 0.6
    /// speed and has Format spawn one new shape.
    /// </summary>
    void Cmimi()
    {
        if (endReward)
        {
            Time.timeScale = 0.6f;
            go.SetActive(false);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Armik");
            for (int i = 0; i < enemies.Length; i++)
                Destroy(enemies[i]);
            con.Create();
        }
    }

    public void Restart()
    {
        sceneCounter++;
        SceneManager.LoadScene("Main");
    }

    public void Gameover()
    {
        
        go.SetActive(true);
        Time.timeScale = 0f;

        // Needs at least four restarts since the last interstitial and a loaded ad: after four
        // Restart calls, the next game over shows it and resets the count.
        if (sceneCounter >= 4 && intAd.IsLoaded())
        {
            intAd.Show();
            sceneCounter = 0;
        }

        // GetInt returns 0 when "high" is missing, so the first score above 0 is stored.
        if (PlayerPrefs.GetInt("high") < pike)
        {
            PlayerPrefs.SetInt("high", pike);
        }
        highscore.text = "best score " + PlayerPrefs.GetInt("high");
    }

    public void GameStart()
    {
        st.SetActive(false);
        Time.timeScale = 1f;
    }

    public void Fillo()
    {
        go.SetActive(false);
        st.SetActive(true);
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Compares squared distances, so the limit of 350 reaches about 18.7 units. An enemy 10 away
    /// (100) qualifies, one 20 away (400) does not. Returns null if none is in range.
    /// </summary>
    GameObject FindEnemy()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Armik");

        GameObject closestEnemy = null;
        float closestDistance = 350;
        Vector3 curPos = transform.position;
        foreach (GameObject enemy in enemies)
        {
            Vector3 distance = enemy.transform.position - curPos;
            float distToEnemy = distance.sqrMagnitude;
            if (distToEnemy < closestDistance)
            {
                closestEnemy = enemy;
                closestDistance = distToEnemy;
            }
        }
        return closestEnemy;
    }

    public void Rreth()
    {
        // With no enemy in range, ?. gives null, neither branch runs and the tap is ignored.
        if (FindEnemy()?.name == "rreth(Clone)")
        {
            Destroy(FindEnemy());
            pike = pike + 1;
            Score();
        }
        else if (FindEnemy()?.name == "katror(Clone)" || FindEnemy()?.name == "trekend(Clone)")
        {
            Gameover();
        }

    }

    public void Katror()
    {
        if (FindEnemy()?.name == "katror(Clone)")
        {
            Destroy(FindEnemy());
            pike = pike + 1;
            Score();
        }
        else if (FindEnemy()?.name == "rreth(Clone)" || FindEnemy()?.name == "trekend(Clone)")
        {
            Gameover();
        }

    }

    public void Trekend()
    {
        if (FindEnemy()?.name == "trekend(Clone)")
        {
            Destroy(FindEnemy());
            pike = pike + 1;
            Score();
        }
        else if (FindEnemy()?.name == "katror(Clone)" || FindEnemy()?.name == "rreth(Clone)")
        {
            Gameover();
        }

    }

    public void Play()
    {
        GameStart();
    }

}
