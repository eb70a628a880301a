using System.Diagnostics;
using Full_Darkness;
using Full_Darkness.Manager;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using Xunit;

/// <summary>
/// The plug-in is loaded once for all tests, in a game folder whose .cfg sets the intensity to 0.75.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// This runs before the first test, and the working directory is set before loading because the
    /// plug-in reads its config from a path relative to that directory.
    /// </summary>
    static PluginTests()
    {
        Directory.SetCurrentDirectory(GameFolder("0.75"));
        new GameObject().AddComponent<Plugin>();
    }

    private static string GameFolder(string intensity)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        // The file name must match the plug-in's GUID, since the config path is built from it.
        File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "ModAuthor.FullDarkness.cfg"), "[Full Darkness]\nFull Darkness Intensity = " + intensity + "\n");
        return folder;
    }

    private static string RunClient(int port)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\" client " + port + " 4 4")
        {
            WorkingDirectory = GameFolder("0.2"),
            RedirectStandardOutput = true
        };
        using var client = Process.Start(start);
        // Output is read asynchronously so a full pipe cannot block the child, and frames run
        // while waiting so this process's host accepts the client and dispatches its RPCs.
        Task<string> output = client.StandardOutput.ReadToEndAsync();
        while (!client.WaitForExit(16)) MonoBehaviour.RunFrame();
        return output.Result;
    }

    [Fact]
    public void LoadBindsTheSettingAndAttachesOneManager()
    {
        Assert.Equal(0.75f, Configuration.fullDarknessIntensity.Value);
        var round = new GameObject().AddComponent<StartOfRound>();
        // AddComponent has already called Awake, so this second call checks that a repeat still
        // leaves exactly one manager.
        round.Awake();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FullDarknessManager>(), m => m.gameObject == round.gameObject);
        UnityEngine.Object.Destroy(round.gameObject);
    }

    [Fact]
    public void HostDarkensItsPlayersAndHoldsThem()
    {
        var world = new GameObject();
        world.AddComponent<NetworkManager>().StartHost(0);
        PlayerControllerB[] players = { world.AddComponent<PlayerControllerB>(), world.AddComponent<PlayerControllerB>() };
        foreach (var player in players) player.nightVision.intensity = 2;
        world.AddComponent<StartOfRound>().allPlayerScripts = players;
        MonoBehaviour.RunFrame();
        Assert.All(players, p => Assert.Equal(0.5f, p.nightVision.intensity));
        // Resetting to 2 and running another frame checks that the level is pulled back on each
        // frame, not set only once.
        foreach (var player in players) player.nightVision.intensity = 2;
        MonoBehaviour.RunFrame();
        Assert.All(players, p => Assert.Equal(0.5f, p.nightVision.intensity));
        UnityEngine.Object.Destroy(world);
    }

    [Fact]
    public void ClientTakesTheHostsIntensity()
    {
        var world = new GameObject();
        world.AddComponent<NetworkManager>().StartHost(7791);
        world.AddComponent<StartOfRound>();
        Assert.Contains("night vision: 1 1", RunClient(7791));
        UnityEngine.Object.Destroy(world);
    }

    [Fact]
    public void ClientWithNoHostKeepsItsLevels()
    {
        // Nothing listens on this port, so the client only prints its join failure and its levels
        // stay at 4.
        Assert.Contains("night vision: 4 4", RunClient(7792));
    }
}
