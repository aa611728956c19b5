// The host's entry point: boots the game and plays it from commands read on stdin, one per line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed after an unknown command or one whose arguments fail to parse.
    /// </summary>
    const string Help = "commands: click PATH | drag PATH VALUE | hover PATH | key KEYCODE | mouse N | scroll DY | move X Y | "
                        + "resize W H | wait SECONDS | screen | quit   (PATH from a scene root; a segment NAME#N picks the N-th child so named, from 0)";

    /// <summary>
    /// Save data goes to VN_DATA when it is set. Otherwise it goes to a LoveStoryVN folder under
    /// local application data, or to "savedata" under the working directory when that folder path
    /// is empty. The game is booted before any command is read.
    /// </summary>
    public static int Main(string[] args)
    {
        var data = Environment.GetEnvironmentVariable("VN_DATA");
        if (string.IsNullOrEmpty(data))
        {
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            data = string.IsNullOrEmpty(local) ? Path.GetFullPath("savedata") : Path.Combine(local, "LoveStoryVN");
        }
        Console.WriteLine("[host] save data in " + data);
        GameHost.Boot(data);

        string line;
        // The quit flag is checked before each read, so no further line is taken once the game has
        // quit. End of input also ends the loop. Either way, Main returns 0.
        while (!Player.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Command(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only parse-type failures are reported and the loop continues. Examples: "mouse
                // x" fails in int.Parse, "move 3" has no second number, and "key Foo" fails in
                // Enum.Parse. Any other exception leaves Main.
                Console.WriteLine("[host] bad command: " + e.Message + "\n" + Help);
            }
        }
        Console.WriteLine((Player.HasQuit ? "[host] the game quit" : "[host] end of input") + ", errors logged: " + Player.ErrorCount);
        return 0;
    }

    /// <summary>Plays one command line as a player would, then runs 0.1 s so an input takes effect.</summary>
    public static void Command(string line)
    {
        // A command that returns false, such as wait or screen, runs no extra frames.
        if (Execute(line)) Player.Run(0.1f);
    }

    /// <summary>Feeds one command to the player; true when frames should run so it takes effect.</summary>
    static bool Execute(string line)
    {
        // Splits at the first run of spaces at most once. "drag Canvas/Slider 0.5" gives ["drag",
        // "Canvas/Slider 0.5"].
        var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        var inv = CultureInfo.InvariantCulture;
        switch (parts[0])
        {
            case "click":
            case "hover":
            {
                var go = Resolve(rest);
                // When the object is missing or covered, nothing is sent and no frames run.
                if (go == null || Covered(go)) return false;
                if (parts[0] == "click") Player.Click(go); else Player.Hover(go);
                return true;
            }
            case "drag":
            {
                // The value follows the last space, so the path itself may contain spaces. "drag
                // Menu/Volume Slider 0.8" gives path "Menu/Volume Slider" and value 0.8.
                int cut = rest.LastIndexOf(' ');
                var go = Resolve(rest.Substring(0, Math.Max(0, cut)));
                if (go == null || Covered(go)) return false;
                Player.Drag(go, float.Parse(rest.Substring(cut + 1), inv));
                return true;
            }
            case "key":
                // Key names are matched ignoring case, so "key escape" gives KeyCode.Escape.
                Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                return true;
            case "mouse":
                Player.PressMouse(int.Parse(rest, inv));
                return true;
            case "scroll":
                Player.Scroll(float.Parse(rest, inv));
                return true;
            case "move":
            {
                var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Player.MovePointer(float.Parse(xy[0], inv), float.Parse(xy[1], inv));
                return true;
            }
            case "resize":
            {
                // As the OS does when the player drags the window's edge: the window takes the new size.
                var wh = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Keeps the current full-screen mode and changes only the size.
                UnityEngine.Screen.SetResolution(int.Parse(wh[0], inv), int.Parse(wh[1], inv), UnityEngine.Screen.fullScreenMode);
                return true;
            }
            case "wait":
                // Runs the given seconds itself and returns false, so no extra 0.1 s is added.
                Player.Run(float.Parse(rest, inv));
                return false;
            case "screen":
                // Prints the screen listing followed by Status, without running frames.
                Console.Write(Player.Screen());
                Console.WriteLine(Status());
                return false;
            case "quit":
                Application.Quit(); // as closing the window does; Exit's wantsToQuit handler may ask first
                return true;
            default:
                Console.WriteLine("[host] unknown command\n" + Help);
                return false;
        }
    }

    /// <summary>An open YesNo dialog's full-screen panel takes the pointer: what lies under it gets nothing.</summary>
    static bool Covered(GameObject go)
    {
        // A target inside the dialog itself stays clickable; anything else is blocked while the
        // dialog is open.
        var dialog = UnityEngine.Object.FindObjectOfType<YesNoDialogue>();
        if (dialog == null || !dialog.IsOpen || go.transform.IsChildOf(dialog.transform)) return false;
        Console.WriteLine("[host] the YesNo dialog covers " + go.name);
        return true;
    }

    /// <summary>What the screen listing cannot show: the sounds playing, achievements, video and the window.</summary>
    public static string Status()
    {
        // Each playing source is listed with its clip, its volume rounded to two decimals and a
        // loop mark. One-shot clips on any source are added as well.
        var sounds = new System.Collections.Generic.List<string>();
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying)
                sounds.Add($"{source.name}: {source.clip.name} vol {source.volume.ToString("0.##", CultureInfo.InvariantCulture)}{(source.loop ? " loop" : "")}");
            foreach (var clip in source.playingOneShots) sounds.Add($"{source.name}: {clip.name} (one shot)");
        }
        // The game's Steam achievements are ch01..ch13 (the names Title.ClearAch clears).
        var achieved = new System.Collections.Generic.List<string>();
        for (int i = 1; i <= 13; i++)
        {
            var name = "ch" + i.ToString("00", CultureInfo.InvariantCulture);
            // A name is listed only when the lookup succeeds and reports the achievement as done.
            // The "00" format gives ch01 for 1 and ch13 for 13.
            if (Steamworks.SteamUserStats.GetAchievement(name, out bool done) && done) achieved.Add(name);
        }
        var video = "none";
        // When several players are playing, the last one found decides the line: its clip name, or
        // its URL when no clip is set.
        foreach (var player in UnityEngine.Object.FindObjectsOfType<UnityEngine.Video.VideoPlayer>())
            if (player.isPlaying) video = player.clip != null ? player.clip.name : player.url;
        var mixer = new System.Collections.Generic.List<string>();
        var setting = UnityEngine.Object.FindObjectOfType<AudioSetting>();
        // Only mixer values that can be read are listed. Without an AudioSetting or mixer, the
        // line stays empty.
        foreach (var key in new[] { "MasterVolume", "MusicVolume", "SFXVolume", "VoiceVolume" })
            if (setting != null && setting.audioMixer != null && setting.audioMixer.GetFloat(key, out var db))
                mixer.Add(key + " " + db.ToString("0.0", CultureInfo.InvariantCulture) + " dB");
        return "[audio] " + (sounds.Count == 0 ? "silence" : string.Join(" | ", sounds))
               + "\n[achievements] " + (achieved.Count == 0 ? "none" : string.Join(", ", achieved))
               + "\n[video] " + video
               + "\n[mixer] " + string.Join(", ", mixer)
               + $"\n[window] {UnityEngine.Screen.width}x{UnityEngine.Screen.height} {UnityEngine.Screen.fullScreenMode}";
    }

    /// <summary>Player.Find, plus "NAME#N" segments for the N-th of several children with the same name.</summary>
    public static GameObject Resolve(string path)
    {
        GameObject go;
        // Paths without # go whole to Player.Find. Otherwise only the first segment goes to
        // Player.Find, and each later segment is matched among direct children by name.
        if (!path.Contains("#")) go = Player.Find(path);
        else
        {
            var segments = path.Split('/');
            go = Player.Find(segments[0]);
            for (int i = 1; i < segments.Length && go != null; i++)
            {
                var name = segments[i];
                int index = 0, hash = name.LastIndexOf('#');
                if (hash >= 0)
                {
                    // A segment without # keeps index 0, the first child with that name.
                    index = int.Parse(name.Substring(hash + 1), CultureInfo.InvariantCulture);
                    name = name.Substring(0, hash);
                }
                GameObject found = null;
                foreach (Transform child in go.transform)
                    if (child.name == name && index-- == 0) { found = child.gameObject; break; }
                go = found;
            }
        }
        // A missing object is reported here and returned as null, so callers run no frames for it.
        if (go == null) Console.WriteLine("[host] no object at " + path);
        return go;
    }
}
