/*
 * Plays the scene "Main" from the host example through its typed commands and checks panels, time
 * scale, score texts, shape distances and ad states, one test per job of the game. Each test
 * begins with Host.Load, which rebuilds the scene with the controller under test, and wait
 * commands then step frames at 60 a second. PlayerPrefs, the rewarded video singleton and the
 * controllers' static fields outlive a scene load, so tests that depend on the best score set it
 * first.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the game, played through the host example's scene "Main". The scripts keep static
/// state, so these tests stay in one class and run one after another.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Each theory runs once with each of the two controllers.
    /// </summary>
    public static TheoryData<Type> controllers = new TheoryData<Type> { typeof(Butonat), typeof(Pergjithshem) };
    static readonly string[] kinds = { "rreth", "katror", "trekend" };

    /// <summary>
    /// Butonat writes two spaces after "Score", Pergjithshem one.
    /// </summary>
    static string Score(Type controller, int points) => (controller == typeof(Butonat) ? "Score  " : "Score ") + points;

    static GameObject[] Shapes() => GameObject.FindGameObjectsWithTag("Armik");

    /// <summary>
    /// Orders the shapes by distance to the player and strips the "(Clone)" that Instantiate adds,
    /// which leaves the kind name.
    /// </summary>
    static string Nearest() => Shapes().OrderBy(Host.Distance).First().name.Replace("(Clone)", "");

    /// <summary>
    /// After 5 s of play the first shape is 15 units away, within reach; it reaches the player at
    /// about 6.2 s and the second at about 7.2 s.
    /// </summary>
    static void PlayToReach(Type controller)
    {
        Host.Load(controller);
        Host.Run("play");
        // This steps 300 frames of 1/60 s each.
        Host.Run("wait 5");
    }

    static void LoadVideo(string adUnitId)
    {
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), adUnitId);
        // The stub answers a load on the next frame, so the six frames of 0.1 s are enough.
        Host.Run("wait 0.1");
    }

    [Theory, MemberData(nameof(controllers))]
    public void RoundStartsPausedWithOneShapeAndBothAdsRequested(Type controller)
    {
        Host.Load(controller);
        // Six frames give the ad requests their answers, while the time scale of 0 keeps the shape
        // where it spawned.
        Host.Run("wait 0.1");
        Assert.True(Host.start.activeSelf);
        Assert.False(Host.gameOver.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Score(controller, 0), Host.score.text);
        GameObject shape = Assert.Single(Shapes());
        Assert.Contains(Nearest(), kinds);
        // The shape spawned at spawnOnStart, z = -40, and the player is at 0.
        Assert.Equal(40, Host.Distance(shape));
        bool served = controller == typeof(Butonat);
        Assert.Equal(served, RewardBasedVideoAd.Instance.IsLoaded());
        // intAd is static, so it is read with a null target.
        Assert.Equal(served, ((InterstitialAd)controller.GetField("intAd").GetValue(null)).IsLoaded());
        Assert.Equal(served, Host.conti.activeSelf);
    }

    [Theory, MemberData(nameof(controllers))]
    public void PlayHidesTheStartPanelAndRunsTime(Type controller)
    {
        Host.Load(controller);
        Host.Run("play");
        Assert.False(Host.start.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ShapesApproachEverFasterOnlyWhileTimeRuns()
    {
        Host.Load(typeof(Butonat));
        GameObject shape = Shapes()[0];
        Host.Run("wait 1");
        // Before play the time scale is 0, so these frames move nothing and do not advance
        // timeSinceLevelLoad.
        Assert.Equal(40, Host.Distance(shape));
        Host.Run("play");
        Host.Run("wait 1");
        float first = 40 - Host.Distance(shape);
        Host.Run("wait 1");
        // With speed 2 the velocity is 2 × t, so the distance covered is about t²: 1 unit in the
        // first second and 3 in the second.
        Assert.True(40 - first - Host.Distance(shape) > first);
        // timeSinceLevelLoad is 2 here because the paused second did not count, so velocity.z is
        // about 4, checked to 3 decimal places.
        Assert.Equal(2 * Time.timeSinceLevelLoad, shape.GetComponent<Rigidbody>().velocity.z, 3);
    }

    [Fact]
    public void ShapePassingTheSpawnerSpawnsAnotherAtRespawnPoint()
    {
        Host.Load(typeof(Butonat));
        Host.Run("play");
        Host.Run("wait 3");
        GameObject[] shapes = Shapes();
        Assert.Equal(2, shapes.Length);
        Assert.Contains(shapes[1].name.Replace("(Clone)", ""), kinds);
        // The first shape covers the 8.5 units to the spawner's reach (radii 1 + 0.5) by about
        // 2.92 s, so the new shape, spawned 45 units away, has had under 0.1 s to move.
        Assert.True(Host.Distance(shapes[1]) > 44);
    }

    [Theory, MemberData(nameof(controllers))]
    public void ObjectNotTaggedArmikNeitherSpawnsNorEndsTheRound(Type controller)
    {
        Host.Load(controller);
        Host.Run("play");
        GameObject ball = new GameObject("ball");
        // A Collider defaults to radius 0.5 and is not a trigger, but the spawner and the player
        // are triggers, so the stub reports both contacts.
        ball.AddComponent<Collider>();
        ball.transform.position = Host.format.transform.position;
        Host.Run("wait 0.1");
        ball.transform.position = Host.player.transform.position;
        Host.Run("wait 0.1");
        Assert.Single(Shapes());
        Assert.False(Host.gameOver.activeSelf);
    }

    [Theory, MemberData(nameof(controllers))]
    public void RightButtonClearsTheNearestShapeAndScores(Type controller)
    {
        PlayToReach(controller);
        GameObject nearest = Shapes().OrderBy(Host.Distance).First();
        // Nearest gives the bare kind name, which is also the command that calls Rreth, Katror or
        // Trekend.
        Host.Run(Nearest());
        // The next shape is out of reach: a button does nothing.
        controller.GetMethod("Trekend").Invoke(Host.controller, null);
        // At 5 s the second shape has covered about 25 - 8.5 = 16.5 of its 45 units, so it is 28.5
        // away, beyond the 18.7 units of reach.
        Assert.DoesNotContain(nearest, Shapes());
        Assert.Equal(Score(controller, 1), Host.score.text);
        Assert.False(Host.gameOver.activeSelf);
    }

    [Theory, MemberData(nameof(controllers))]
    public void WrongButtonEndsTheRound(Type controller)
    {
        PlayToReach(controller);
        // Any kind other than the nearest shape's is a wrong button.
        Host.Run(kinds.First(kind => kind != Nearest()));
        Assert.True(Host.gameOver.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Theory, MemberData(nameof(controllers))]
    public void ShapeReachingThePlayerEndsTheRound(Type controller)
    {
        Host.Load(controller);
        Host.Run("play");
        // 7 s goes past 6.2 s, when the first shape comes within 1.5 units of the player.
        Host.Run("wait 7");
        Assert.True(Host.gameOver.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Theory, MemberData(nameof(controllers))]
    public void HigherScoreBecomesTheBestAndATieLeavesIt(Type controller)
    {
        // PlayerPrefs carries over between tests, so the best is reset here; round one raises it
        // from 0 to 1, and round two ties at 1.
        PlayerPrefs.SetInt("high", 0);
        for (int round = 0; round < 2; round++)
        {
            PlayToReach(controller);
            Host.Run(Nearest());
            // Three more seconds bring play to 8 s, past the second shape's arrival at about 7.2
            // s, so the round ends with a score of 1.
            Host.Run("wait 3");
            Assert.True(Host.gameOver.activeSelf);
            Assert.Equal("best score 1", Host.best.text);
            Assert.Equal(1, PlayerPrefs.GetInt("high"));
        }
    }

    [Theory, MemberData(nameof(controllers))]
    public void RewardedVideoContinuesTheRoundWithTheScoreKept(Type controller)
    {
        PlayToReach(controller);
        Host.Run(Nearest());
        Host.Run("wait 3");
        // The video is loaded only after the round has ended, with an id the stub accepts, and the
        // stub's Show raises OnAdRewarded at once.
        LoadVideo("ca-app-pub-1/1");
        Host.Run("continue");
        Assert.False(Host.conti.activeSelf);
        Assert.False(Host.gameOver.activeSelf);
        Assert.Equal(0.6f, Time.timeScale);
        Assert.Equal(40, Host.Distance(Assert.Single(Shapes())));
        Assert.Equal(Score(controller, 1), Host.score.text);
    }

    [Theory, MemberData(nameof(controllers))]
    public void VideoFailingToLoadHidesContinueAndContinueDoesNothing(Type controller)
    {
        Host.Load(controller);
        // The id fails the stub's pattern, so OnAdFailedToLoad is raised on the next frame, within
        // this 0.1 s.
        LoadVideo("none");
        Assert.False(Host.conti.activeSelf);
        Host.Run("play");
        Host.Run("wait 7");
        // With no video loaded, the stub's Show does nothing, so the round stays over.
        Host.Run("continue");
        Assert.True(Host.gameOver.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Theory, MemberData(nameof(controllers))]
    public void RestartStartsANewRoundAndKeepsTheBest(Type controller)
    {
        // The stored best of 3 is above anything scored here: the restart comes mid-round at 1,
        // and the next round ends at 7 s with 0.
        PlayerPrefs.SetInt("high", 3);
        PlayToReach(controller);
        Host.Run(Nearest());
        Host.Run("restart");
        Assert.Equal(Score(controller, 0), Host.score.text);
        Assert.True(Host.start.activeSelf);
        Assert.Single(Shapes());
        Host.Run("play");
        Host.Run("wait 7");
        Assert.Equal("best score 3", Host.best.text);
    }

    static bool InterstitialShownAfter(int restarts)
    {
        for (int i = 0; i < restarts; i++)
            Host.Run("restart");
        // Lets any pending interstitial request get the stub's answer, which comes on the next
        // frame.
        Host.Run("wait 0.1");
        ((Butonat)Host.controller).Gameover();
        // The stub's Show clears the loaded flag, so an ad that is no longer loaded after Gameover
        // was shown.
        return !Butonat.intAd.IsLoaded();
    }

    /// <summary>
    /// Butonat's interstitial only: Pergjithshem's ad unit ids are placeholders that never load.
    /// </summary>
    [Fact]
    public void InterstitialShowsFromTheFourthRestartOnAndTheCountStartsAgain()
    {
        Host.Load(typeof(Butonat));
        Assert.True(InterstitialShownAfter(4));
        // Three more restarts are not enough because the count starts again after a show; one more
        // then makes four since that show.
        Assert.False(InterstitialShownAfter(3));
        Assert.True(InterstitialShownAfter(1));
    }
}
