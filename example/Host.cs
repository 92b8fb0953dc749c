// The host's part that Unity plays: the project settings, the scenes in build order, the keyboard
// as typed lines, and one status line after each. Start: dotnet run --project example
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>The levels in build order, as DoorTransition names them.</summary>
    public static readonly string[] Levels =
    {
        "Level Really 1", "Level 1", "Level 6", "LevelSwitchingTesting", "Level 2", "Level 5", "Level 3", "Level 4"
    };

    public static void Main()
    {
        Boot();
        System.Console.WriteLine(Status());
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            try
            {
                System.Console.WriteLine(Play(line));
            }
            catch (System.FormatException)
            {
                System.Console.WriteLine("type 'N word…' (words: left right Jump Switch Peek Submit) or 'click'");
            }
        }
    }

    /// <summary>A clean engine with the project's settings and scenes, on the first scene.</summary>
    public static void Boot()
    {
        Engine.Reset();
        Engine.layerNames[0] = "Default";
        Engine.layerNames[6] = "Player";
        Engine.layerNames[7] = "Ground";
        Engine.layerNames[8] = "Background";
        Engine.AddScene("StartScreen", Scenes.StartScreen);
        foreach (string level in Levels)
        {
            Engine.AddScene(level, Scenes.Level);
        }
        Engine.AddScene("endScreen", Scenes.EndScreen);
        Engine.Load(0);
    }

    /// <summary>"N word…" holds the words for N frames; "click" presses the end screen's button.</summary>
    public static string Play(string line)
    {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return Status();
        }
        int frames = 1;
        if (words[0] == "click")
        {
            titleButton button = Object.FindObjectOfType<titleButton>();
            if (button == null)
            {
                return "no button in " + SceneManager.GetActiveScene().name;
            }
            button.LoadScene();
        }
        else
        {
            frames = int.Parse(words[0], CultureInfo.InvariantCulture);
        }
        float horizontal = (words.Contains("right") ? 1 : 0) - (words.Contains("left") ? 1 : 0);
        Engine.Hold(horizontal, words.Skip(1).Where(w => w != "left" && w != "right"));
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        return Status();
    }

    public static string Status()
    {
        List<string> parts = new List<string> { SceneManager.GetActiveScene().name };
        foreach (string name in new[] { "CollectableText", "TimeText", "DeathText" })
        {
            GameObject text = GameObject.Find(name);
            if (text)
            {
                parts.Add(text.GetComponent<Text>().text);
            }
        }
        TestMovement player = Object.FindObjectOfType<TestMovement>();
        if (player)
        {
            parts.Add(string.Format(CultureInfo.InvariantCulture, "player {0:0.00},{1:0.00}{2}{3}", player.transform.position.x,
                player.transform.position.y, player.isGrounded ? " grounded" : "", player.isWalled ? " walled" : ""));
        }
        Camera shown = Object.FindObjectsOfType<Camera>().OrderByDescending(c => c.depth).FirstOrDefault();
        if (shown)
        {
            parts.Add("camera " + shown.name);
        }
        GameObject overlay = GameObject.Find("Overlay");
        if (overlay)
        {
            parts.Add(Format("overlay {0:0.00}", overlay.GetComponent<MeshRenderer>().material.color.a));
        }
        CameraFade fade = Object.FindObjectOfType<CameraFade>();
        if (fade)
        {
            parts.Add(Format("fade {0:0.00}", fade.GetComponent<MeshRenderer>().material.color.a));
        }
        IEnumerable<string> sounds = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying)
            .Select(s => Format(s.name + " {0:0.0}", s.volume));
        parts.Add("sounds: " + string.Join(", ", sounds));
        return string.Join(" | ", parts);
    }

    private static string Format(string format, float value) => string.Format(CultureInfo.InvariantCulture, format, value);
}
