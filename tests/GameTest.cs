/*
 * Gives every game test a fresh run: the constructor resets Player, seeds Unity's Random with 7,
 * hooks log capture and runs GameStart, while Dispose unhooks the log, unloads any battle and
 * resets Player again. Input helpers set Input and EventSystem fields and then step Player frames,
 * so clicks and keys reach the game's own handlers. Use and Place go through the card panel and
 * its tabs and pages, and Spawn goes through SpawnSystem. Logs collects every message, Errors
 * collects only errors and exceptions, and NoErrors asserts that Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>Runs the game's start on the stand-in loop and gives input as the host does.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Errors = new();
        protected readonly List<string> Logs = new();

        protected GameTest()
        {
            Player.Reset();
            // A fixed seed makes random rolls repeat the same way on every run.
            Random.InitState(7);
            Application.logMessageReceived += OnLog;
            GameStart.Run();
            Wait(0.05f);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // UnloadMap is started with Forget and not awaited, and only when a battle exists.
            if (TDGame.Battle != null) TDGame.UnloadMap().Forget();
            Player.Reset();
        }

        void OnLog(string text, string stackTrace, LogType type)
        {
            Logs.Add(text);
            if (type is LogType.Exception or LogType.Error) Errors.Add(text);
        }

        protected static void Wait(float seconds) => Player.Run(seconds);

        protected static void Click(string name)
        {
            // Points at the named object, or throws if it is not on the screen, then presses the
            // left button on it.
            EventSystem.current.pointerOverObject = GameObject.Find(name) ?? throw new ArgumentException($"no {name} on the screen");
            Press(0);
        }

        protected static void Point(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            // Clearing pointerOverObject makes the next press land on the world at x, y instead of
            // on UI.
            EventSystem.current.pointerOverObject = null;
        }

        protected static void Press(int button)
        {
            // The button is down for one frame and up for the next, so handlers see both changes.
            Input.SetMouseButton(button, true);
            Player.Frame();
            Input.SetMouseButton(button, false);
            Player.Frame();
        }

        protected static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Player.Frame();
        }

        /// <summary>
        /// Gives null when the object is absent, so tests can assert on text that is hidden.
        /// </summary>
        protected static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>().text;

        protected static bool Interactable(string name) => GameObject.Find(name).GetComponent<Button>().IsInteractable();

        /// <summary>
        /// The true argument includes inactive children in the search.
        /// </summary>
        protected static Transform Named(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

        protected static Entity[] Living(string id) => UnityEngine.Object.FindObjectsOfType<Entity>().Where(e => e.ID == id && e.IsAlive).ToArray();

        protected static Card CardOf(string id) => CardPanel.Main.DisplayCards.First(c => c.id == id);

        protected static void OpenLevel(int level)
        {
            Click($"map_{level}");
            Wait(0.2f);
        }

        /// <summary>Shows the card's tab and page, clicks its use button and then the world at x, y.</summary>
        protected static void Use(string tab, string id, float x, float y)
        {
            Click($"tab_{tab}");
            while (CardPanel.Main.DisplayCards.All(c => c.id != id)) Click("page_next");
            // Card buttons are numbered from 1, so list index 0 maps to card_1_use.
            Click($"card_{CardPanel.Main.DisplayCards.FindIndex(c => c.id == id) + 1}_use");
            Point(x, y);
            Press(0);
            Wait(0.1f);
        }

        protected static Entity Place(string tab, string id, float x, float y)
        {
            Use(tab, id, x, y);
            // Single throws unless exactly one living entity with that id stands within 0.5 of the
            // point.
            return Living(id).Single(e => Vector2.Distance(e.transform.position, new Vector2(x, y)) < 0.5f);
        }

        /// <summary>A hero and two towers that hold level 1's nights.</summary>
        protected static void Defend()
        {
            Place("hero", "hero_prince", -9, 3);
            Place("tower", "tower_archer", -7, 3);
            Place("tower", "tower_archer", 7, -2);
        }

        protected static void ClearNight(int day)
        {
            // Waits one second at a time until CurrentDay moves past day, for at most 90 seconds.
            for (var i = 0; i < 90 && TDGame.Battle.CurrentDay == day; i++) Wait(1);
        }

        protected static void SetGold(int gold) => TDGame.Battle.Gold = gold;

        /// <summary>Spawns a monster of the night's kind at x, y, as a wave does.</summary>
        protected static Entity Spawn(string id, float x, float y)
        {
            var spawn = SpawnSystem.Main.Spawn(id, new Vector2(x, y));
            Wait(0.05f);
            // GetResult is read after a 0.05-second wait that lets the spawn advance.
            return spawn.GetAwaiter().GetResult();
        }

        protected void NoErrors() => Assert.Empty(Errors);
    }
}
