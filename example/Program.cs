// The start: does the engine's part. It builds MainScene and SwimScene as their scene files would,
// loads MainScene and turns the commands read from standard input into frames, taps and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame of game time in seconds; wait counts frames of this length and tap advances
    /// exactly one.
    /// </summary>
    const float FRAME = 1.0f / 60;

    // what was last printed of each object
    private static Dictionary<GameObject, string> texts = new Dictionary<GameObject, string>();
    /// <summary>
    /// An object missing from this map counts as shown, since report reads it with a default of
    /// true, so a new object is printed only if it starts hidden.
    /// </summary>
    private static Dictionary<GameObject, bool> actives = new Dictionary<GameObject, bool>();

    public static void Main()
    {
        start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            run(line);
        }
    }

    public static void start()
    {
        // Registration order fixes the indices used by Application.loadedLevel and LoadLevel:
        // MainScene is 0 and SwimScene is 1.
        Engine.register("MainScene", mainScene);
        Engine.register("SwimScene", swimScene);
        SceneManager.LoadScene("MainScene");
        // With both maps still empty, each Text whose text is not null is printed, and so is each
        // object that starts hidden.
        report();
    }

    // wait S, press METHOD [ARG], tap X Y, name TEXT
    public static void run(string line)
    {
        // Only the first word is split off, so the rest keeps its spaces for names; Trim turns a
        // blank line into the empty command.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds become whole frames: wait 0.5 gives 30 frames and wait 0.01 gives
                    // round(0.6) = 1; a number that fails to parse ends in the catch below.
                    for (int i = 0; i < Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) * 60); i++)
                    {
                        Engine.frame(FRAME);
                    }
                    break;
                case "press":
                    string[] press = rest.Split(' ', 2);
                    // The first controller in scene order, from whichever scene is loaded.
                    MonoBehaviour controller = find<MonoBehaviour>(b => b is HomeController || b is SwimController);
                    // Only a public method is found, and any second word is passed as its single
                    // string argument; an unknown name leaves GetMethod null, so the call throws
                    // into the catch.
                    controller.GetType().GetMethod(press[0]).Invoke(controller, press.Skip(1).ToArray<object>());
                    break;
                case "tap":
                    float[] point = rest.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                    Engine.tap(point[0], point[1]);
                    // Input.tapped is read during this frame and cleared at its end, so each tap
                    // reaches one frame of Update calls.
                    Engine.frame(FRAME);
                    break;
                case "name":
                    // Outside SwimScene nothing matches, so First throws and an error line is
                    // printed.
                    SwimController swim = find<SwimController>(b => true);
                    swim.nameInputField.text = rest;
                    // The text is set before the handler runs, as when a player types a name and
                    // ends the edit.
                    swim.onFinishNameField();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            // A method called through reflection throws its exception wrapped; the inner one gives
            // the game's own type and message.
            Exception cause = e is TargetInvocationException ? e.InnerException : e;
            Console.WriteLine("error: " + cause.GetType().Name + ": " + cause.Message);
        }
        // Runs after failed commands too, so changes made before an error are still printed.
        report();
    }

    /// <summary>
    /// Looks through the components of every scene object in list order, inactive ones included;
    /// First throws when nothing matches.
    /// </summary>
    public static T find<T>(Func<T, bool> which) => Engine.objects.SelectMany(obj => obj.GetComponents<T>()).First(which);

    // prints each Text whose text changed and each object whose active state changed
    static void report()
    {
        var nowTexts = new Dictionary<GameObject, string>();
        var nowActives = new Dictionary<GameObject, bool>();
        foreach (GameObject obj in Engine.objects)
        {
            Text text = obj.GetComponent<Text>();
            if (text != null)
            {
                nowTexts[obj] = text.text;
                if (texts.GetValueOrDefault(obj) != text.text)
                {
                    Console.WriteLine(obj.name + ": " + text.text);
                }
            }
            nowActives[obj] = obj.activeSelf;
            if (actives.GetValueOrDefault(obj, true) != obj.activeSelf)
            {
                Console.WriteLine(obj.name + ": " + (obj.activeSelf ? "shown" : "hidden"));
            }
        }
        // Replacing the maps forgets objects that have left the scene, so a copy made later counts
        // as new.
        texts = nowTexts;
        actives = nowActives;
    }

    static GameObject make(string name, float x = 0, float y = 0, GameObject parent = null)
    {
        var obj = new GameObject(name);
        obj.transform.position = new Vector3(x, y, 0);
        // Positions here are absolute and set before parenting, so a child stays at the x y it was
        // given.
        obj.transform.parent = parent?.transform;
        return obj;
    }

    static Text text(string name, GameObject parent = null) => make(name, 0, 0, parent).AddComponent<Text>();

    // a character is drawn by a child sprite that has an Animator
    static GameObject sprite(Component owner)
    {
        // The sprite starts at its owner's place and, as a child, moves with it, is copied with it
        // and leaves the scene with it.
        GameObject sprite = make(owner.gameObject.name + "Sprite", owner.transform.position.x, owner.transform.position.y, owner.gameObject);
        sprite.AddComponent<Animator>();
        return sprite;
    }

    static void mainScene()
    {
        HomeController home = make("HomeController").AddComponent<HomeController>();
        home.remindText = text("remindText");
        home.muscleText = text("muscleText");
        home.human01 = make("human01", -2, -1);
        home.human02 = make("human02", 2, -1);
        home.aboutPanel = make("aboutPanel");
        home.aboutPanel.SetActive(false);

        HomeKuma kuma = make("HomeKuma", 0, -1).AddComponent<HomeKuma>();
        kuma.sprite = sprite(kuma);

        make("RankingUtils").AddComponent<RankingUtils>();
    }

    // the player stands at -1.5, below its baseHeight; rivals slide in at -1.5; the item hangs where a jump reaches
    static void swimScene()
    {
        make("Main Camera").AddComponent<Camera>();

        Player player = make("player", -2, -1.5f).AddComponent<Player>();
        player.sprite = sprite(player);
        player.gameObject.AddComponent<Rigidbody2D>().gravityScale = 5;
        player.gameObject.AddComponent<Collider2D>().size = new Vector2(0.8f, 1);
        player.dashParticle = Engine.prefab(make("dashParticle"));

        GameObject item = make("item", -2, 1.5f);
        item.tag = "Item";
        item.AddComponent<Collider2D>();

        SwimController swim = make("SwimController").AddComponent<SwimController>();
        foreach (string clip in new[] { "bgm", "dash", "damage", "jump", "attack" })
        {
            // Added in this order, so GetComponents<AudioSource>() gives bgm first and attack
            // last.
            swim.gameObject.AddComponent<AudioSource>().clip = clip;
        }
        player.controller = swim;
        swim.player = player;
        swim.backGroundGroup = make("backGroundGroup").AddComponent<BackGroundGroup>();
        swim.shakeObj = make("stage");

        swim.numText = text("numText");
        swim.scoreText = text("scoreText");
        swim.hiscoreText = text("hiscoreText");
        swim.playerText = text("playerText");

        swim.resultPanel = make("resultPanel");
        // As children of resultPanel, these texts move with it and stop being live while it is
        // inactive.
        swim.resultRankText = text("resultRankText", swim.resultPanel);
        swim.resultAllText = text("resultAllText", swim.resultPanel);
        swim.resultScoreText = text("resultScoreText", swim.resultPanel);
        swim.resultHiScoreText = text("resultHiScoreText", swim.resultPanel);
        swim.menuPanel = make("menuPanel");
        swim.nameInputField = make("nameInputField", 0, 0, swim.menuPanel).AddComponent<InputField>();

        Human rival = make("rival").AddComponent<Human>();
        rival.gameObject.tag = "Enemy";
        rival.gameObject.AddComponent<Collider2D>().size = new Vector2(0.6f, 1);
        rival.sprite = sprite(rival);
        // As children of rival, these texts are copied with it, and each copy's nameText and
        // rankText are repointed to that copy's own texts.
        rival.nameText = text("nameText", rival.gameObject);
        rival.rankText = text("rankText", rival.gameObject);
        // Removes rival with its sprite and texts from the scene, leaving it only as the template
        // that Instantiate copies.
        swim.humanObject = Engine.prefab(rival.gameObject);

        Human follower = make("follower").AddComponent<Human>();
        follower.sprite = sprite(follower);
        swim.humanNoEnemyObject = Engine.prefab(follower.gameObject);
        swim.dashSalmonFish = Engine.prefab(make("salmon"));
    }
}
