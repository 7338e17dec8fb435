/*
 * Drives the same shape round as Butonat. The start panel holds time at 0 until StartGame.
 * Matching taps on Rreth, Katror or Trekend score points, while a wrong shape or an Armik
 * collision calls GameOver. GameOver updates the stored best score and may show an interstitial. A
 * rewarded video through Continue leads to Cmimi, which clears the shapes and resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class Pergjithshem: MonoBehaviour
{
    private GameObject go;
    private GameObject st;
    private int piket;
    private bool endReward;
    /// <summary>
    /// Static, so restart counts survive scene reloads until GameOver shows the interstitial.
    /// </summary>
    static int sceneCounter = 0;

    public Text score;
    public Text highScore;
    public Format con;
    public GameObject conti;

    public static InterstitialAd intAd;
    public static RewardBasedVideoAd rewardBasedVideo;

    // Start is called before the first frame update
    void Start()
    {
        go = GameObject.FindGameObjectWithTag("go");
        st = GameObject.FindGameObjectWithTag("start");
        Score();
        Fillimi();
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        LoadInterstatialAds();
        LoadRewardAds();

        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
    }
    /// <summary>
    /// Unsubscribes from the shared reward ad instance, which lives on after this object is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        intAd.Destroy();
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

    void Fillimi()
    {
        // A timeScale of 0 stops physics and scaled time until StartGame sets it to 1.
        Time.timeScale = 0;
        go.SetActive(false);
        st.SetActive(true);
    }

    public void StartGame()
    {
        Time.timeScale = 1;
        st.SetActive(false);
    }

    void GameOver()
    {
        Time.timeScale = 0;
        go.SetActive(true);

        // Shown only once four or more restarts have been counted and the ad has loaded; the count
        // then starts again from 0.
        if (sceneCounter >= 4 && intAd.IsLoaded())
        {
            intAd.Show();
            sceneCounter = 0;
        }

        // The best score is kept across sessions under "high"; a missing key reads as 0.
        if(PlayerPrefs.GetInt("high") < piket)
        {
            PlayerPrefs.SetInt("high", piket);
        }
        highScore.text = "best score " + PlayerPrefs.GetInt("high");
    }

    public void Continue()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }
    public void Restart()
    {
        sceneCounter++;
        SceneManager.LoadScene("Main");
    }

    void Score()
    {
        score.text = "Score " + piket.ToString();

    }
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Armik")
        {
            GameOver();
        }
    }

    /// <summary>
    /// Returns the nearest Armik object whose squared distance is under 350, about 18.7 units, or
    /// null if there is none.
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

    /// <summary>
    /// Runs only after a reward. It removes all Armik objects, hides the go panel, resumes at 0.6
    /// speed and spawns a new shape through Format.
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

    void LoadInterstatialAds()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        intAd = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();
        intAd.LoadAd(request);
    }

    void LoadRewardAds()
    {
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void Rreth()
    {
        // A matching name destroys that enemy and adds one point. Another shape name ends the
        // round, and null, meaning nothing in range, does nothing.
        if (FindEnemy()?.name == "rreth(Clone)")
        {
            Destroy(FindEnemy());
            piket = piket + 1;
            Score();
        }
        else if (FindEnemy()?.name == "katror(Clone)" || FindEnemy()?.name == "trekend(Clone)")
        {
            GameOver();
        }

    }

    public void Katror()
    {
        if (FindEnemy()?.name == "katror(Clone)")
        {
            Destroy(FindEnemy());
            piket = piket + 1;
            Score();
        }
        else if (FindEnemy()?.name == "rreth(Clone)" || FindEnemy()?.name == "trekend(Clone)")
        {
            GameOver();
        }

    }

    public void Trekend()
    {
        if (FindEnemy()?.name == "trekend(Clone)")
        {
            Destroy(FindEnemy());
            piket = piket + 1;
            Score();
        }
        else if (FindEnemy()?.name == "katror(Clone)" || FindEnemy()?.name == "rreth(Clone)")
        {
            GameOver();
        }



    }

    public void Play()
    {
        StartGame();
    }

}
