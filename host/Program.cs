// The host example: it plays the Unity player's part, building the boot scene and handing each command read from standard input to the player API.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    static int Main(string[] args)
    {
        bool skipGuide = false, serverTime = true;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--save": Player.SetSaveFolder(args[++i]); break;
                case "--skip-guide": skipGuide = true; break;
                case "--local-time": serverTime = false; break;
                case "--debug": zConfig.enable_debug = true; break;
                default: Console.Error.WriteLine("usage: host [--save DIR] [--skip-guide] [--local-time] [--debug]"); return 2;
            }
        }

        // The boot scene: one object, its fields set before it wakes, as a scene load does.
        GameObject entry = new GameObject("zAppEntry");
        entry.SetActive(false);
        zAppEntry2 app = entry.AddComponent<zAppEntry2>();
        app.SkipGuide = skipGuide;
        app.UseServerTime = serverTime;
        entry.AddComponent<zResourceManager>();
        entry.AddComponent<zTouchManager>();
        entry.AddComponent<zSoundManager>();
        entry.AddComponent<EventSystem>();
        entry.SetActive(true);

        string line;
        while (!Player.HasQuit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            string rest = line.Trim().Substring(w[0].Length).Trim();
            try { Console.WriteLine(Run(w, rest)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line.Trim()); }
        }
        Player.Quit(); // end of input quits as Unity quits: OnApplicationQuit, so the save is written
        return 0;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static string Ok(bool done, string what) { return done ? "ok" : "not found: " + what; }

    static string Ok(bool done, string what, string blockedBy) { return blockedBy != null ? "blocked: " + what + " by " + blockedBy : Ok(done, what); }

    static string Run(string[] w, string rest)
    {
        switch (w[0])
        {
            case "wait": Player.Run(F(w[1])); return "ok";
            case "click": return Ok(Player.Click(rest, out string cover), rest, cover);
            case "hold": // the path may hold spaces: the seconds are the last word
                string held = rest.Substring(0, rest.Length - w[w.Length - 1].Length).Trim();
                return Ok(Player.Hold(held, F(w[w.Length - 1]), out string holdCover), held, holdCover);
            case "type": return Ok(Player.Type(w[1], rest.Substring(w[1].Length).Trim()), w[1]);
            case "tap": return Ok(Player.Tap(rest), rest);
            case "drag": return Ok(Player.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), F(w[5])), "drag");
            case "pinch": return Ok(Player.Pinch(F(w[1]), F(w[2])), "pinch");
            case "screen": return Player.Screen().TrimEnd('\n');
            case "pause": Player.Pause(); return "ok";
            case "resume": Player.Resume(); return "ok";
            case "quit": Player.Quit(); return "ok";
            default: return "unknown command: " + w[0];
        }
    }
}
