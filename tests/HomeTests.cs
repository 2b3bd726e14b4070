/*
 * Checks the home scene through Play: each test starts the program in a fresh working folder,
 * drives it with text commands such as wait and press, then reads positions, Text contents, files
 * and the printed log. The last test calls LimitUtils directly, without starting the program.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    [Fact]
    public void countdownIsRebuiltEveryFrame()
    {
        using var play = new Play();
        play.run("wait 0.1");
        // the date has passed, so the parts come out negative
        Regex countdown = new Regex(@"^-\d+ -?\d+:-?\d\d:-?\d\d$");
        Assert.Matches(countdown, play.text("remindText"));
        // Blanking the text proves the next frames write it again rather than setting it once.
        play.obj("remindText").GetComponent<Text>().text = "";
        play.run("wait 0.02");
        Assert.Matches(countdown, play.text("remindText"));
    }

    [Fact]
    public void charactersJumpAndCountdownSlidesIn()
    {
        using var play = new Play();
        play.run("wait 0.1");
        // At 0.1 s human01 is near 0 while human02 sits at -1, and the countdown starts about 45
        // below its resting place and nearly transparent; by 1.1 s it rests at 0 with full alpha.
        Assert.InRange(play.obj("human01").transform.position.y, -0.1f, 0.1f);
        Assert.Equal(-1f, play.obj("human02").transform.position.y);
        Text remind = play.obj("remindText").GetComponent<Text>();
        Assert.InRange(remind.transform.position.y, -46f, -44f);
        Assert.InRange(remind.color.a, 0.05f, 0.15f);

        play.run("wait 1");
        Assert.Equal(0f, remind.transform.position.y, 0.01f);
        Assert.Equal(1f, remind.color.a);
    }

    [Fact]
    public void trainingCountsUp()
    {
        using var play = new Play();
        Assert.Contains("muscleText: muscle x 2", play.run("press traning", "press traning"));
    }

    [Fact]
    public void aboutPanelOpensAndCloses()
    {
        using var play = new Play();
        Assert.Contains("aboutPanel: shown", play.run("press openAbout"));
        Assert.Contains("aboutPanel: hidden", play.run("press closeAbout"));
    }

    [Fact]
    public void linkOpensInTheBrowser()
    {
        using var play = new Play();
        Assert.Contains("browser: https://example.org/news", play.run("press goApp https://example.org/news"));
        // A link without a scheme is not an absolute URI, so the run prints the UriFormatException
        // instead of opening it.
        Assert.Contains("error: UriFormatException", play.run("press goApp example.org"));
    }

    [Fact]
    public void startLoadsTheSwimScene()
    {
        using var play = new Play();
        Assert.Contains("scene: SwimScene", play.run("press goSwim"));
        Assert.NotNull(play.obj("player"));
    }

    [Fact]
    public void testRecordIsWrittenOnLoad()
    {
        using var play = new Play();
        play.run("wait 0.1");
        // ncmb.json in the working folder serves as the backend store, and loading the home scene
        // puts a TestClass record in it.
        Assert.Contains("\"TestClass\":[{\"message\":\"Hello, NCMB!\"", File.ReadAllText("ncmb.json"));
    }

    [Fact]
    public void remainingTimeFormats()
    {
        // Rounding now down to a whole second leaves the limit just under 1 day 2:03:05 away when
        // it is read, so the expected parts are 1 2:03:04, or 26 hours in the HHMMSS form.
        long now = DateTime.Now.Ticks;
        var second = new DateTime(now - now % TimeSpan.TicksPerSecond);
        var limit = new LimitUtils(second.Add(new TimeSpan(1, 2, 3, 5)).ToString());
        Assert.Equal("1 2:03:04", limit.getRemindTime_DayHHMMSS());
        Assert.Equal("26:03:04", limit.getRemindTime_HHMMSS());
        // Pads to two digits: 5 gives 05.
        Assert.Equal("05", limit.int2Zero(5));
    }
}
