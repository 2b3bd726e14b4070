/*
 * Runs the program in a throwaway working folder with its console output captured. The constructor
 * switches the current directory and Console.Out, seeds ncmb.json when given, and calls
 * Program.start; run feeds commands to Program.run and returns only their output; Dispose restores
 * both and deletes the folder. Since this swaps process-wide state, parallel test runs are turned
 * off.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the example started in a fresh working folder, its output captured
public sealed class Play : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string home = Directory.GetCurrentDirectory();
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    public Play(string ncmb = null)
    {
        Directory.SetCurrentDirectory(this.folder);
        if (ncmb != null)
        {
            File.WriteAllText("ncmb.json", ncmb);
        }
        Console.SetOut(this.output);
        Program.start();
    }

    public static Play swim(string ncmb = null, int best = 0, int plays = 0)
    {
        var play = new Play(ncmb);
        // Set after start but before goSwim, so the swim scene reads them when it loads.
        PlayerPrefs.SetInt("KEY_RUN_HISCORE", best);
        PlayerPrefs.SetInt("KEY_RUN_PLAYCNT", plays);
        play.run("press goSwim", "wait 0.1");
        return play;
    }

    // what the commands printed
    public string run(params string[] commands)
    {
        // Marks where the log ends so only the new output is returned.
        int from = this.output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Program.run(command);
        }
        return this.output.ToString().Substring(from);
    }

    public string printed => this.output.ToString();

    /// <summary>
    /// When several objects share a name, the last in Engine.objects is taken.
    /// </summary>
    public GameObject obj(string name) => Engine.objects.LastOrDefault(o => o.name == name);

    public string text(string name) => this.obj(name).GetComponent<Text>().text;

    // waits for the next rival to end (20 s at most), jumping when it slides in on the ground
    public void clearRival()
    {
        string left = this.text("numText");
        // 1200 frames of 1/60 s make the 20 s limit; the loop stops early once numText changes.
        for (int frame = 0; frame < 1200 && this.text("numText") == left; frame++)
        {
            Engine.frame(1.0f / 60);
            // With no enemy the point (9, 9) fails every check, so no jump is pressed.
            Vector3 at = Engine.objects.FirstOrDefault(o => o.tag == "Enemy")?.transform.position ?? new Vector3(9, 9, 0);
            if (at.x <= -0.9f && at.y < -1 && this.obj("player").transform.position.y <= -1.5f)
            {
                this.run("press jump");
            }
        }
    }

    public void Dispose()
    {
        Console.SetOut(this.console);
        Directory.SetCurrentDirectory(this.home);
        Directory.Delete(this.folder, true);
    }
}
