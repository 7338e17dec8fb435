// The host example: it does the part that Unity's editor and player would, building the scene "Main"
// from the game's real classes on the stand-ins and playing it from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static readonly string[] buttons = { "play", "rreth", "katror", "trekend", "continue", "restart" };

    static Type controllerType;
    public static MonoBehaviour controller;
    public static Format format;
    public static GameObject start, gameOver, conti, player;
    public static Text score, best;

    public static void Main(string[] args)
    {
        Load(args.Length > 0 && args[0] == "Pergjithshem" ? typeof(Pergjithshem) : typeof(Butonat));
        Show();
        string line;
        while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
        {
            Run(line);
            Show();
        }
    }

    public static void Load(Type controller)
    {
        controllerType = controller;
        SceneManager.builders["Main"] = BuildMain;
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// What the scene file would hold. The first shape spawns 40 units before the player, the next
    /// ones 45, and each passes the spawner's trigger 30 units away; from about 18.7 units they are
    /// within reach.
    /// </summary>
    static void BuildMain()
    {
        start = new GameObject("start") { tag = "start" };
        gameOver = new GameObject("go") { tag = "go" };
        conti = new GameObject("conti");
        score = new GameObject("score").AddComponent<Text>();
        best = new GameObject("highscore").AddComponent<Text>();
        player = Body("player", 0, 1, true);
        controller = (MonoBehaviour)player.AddComponent(controllerType);

        format = Body("spawner", -30, 1, true).AddComponent<Format>();
        format.spawnOnStart = Point("spawnOnStart", -40);
        format.respawnPoint = Point("respawnPoint", -45);
        format.prefabs = new[] { Shape("rreth"), Shape("katror"), Shape("trekend") };

        Dictionary<string, object> inspector = new Dictionary<string, object>
        {
            ["score"] = score, ["highscore"] = best, ["con"] = format, ["conti"] = conti
        };
        foreach (FieldInfo field in controllerType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            field.SetValue(controller, inspector[field.Name.ToLower()]);
    }

    static Transform Point(string name, float z)
    {
        Transform point = new GameObject(name).transform;
        point.position = new Vector3(0, 0, z);
        return point;
    }

    static GameObject Body(string name, float z, float radius, bool isTrigger)
    {
        GameObject body = Point(name, z).gameObject;
        Collider collider = body.AddComponent<Collider>();
        collider.radius = radius;
        collider.isTrigger = isTrigger;
        return body;
    }

    /// <summary>
    /// A prefab. The stand-in has no assets, so it is an object taken out of the scene.
    /// </summary>
    static GameObject Shape(string name)
    {
        GameObject shape = Body(name, 0, 0.5f, false);
        UnityEngine.Object.Destroy(shape);
        shape.tag = "Armik";
        shape.AddComponent<Rigidbody>();
        shape.AddComponent<MoveForm>().speed = 2;
        return shape;
    }

    /// <summary>
    /// One typed command: a button's OnClick, or wait S for S seconds of frames, 60 to a second.
    /// </summary>
    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "wait")
        {
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60);
            for (int i = 0; i < frames; i++)
                SceneManager.Frame(1f / 60);
        }
        else if (buttons.Contains(command))
        {
            // As Unity logs an exception from a button and goes on.
            try
            {
                controller.GetType().GetMethod(char.ToUpper(command[0]) + command.Substring(1)).Invoke(controller, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
        else
        {
            Console.WriteLine("unknown command: " + command);
        }
    }

    public static float Distance(GameObject shape) => MathF.Sqrt((shape.transform.position - player.transform.position).sqrMagnitude);

    static void Show()
    {
        string shown = string.Join(", ", new[] { (start, "start"), (gameOver, "game over"), (conti, "continue") }
            .Where(panel => panel.Item1.activeSelf).Select(panel => panel.Item2));
        Console.WriteLine(score.text + " | " + best.text + " | shown: " + shown + " | timeScale " + Time.timeScale);
        foreach (GameObject shape in GameObject.FindGameObjectsWithTag("Armik"))
            Console.WriteLine("  " + shape.name + " at " + Distance(shape).ToString("0.0"));
    }
}
