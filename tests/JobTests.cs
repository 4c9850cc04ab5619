/*
 * Drives a scene built by GameTest through launches, drops, button clicks, frames and waits, and
 * checks the results in Board's statics, the UI, PlayerPrefs and the console lines written by the
 * ad, sound, store, sign-in and analytics code. A second Launch inside a test stands for a
 * restart: the statics go back to their defaults, but the PlayerPrefs file and the captured log
 * remain. So anything that survives that second Launch must have been stored.
 */
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void StartShowsSplashThenMenuTutorialAndANewGame()
    {
        // The splash is checked after one frame but before Start, so it must already show on the
        // first frame.
        NewScene();
        scene.Frame();
        Assert.True(board.splash.activeSelf);
        Assert.True(scene.Start());
        Assert.False(board.splash.activeInHierarchy);
        Assert.True(board.tutorial.activeInHierarchy);
        Assert.Empty(Board.currentBalls);
        Assert.NotNull(scene.CentreBall);
        // With a fresh prefs file, Start leaves score 0, sound 1, ads 0 and tutorial 0.
        Assert.Equal((0, 1, 0, 0), (PlayerPrefs.GetInt("score"), PlayerPrefs.GetInt("sound"), PlayerPrefs.GetInt("ads"), PlayerPrefs.GetInt("tutorial")));
    }

    [Fact]
    public void DroppedBallsSpreadEvenlyAndANearDropGoesBack()
    {
        Launch();
        Drop(2, 90);
        Drop(3, 200);
        Drop(4, 300);
        // The three balls were dropped at 90, 200 and 300 degrees but sit at 0, 120 and 240, so
        // the ring re-spaces the balls evenly instead of keeping the drop angles.
        Assert.Equal(new[] { 0f, 120f, 240f }, Board.currentBalls.Select(b => b.currentAngle));
        var first = Board.currentBalls[1].controller.transform.position;
        // The ball at 120 degrees sits at (-1, 1.73), which fits a radius of 2: 2·cos120 = -1 and
        // 2·sin120 ≈ 1.732.
        Assert.Equal((-1f, 1.73f), ((float)System.Math.Round(first.x, 2), (float)System.Math.Round(first.y, 2)));
        var centre = scene.CentreBall;
        // This drop passes an extra 0.5 argument. It is accepted but adds no ball: the same centre
        // ball stays and goes back to the origin.
        Assert.True(scene.Drop(45, 0.5f));
        Assert.Equal(3, Board.currentBalls.Count);
        Assert.Same(centre, scene.CentreBall);
        Assert.Equal(0f, Vector3.SqrMagnitude(centre.transform.position));
    }

    [Fact]
    public void PlusBallMergesEqualNeighbours()
    {
        Launch();
        Drop(5, 0);
        Drop(5, 180);
        Drop(-1, 90);
        // A plus between two 5s leaves a single 6. The score is 5·36 = 180, shown both in the
        // score text and as a "+180" popup.
        Assert.Equal("6", Ring);
        Assert.Equal(5 * 36, Board.score);
        Assert.Equal("180", board.scoreText.text);
        Assert.Contains("+180", scene.popups);
    }

    [Fact]
    public void ThirteenthBallEndsTheGameAndKeepsTheHighScore()
    {
        Launch();
        Drop(5, 0);
        Drop(5, 180);
        Drop(-1, 90);
        // Drops eleven more balls numbered 11 to 21 at 29 to 319 degrees. Together with the 6 that
        // makes twelve balls, the point where "LAST SLOT!" is expected.
        for (int i = 1; i < 12; i++)
            Drop(i + 10, i * 29);
        Assert.Contains("LAST SLOT!", scene.popups);
        // The thirteenth ball ends the game. The ring empties and the score goes back to 0, while
        // 180 stays as the high score in the statics, in PlayerPrefs and on screen, and the game
        // count reaches 1.
        Drop(30, 355);
        Assert.Empty(Board.currentBalls);
        Assert.Equal((0, 180, "180"), (Board.score, Board.highScore, board.highscoreText.text));
        Assert.Equal((180, 1), (PlayerPrefs.GetInt("score"), PlayerPrefs.GetInt("count")));
        Assert.NotNull(scene.CentreBall);
        Launch();
        // After a relaunch the high score text is still 180, so it is read back from PlayerPrefs.
        Assert.Equal("180", board.highscoreText.text);
    }

    /// <summary>Below two balls the button warns; then it asks, no keeps all as it was, and yes goes on.</summary>
    void AskFirst(string button, string title)
    {
        // On an empty ring the button only shows the warning popup and opens no modal. Two drops
        // then give it enough balls to ask. The ring and centre ball are captured before the click
        // so that "no" can be shown to change neither.
        scene.popups.Clear();
        scene.Click(button);
        Assert.Equal(new[] { "Not enough numbers!" }, scene.popups);
        Assert.False(ModalOpen);
        Drop(2, 0);
        Drop(3, 180);
        var before = (Ring, scene.CentreBall);
        scene.Click(button);
        Assert.Equal(title, scene.modal.title.text);
        scene.Click("no");
        Assert.False(ModalOpen);
        Assert.Equal(before, (Ring, scene.CentreBall));
        scene.Click(button);
        scene.Click("yes");
        Assert.False(ModalOpen);
    }

    [Fact]
    public void UndoAsksThenGivesBackTheLastDropOncePerGame()
    {
        Launch();
        AskFirst("undo", "UNDO");
        // Undo takes back the last drop: the 3 leaves the ring and is the centre ball again.
        Assert.Equal("2", Ring);
        Assert.Equal("3", scene.CentreBall.tm.text);
        // A second undo in the same game is refused. After reset and "yes" the click succeeds
        // again, so a new game lifts the limit.
        Assert.False(scene.Click("undo"));
        Drop(2, 180);
        scene.Click("reset");
        scene.Click("yes");
        Assert.True(scene.Click("undo"));
    }

    [Fact]
    public void AddAsksThenSwapsTheCentreBallForAPlus()
    {
        Launch();
        AskFirst("add", "ADD A PLUS");
        // Add replaces the centre ball with a plus ball, and it works once per game.
        Assert.Equal("+", scene.CentreBall.tm.text);
        Assert.True(scene.CentreBall.thisBall.plus);
        Assert.False(scene.Click("add"));
    }

    [Fact]
    public void ResetAsksThenStartsANewGame()
    {
        Launch();
        AskFirst("reset", "RESTART");
        // Reset clears the ring, raises the stored game count to 1 and leaves exactly one
        // selectable ball.
        Assert.Empty(Board.currentBalls);
        Assert.Equal(1, PlayerPrefs.GetInt("count"));
        Assert.Single(Object.FindObjectsOfType<BallControl>(), b => b.selectable);
    }

    [Fact]
    public void SoundSwitchIsKeptForTheNextLaunch()
    {
        Launch();
        // Turning sound off is kept across a relaunch. The log is cleared so that only later lines
        // count: a drop writes no "Sound:" line until sound is switched back on.
        scene.Click("sound");
        Assert.Equal(scene.audio.audioOff, scene.audio.audioImage.color);
        Launch();
        Assert.False(AudioManager.audioOn);
        Assert.Equal(scene.audio.audioOff, scene.audio.audioImage.color);
        log.GetStringBuilder().Clear();
        Drop(2, 0);
        Assert.DoesNotContain("Sound:", log.ToString());
        scene.Click("sound");
        Drop(3, 0);
        Assert.Contains("Sound: drop", log.ToString());
    }

    [Fact]
    public void TutorialPagesAndDontShowAgain()
    {
        Launch();
        // Next goes to page two. With "don't show" ticked, next closes the tutorial, and it stays
        // closed after a relaunch.
        Assert.True(board.pageOne.activeInHierarchy);
        scene.Click("next");
        Assert.True(board.pageTwo.activeInHierarchy);
        scene.Click("dontshow");
        scene.Click("next");
        Assert.False(board.tutorial.activeInHierarchy);
        Launch();
        Assert.False(board.tutorial.activeInHierarchy);
    }

    [Fact]
    public void TextsAreTurkishWhenTheSystemIsTurkish()
    {
        Launch();
        Assert.Equal(("SCORE", "FREE VERSION"), (board.scoreTitle.text, board.connectionTitle.text));
        var culture = CultureInfo.CurrentUICulture;
        // Only the UI culture is switched, before Launch, so the texts are chosen when the scene
        // starts.
        CultureInfo.CurrentUICulture = new CultureInfo("tr-TR");
        try
        {
            Launch();
            Assert.Equal("SKOR", board.scoreTitle.text);
            scene.Click("undo");
            // On an empty ring undo shows the warning in Turkish.
            Assert.Contains("Yeterli sayı yok!", scene.popups);
        }
        finally
        {
            // The finally restores the culture even when an assertion fails, so later tests still
            // see English texts.
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void AdsLoadAndTheInterstitialShowsAfterUndoAndLoadsAgain()
    {
        // Start is used without Launch's wait so the add and undo buttons can be seen disabled
        // until the interstitial has loaded.
        NewScene();
        Assert.True(scene.Start());
        Assert.Contains("Ads: banner loaded", log.ToString());
        Assert.False(scene.buttons["add"].interactable || scene.buttons["undo"].interactable);
        scene.Wait(5);
        Assert.True(scene.buttons["add"].interactable && scene.buttons["undo"].interactable);
        Drop(2, 0);
        Drop(3, 180);
        scene.Click("undo");
        scene.Click("yes");
        // Exactly one interstitial is shown after undo. The later wait loads another one, which
        // add then shows as the second.
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("Ads: interstitial shown"));
        scene.Wait(5);
        scene.Click("add");
        scene.Click("yes");
        Assert.Equal(2, log.ToString().Split('\n').Count(l => l.StartsWith("Ads: interstitial shown")));
    }

    [Fact]
    public void RemoveAdsOnlyOnceTheStoreSaysBought()
    {
        NewScene();
        Assert.True(scene.Start());
        // While the store has not marked the item bought, both purchase and restore log a failure,
        // and ads, the buttons and the disabled state stay as they were.
        scene.Click("removeads");
        scene.Click("yes");
        scene.Click("restore");
        scene.Click("yes");
        Assert.Contains("Purchase failed", log.ToString());
        Assert.False(Board.adsRemoved);
        Assert.True(board.removeAds.activeInHierarchy);
        Assert.False(scene.buttons["add"].interactable || scene.buttons["undo"].interactable);
        // Once the item is marked bought, restore switches to premium, hides both store buttons
        // and destroys the banner.
        UnityPurchasing.MarkBoughtForTest(PurchaseManager.removeAdsId);
        scene.Click("restore");
        scene.Click("yes");
        Assert.Equal("PREMIUM", board.connectionTitle.text);
        Assert.False(board.removeAds.activeInHierarchy || board.restoreAds.activeInHierarchy);
        Assert.Contains("Ads: banner destroyed", log.ToString());
        scene.Wait(5);
        Assert.True(scene.buttons["add"].interactable && scene.buttons["undo"].interactable);
        GoOffline();
        log.GetStringBuilder().Clear();
        // Offline, this Launch still succeeds and writes no "Ads:" line, which shows that premium
        // survives the relaunch.
        Launch();
        Assert.DoesNotContain("Ads:", log.ToString());
        Assert.Equal("PREMIUM", board.connectionTitle.text);
    }

    [Fact]
    public void LeaderboardSignsInThenOpensAndScoresMeet()
    {
        // The first leaderboard click signs in and the second opens the leaderboard.
        Launch();
        scene.Click("leaderboard");
        Assert.True(Board.google);
        scene.Click("leaderboard");
        Assert.Contains("PlayGames: leaderboard", log.ToString());
        PlayGamesPlatform.Instance.ReportScore(500, "YOUR_LEADERBOARD_ID", ok => { });
        // A score of 500 reported to the leaderboard is pulled into PlayerPrefs on a silent
        // sign-in. A local 900 is then pushed up, so both sides end with the higher score.
        Launch();
        Assert.Contains("signed in silently", log.ToString());
        Assert.Equal((500, "500"), (PlayerPrefs.GetInt("score"), board.highscoreText.text));
        PlayerPrefs.SetInt("score", 900);
        Launch();
        long reported = 0;
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID", default, 1, default, default, d => reported = d.PlayerScore.value);
        Assert.Equal(900, reported);
    }

    [Fact]
    public void OfflineStaysOnTheSplash()
    {
        GoOffline();
        NewScene();
        // Offline, Start(500) returns false and the splash stays up.
        Assert.False(scene.Start(500));
        Assert.True(board.splash.activeInHierarchy);
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        Launch();
        scene.Click("rate");
        Assert.Contains("OpenURL: market://details?id=", log.ToString());
    }

    [Fact]
    public void PlayTimeEventsAfterFiveTenAndThirtyMinutes()
    {
        Launch();
        // Counts the "Analytics: Duration" lines written so far. Each minute runs 60 calls of
        // Frame(1), and the expected count is 0 before minute 5, 1 from 5 to 9, 2 from 10 to 29
        // and 3 at 30.
        int Events() => log.ToString().Split('\n').Count(l => l.StartsWith("Analytics: Duration"));
        for (int minute = 1; minute <= 30; minute++)
        {
            for (int i = 0; i < 60; i++)
                scene.Frame(1);
            Assert.Equal(minute < 5 ? 0 : minute < 10 ? 1 : minute < 30 ? 2 : 3, Events());
        }
    }
}
