/*
 * Checks the swim scene end to end through Play: distance, jumping, dashing, rivals drawn from a
 * ranking seeded in ncmb.json, the result panel and its timing, ads, items, name upload and
 * sharing. Tests start with Play.swim, which sets the best and play count before loading, or
 * withOwnRecord, which marks one ranking entry as the player's own. Assertions read the printed
 * log, Text contents, transforms, files and saved PlayerPrefs.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SwimTests
{
    // the player's own record is "mine"
    const string RANKING = "{\"ranking\": [{\"objectId\": \"mine\", \"name\": \"me\", \"score\": 50}, {\"objectId\": \"r1\", \"name\": \"alice\", \"score\": 100},"
        + " {\"objectId\": \"r2\", \"name\": \"bob\", \"score\": 450}, {\"objectId\": \"r3\", \"name\": \"eve\", \"score\": 700}, {\"objectId\": \"r4\", \"name\": \"carol\", \"score\": 9000}]}";

    /// <summary>
    /// KEY_RUN_ID is set before goSwim so the 50-point entry counts as the player's.
    /// </summary>
    static Play withOwnRecord()
    {
        var play = new Play(RANKING);
        PlayerPrefs.SetString("KEY_RUN_ID", "mine");
        play.run("press goSwim");
        return play;
    }

    [Fact]
    public void loadShowsBestNameAndSpeed()
    {
        using var play = new Play();
        PlayerPrefs.SetInt("KEY_RUN_HISCORE", 1234);
        PlayerPrefs.SetString("KEY_RUN_NAME", "kuma");
        string shown = play.run("press goSwim", "wait 0.1");
        // A best of 1234 shows as 000001.234m, the stored integer divided by 1000 with six digits
        // before the point.
        Assert.Contains("hiscoreText: 000001.234m", shown);
        Assert.Contains("playerText: 00.001m/ms", shown);
        Assert.Contains("ads: initialised", shown);
        // The predicate accepts any InputField, so this is the first one found.
        Assert.Equal("kuma", Program.find<InputField>(f => true).text);
    }

    [Fact]
    public void distanceGrowsAndBackgroundScrolls()
    {
        using var play = Play.swim();
        play.run("wait 1");
        string first = play.text("scoreText");
        play.run("wait 1");
        // Ordinal comparison suffices because the score text is zero-padded, so a longer distance
        // sorts later.
        Assert.True(string.CompareOrdinal(play.text("scoreText"), first) > 0);
        // About 2 s after loading, the background group has moved roughly 2 units left.
        Assert.InRange(play.obj("backGroundGroup").transform.position.x, -2.2f, -1.8f);
    }

    [Fact]
    public void jumpRisesAndLandsOnceAtATime()
    {
        using var play = Play.swim();
        Transform player = play.obj("player").transform;
        Assert.Contains("sound: jump", play.run("press jump", "wait 0.3"));
        Assert.True(player.position.y > 0);
        // A second press in mid-air leaves the vertical speed unchanged, so only one jump runs at
        // a time.
        float speed = player.GetComponent<Rigidbody2D>().velocity.y;
        play.run("press jump");
        Assert.Equal(speed, player.GetComponent<Rigidbody2D>().velocity.y);
        play.run("wait 1");
        // The stub physics lands the player at the height it had on its first step, -1.5.
        Assert.Equal(-1.5f, player.position.y);
    }

    [Fact]
    public void dashRaisesEveryRate()
    {
        using var play = Play.swim();
        play.run("press dash");
        Assert.NotNull(play.obj("salmon"));
        string shown = play.run("wait 0.8");
        Assert.Contains("sound: dash", shown);
        // The speed text goes from 00.001 to 00.002 m/ms after the dash.
        Assert.Contains("playerText: 00.002m/ms", shown);
        Assert.Null(play.obj("salmon"));
        Assert.NotNull(play.obj("dashParticle"));
        // Animation and background scroll speed both become 1.01.
        Assert.Equal(1.01f, play.obj("playerSprite").GetComponent<Animator>().speed);
        Assert.Equal(1.01f, Program.find<BackGroundGroup>(b => true).speed);
    }

    [Fact]
    public void rivalIsTheNextPlayerAboveAndAttacks()
    {
        using var play = withOwnRecord();
        // The rival is the entry just above the player's 50, alice at 100, ranked 4th behind
        // carol, eve and bob; about 8 s later it attacks.
        string shown = play.run("wait 10.1");
        Assert.Contains("nameText: alice\nrankText: 4th", shown);
        Assert.Contains("sound: attack", play.run("wait 8"));
    }

    [Theory]
    [InlineData("{}", "your soul!", "1st")]
    [InlineData("not json", "tom", "?th")]
    public void rivalWithoutRecordAbove(string ncmb, string name, string rank)
    {
        // {} has no ranking, so the rival is your soul! at 1st; text that is not JSON gives tom
        // with the unknown rank ?th.
        using var play = Play.swim(ncmb);
        Assert.Contains("nameText: " + name + "\nrankText: " + rank, play.run("wait 10"));
    }

    [Fact]
    public void rivalHitEndsTheRunWithANewBest()
    {
        // No entry is the player's, so the first rival is alice at 100, whose hit ends the run
        // well short of carol's 999999.
        using var play = Play.swim("{\"ranking\": [{\"name\": \"alice\", \"score\": 100}, {\"name\": \"carol\", \"score\": 999999}]}");
        string shown = play.run("wait 25");
        Assert.Contains("sound: damage", shown);
        // The hit tips the player over to 90 degrees.
        Assert.Equal(90f, play.obj("player").transform.eulerAngles.z);
        Assert.Contains("resultPanel: shown", shown);
        Assert.Contains("menuPanel: shown", shown);
        int best = PlayerPrefs.GetInt("KEY_RUN_HISCORE", 0);
        // The new best beats alice's 100 but not carol's 999999, so the uploaded record ranks 2nd
        // of 3, the two seeded entries plus this one.
        Assert.True(best > 100);
        Text hiscore = play.obj("resultHiScoreText").GetComponent<Text>();
        Assert.Equal("HI SCORE " + play.text("resultScoreText"), hiscore.text);
        Assert.Equal(0f, hiscore.color.g);
        Assert.Contains("\"score\":" + best + ",\"objectId\":\"" + PlayerPrefs.GetString("KEY_RUN_ID", "") + "\"", File.ReadAllText("ncmb.json"));
        Assert.Equal("000002", play.text("resultRankText"));
        Assert.Equal("000003", play.text("resultAllText"));
        // The result also saves the screenshot that sharing attaches.
        Assert.True(File.Exists("evlelix_kumarunning.png"));
        // No ad follows a run that sets a new best.
        Assert.DoesNotContain("ad: shown", shown);
    }

    [Fact]
    public void resultComesInItsTimesAndRankCountsOnlyHigherBests()
    {
        // Rank 2 means only carol's 9000 counts above a best of 5000; the tied entry does not.
        using var play = Play.swim("{\"ranking\": [{\"name\": \"tie\", \"score\": 5000}, {\"name\": \"carol\", \"score\": 9000}]}", 5000);
        Transform panel = play.obj("resultPanel").transform;
        // Frames are stepped singly until the hit prints, so the later waits are timed from the
        // hit.
        while (!play.printed.Contains("sound: damage"))
        {
            Engine.frame(1.0f / 60);
        }
        // The panel is still at scale 0 at 1.4 s after the hit and fully open at 2.1 s.
        play.run("wait 1.4");
        Assert.Equal(0f, panel.localScale.x);
        play.run("wait 0.7");
        Assert.Equal(1f, panel.localScale.x);
        play.run("wait 0.4");
        // the counters roll until 2.6 s
        Assert.NotEqual("000002", play.text("resultRankText"));
        Assert.NotEqual("000003", play.text("resultAllText"));
        // At 2.5 s the counters still differ from their final values; at 2.7 s they have settled.
        play.run("wait 0.2");
        Assert.Equal("000002", play.text("resultRankText"));
        Assert.Equal("000003", play.text("resultAllText"));
        // The run does not beat 5000, so the kept best shows as 000005.000m.
        Assert.Equal("HI SCORE 000005.000m", play.text("resultHiScoreText"));
    }

    [Fact]
    public void backendErrorShowsUnknownRank()
    {
        using var play = Play.swim("not json");
        string shown = play.run("wait 25");
        // Ranking data that is not JSON prints an error and leaves both counts as question marks.
        Assert.Contains("ranking send error", shown);
        Assert.Equal("??????", play.text("resultRankText"));
        Assert.Equal("??????", play.text("resultAllText"));
    }

    [Theory]
    [InlineData(2, 5000, true)]
    [InlineData(2, 0, false)]
    [InlineData(3, 5000, false)]
    public void adOnEveryThirdPlayWithoutANewBest(int plays, int best, bool ad)
    {
        // The ad needs a play count of 2 before this run and a best of 5000 that it does not beat;
        // best 0 lets the run set a new best, and count 3 misses the ad.
        using var play = Play.swim(null, best, plays);
        Assert.Equal(ad, play.run("wait 22").Contains("ad: shown"));
    }

    [Fact]
    public void rivalsJumpedOverJoinUntilTheRunIsCleared()
    {
        using var play = withOwnRecord();
        // Each cleared rival lowers numText by one and joins as a follower: x9 after the first,
        // then eve ranked 2nd comes next.
        play.clearRival();
        Assert.Equal("x9", play.text("numText"));
        Assert.NotNull(play.obj("follower"));
        Assert.Contains("nameText: eve\nrankText: 2nd", play.run("wait 2.5"));

        for (int i = 2; i <= 10; i++)
        {
            play.clearRival();
        }
        Assert.Equal("x0", play.text("numText"));
        Assert.Equal(10, Engine.objects.Count(o => o.name == "follower"));
        Transform player = play.obj("player").transform;
        // After the tenth, the player holds at x -2 for a while, then moves to 0 and the result
        // shows with no damage.
        Assert.DoesNotContain("resultPanel: shown", play.run("wait 4.5"));
        Assert.Equal(-2f, player.position.x);
        Assert.Contains("resultPanel: shown", play.run("wait 2.5"));
        Assert.Equal(0f, player.position.x, 0.01f);
        Assert.DoesNotContain("sound: damage", play.printed);
    }

    [Fact]
    public void tappedItemFliesAway()
    {
        using var play = Play.swim();
        // 744 and 702 lie -216 and 162 pixels from the screen middle; times 5/540 the stub camera
        // turns them into (-2, 1.5) from the camera.
        play.run("tap 744 702", "wait 1");
        // The tapped item rises above 1.5 within a second and is gone about 2 s after the tap.
        Assert.True(play.obj("item").transform.position.y > 1.5f);
        play.run("wait 1.1");
        Assert.Null(play.obj("item"));
    }

    [Fact]
    public void touchedItemIsTaken()
    {
        using var play = Play.swim();
        // Jumping into the item takes it within 0.4 s.
        play.run("press jump", "wait 0.4");
        Assert.Null(play.obj("item"));
    }

    [Fact]
    public void nameIsSavedAndUploadedWithTheBest()
    {
        // With a stored best of 1500, setting the name saves it to prefs and uploads it with that
        // best under the player's id.
        using var play = Play.swim(null, 1500);
        play.run("name kuma");
        Assert.Equal("kuma", PlayerPrefs.GetString("KEY_RUN_NAME", ""));
        string id = PlayerPrefs.GetString("KEY_RUN_ID", "");
        Assert.Contains("{\"name\":\"kuma\",\"score\":1500,\"objectId\":\"" + id + "\"}", File.ReadAllText("ncmb.json"));
    }

    [Theory]
    [InlineData("en-US", "#RunJumpBear")]
    [InlineData("ja-JP", "#くまランナー")]
    public void shareSendsDistanceHashtagAndScreenshot(string culture, string hashtag)
    {
        CultureInfo before = CultureInfo.CurrentUICulture;
        // The hashtag follows CurrentUICulture, so it is swapped here and restored in finally for
        // later tests.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try
        {
            using var play = Play.swim();
            string shown = play.run("press goShare");
            // A fresh run has distance 0, so the shared text starts with zeros.
            Assert.Contains("share: 000000.0", shown);
            // The link rides in the text, the url argument is empty, and the image is the
            // screenshot in the working folder.
            Assert.Contains(" \n" + hashtag + " \nAndroid-> https://share.example/app |  | " + Path.Combine(Directory.GetCurrentDirectory(), "evlelix_kumarunning.png"), shown);
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }

    [Fact]
    public void menuButtonsRetryGoHomeAndOpenLinks()
    {
        using var play = Play.swim();
        Assert.Contains("scene: SwimScene", play.run("press retry"));
        Assert.Contains("browser: https://example.org/", play.run("press goApp https://example.org/"));
        Assert.Contains("scene: MainScene", play.run("press goHome"));
    }

    [Theory]
    [InlineData(0, "?th")]
    [InlineData(1, "1st")]
    [InlineData(2, "2nd")]
    [InlineData(3, "3rd")]
    [InlineData(4, "4th")]
    public void rankTexts(int rank, string shown)
    {
        // Human is built without a scene; rank 0 gives ?th, 1 to 3 take st, nd and rd, and 4 takes
        // th.
        Human human = new GameObject("rival").AddComponent<Human>();
        human.nameText = new GameObject("nameText").AddComponent<Text>();
        human.rankText = new GameObject("rankText").AddComponent<Text>();
        human.setup("alice", rank, 0);
        Assert.Equal("alice", human.nameText.text);
        Assert.Equal(shown, human.rankText.text);
    }
}
