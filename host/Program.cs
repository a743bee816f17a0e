// The example host: it plays the part of Unity for the game. It runs the game's start, then reads
// commands from standard input, one a line, and runs frames of the stand-in player loop:
//   click NAME   the pointer over that UI object; mouse down this frame, up (and click) the next
//   point X Y    the pointer to world X Y, off the UI
//   press B      mouse button B (0 left, 1 right) down this frame, up the next
//   key NAME     a KeyCode (e.g. Alpha1) down for one frame
//   wait S       S seconds of game time at the fixed step (frames still run while paused)
//   show         the screen: texts, buttons, light, entities, the selected entity
// Debug.Log lines print as they come.
using System;
using System.Globalization;
using System.Linq;
using Cores;
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Player.Reset();
GameStart.Run();
Player.Frame();
Player.Frame();

for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#')) continue;
    Console.WriteLine($"> {line.Trim()}");
    var argument = words.Length > 1 ? words[1].Trim() : "";
    try
    {
        switch (words[0])
        {
            case "click":
                var target = GameObject.Find(argument);
                if (target == null)
                {
                    Console.WriteLine($"nothing named '{argument}' is on the screen");
                    break;
                }
                EventSystem.current.pointerOverObject = target;
                Press(0);
                break;
            case "point":
                var xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                Input.mousePosition = new Vector3(xy[0], xy[1]);
                EventSystem.current.pointerOverObject = null;
                break;
            case "press":
                Press(int.Parse(argument));
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(argument));
                Player.Frame();
                break;
            case "wait":
                Player.Run(float.Parse(argument));
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine($"unknown command '{words[0]}'");
                break;
        }
    }
    catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException)
    {
        Console.WriteLine($"bad command: {e.Message}");
    }
}

static void Press(int button)
{
    Input.SetMouseButton(button, true);
    Player.Frame();
    Input.SetMouseButton(button, false);
    Player.Frame();
}

static void Show()
{
    Console.WriteLine($"-- screen at {Time.time:F1}s, light {Object.FindObjectOfType<Light2D>()?.color}");
    foreach (var text in Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != "" && !t.GetComponentInParent<Entity>()))
        Console.WriteLine($"   {text.name}: {text.text}");
    Console.WriteLine("   buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>()
        .Select(b => b.IsInteractable() ? b.name : $"{b.name} (off)")));
    foreach (var e in Object.FindObjectsOfType<Entity>())
        Console.WriteLine($"   {e.ID} {e.Team}{(e.IsAlive ? "" : " dead")} HP {e.CurrentHP:F0}/{e.MaxHP:F0}" +
                          $"{(e.Shield > 0 ? $" shield {e.Shield:F0}" : "")} at {(Vector2)e.transform.position}" +
                          $"{(SelectHandler.Main.SelectedEntity == e ? " (selected)" : "")}");
}
