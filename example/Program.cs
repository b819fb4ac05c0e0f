// The start: does Unity's part. Loads the scene, runs frames of 1/60 s, hands the typed commands to the scripts
// (one a line on standard input, see README) and prints the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        // Invariant culture makes float.TryParse read "drag 1.5 -2" with a dot, and makes numbers
        // print with a dot, on any machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Load();
        // A frame runs before the first print, so the first screen shows the scene after one frame
        // rather than straight after it was built.
        Engine.Frame();
        PrintScreen();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so a blank or all-space line is skipped without an echo,
            // and "drag  10  -5" still gives three words.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            // Run gives false only for an unknown or malformed command, and then no frame runs and
            // the screen is not printed again.
            if (Run(words)) PrintScreen();
        }
    }

    static bool Run(string[] words)
    {
        float x, y, seconds;
        KeyCode key;
        bool onScreen = true;
        switch (words[0])
        {
            case "name":
                onScreen = Scene.nameField.gameObject.activeInHierarchy;
                if (onScreen) Scene.nameField.text = string.Join(" ", words.Skip(1));
                break;
            case "click":
            case "skin":
                // The word "click" is dropped but "skin" is kept, so "skin 2 select" and "click
                // skin 2 select" both look up the key "skin 2 select".
                onScreen = Scene.Click(string.Join(" ", words.Skip(words[0] == "click" ? 1 : 0)));
                break;
            case "release":
            case "boost":
            case "unboost":
                onScreen = Scene.Click(words[0]);
                break;
            case "drag":
                if (words.Length < 3 || !float.TryParse(words[1], out x) || !float.TryParse(words[2], out y)) return Unknown(words);
                onScreen = Scene.Drag(x, y);
                break;
            case "key":
                // Enum.TryParse also accepts a number, so "key 99" works as well as "key C".
                if (words.Length < 2 || !Enum.TryParse(words[1], out key)) return Unknown(words);
                Engine.PressKey(key);
                break;
            case "wait":
                if (words.Length < 2 || !float.TryParse(words[1], out seconds)) return Unknown(words);
                // Starting at 1 leaves one frame to the Frame call after the switch. For "wait
                // 0.5" that is 29 frames here plus 1, so 30 in all, and "wait 0" still runs one.
                for (int i = 1; i < seconds * 60; i++) Engine.Frame();
                break;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                break;
            default:
                return Unknown(words);
        }
        // A button that is not on screen is reported, but the frame still runs and true is
        // returned, so the screen is printed again.
        if (!onScreen) Console.WriteLine("not on screen: " + string.Join(" ", words));
        Engine.Frame();
        return true;
    }

    static bool Unknown(string[] words)
    {
        Console.WriteLine("unknown command: " + string.Join(" ", words));
        return false;
    }

    /// <summary>
    /// Prints UI texts with line breaks shown as " | ", and images that are neither blank
    /// placeholders nor under the skin grid. World texts and sprites appear only within the
    /// camera's view, followed by the camera position and the pressable buttons.
    /// </summary>
    static void PrintScreen()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(t.gameObject.name + ": " + t.text.Trim().Replace("\n", " | "));
        var skinGrid = SkinController.instance.skinGridTransform;
        foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>())
            if (image.sprite != null && image.sprite.name != "blank" && !Under(image.transform, skinGrid))
                Console.WriteLine(image.gameObject.name + ": " + image.sprite.name);
        var camera = GameManager.instance.myCamera;
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMeshPro>())
            if (t.text != "" && InView(camera, t.transform.position))
                Console.WriteLine(t.gameObject.name + ": " + t.text + " at " + (Vector2)t.transform.position);
        foreach (var r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
            if (r.sprite != null && InView(camera, r.transform.position))
                Console.WriteLine(r.gameObject.name + ": " + r.sprite.name + " at " + (Vector2)r.transform.position);
        Console.WriteLine("camera: " + camera.transform.position);
        Console.WriteLine("buttons: " + string.Join(", ", Scene.Pressable()));
    }

    /// <summary>
    /// The walk starts at t itself, so an object counts as under itself.
    /// </summary>
    static bool Under(Transform t, Transform ancestor)
    {
        for (; t != null; t = t.parent)
            if (t == ancestor) return true;
        return false;
    }

    /// <summary>Within orthographicSize above and below the camera and 16/9 of it to each side.</summary>
    static bool InView(Camera camera, Vector3 position)
    {
        var offset = position - camera.transform.position;
        float size = camera.orthographicSize;
        // Points on the edge count as in view. With size 5 that means |y| ≤ 5 and |x| ≤ about
        // 8.89.
        return Math.Abs(offset.y) <= size && Math.Abs(offset.x) <= size * 16f / 9f;
    }
}
