// Shared start for the tests: each test boots the game as the host joins it, on a fresh save folder.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "vn-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // The game picks its first language from the system's; the tests read the English texts.
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
        GameHost.Boot(Data);
    }

    /// <summary>Plays command lines as the host reads them from stdin (click PATH, key Space, wait 1 ...); a PATH that does
    /// not resolve fails the test there.</summary>
    protected static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            var words = line.Split(' ');
            if (words[0] is "click" or "hover" or "drag") Find(string.Join(" ", words[1..(words[0] == "drag" ? ^1 : ^0)]));
            Program.Command(line);
        }
    }

    protected static GameObject Find(string path) => Program.Resolve(path) ?? throw new Xunit.Sdk.XunitException("no object at " + path);

    protected static T Find<T>(string path) where T : Component => Find(path).GetComponent<T>();

    /// <summary>The message window's speaker name and the first row of the current line.</summary>
    protected static string Speaker => Find<TMPro.TextMeshProUGUI>("Canvas/Dialogue/Window/Name").text;

    protected static string Line => Find<TMPro.TextMeshProUGUI>("Canvas/Dialogue/Window/Text/SpeechLine(Clone)").text;

    /// <summary>Boots the game again on the same folder, as a restart would.</summary>
    protected void Restart()
    {
        GameHost.Boot(Data);
    }

    public virtual void Dispose()
    {
        Player.Reset(Data);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
