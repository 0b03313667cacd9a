using BepInEx; using Nightmare.REPO.Core; using Nightmare.REPO.Truck; using UnityEngine;
using Object = UnityEngine.Object;

// The stand-ins hold static state, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the host's part for one test: fresh static state, its own config folder, the game's managers and the plugin.</summary>
public sealed class Host : IDisposable
{
    public const string HostId = "76561198000000001", BobId = "76561198000000002";
    public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    public readonly StatsManager Stats; public readonly RunManager Run; public readonly GameDirector Director; public readonly PlayerAvatar Me;
    public Plugin Plugin;
    /// <summary>config is written to the plugin's config file before it loads.</summary>
    public Host(string config = "")
    {
        foreach (var part in Object.FindObjectsOfType<Component>()) Object.Destroy(part.gameObject);
        CoreApi.Pages.Clear(); CoreApi.Language = "en"; SemiFunc.MasterClientOrSingleplayer = true; GUI.enabled = true; Time.time = 0; Paths.ConfigPath = Folder;
        File.WriteAllText(ConfigPath, config);
        Stats = new GameObject("StatsManager").AddComponent<StatsManager>(); Stats.saveFileCurrent = "Run1"; Stats.saveFileReady = true;
        Run = new GameObject("RunManager").AddComponent<RunManager>(); Director = new GameObject("GameDirector").AddComponent<GameDirector>();
        Me = Player("Host", HostId, true); Plugin = new GameObject("Plugin").AddComponent<Plugin>();
    }
    public string ConfigPath => Path.Combine(Folder, "nightmare.repo.passiverecharge.cfg");
    public PlayerAvatar Player(string name, string id, bool local)
    {
        var player = new GameObject(name).AddComponent<PlayerAvatar>(); player.playerName = name; player.steamID = id; player.isLocal = local;
        Director.PlayerList.Add(player); return player;
    }
    /// <summary>A battery item stored in the owner's inventory; kind is its marker component, or none for a drone.</summary>
    public ItemBattery Item<TKind>(PlayerAvatar owner, float percent = 0) where TKind : Component, new()
    {
        var body = new GameObject("Item" + Time.time); var battery = body.AddComponent<ItemBattery>(); body.AddComponent<TKind>(); body.AddComponent<PhysGrabObject>();
        var stored = body.AddComponent<ItemEquippable>(); stored.owner = owner; stored.equipped = true; battery.batteryLife = percent;
        return battery;
    }
    /// <summary>Frames of 0.05 s, each sending Update to the plugin.</summary>
    public void Wait(float seconds)
    {
        for (int frames = (int)Math.Round(seconds / .05f); frames > 0; frames--) { Time.time += .05f; if (Plugin) Plugin.SendMessage("Update"); }
    }
    /// <summary>One draw of the plugin's page, pressing and typing as given, then its notice.</summary>
    public List<string> Page(string? press = null, int field = 0, string typed = "")
    {
        GUILayout.Press = press; if (field > 0) GUILayout.Typing[field] = typed;
        var page = CoreApi.Pages.Single(); var lines = GUILayout.Draw(() => page.Draw(new AddonUi()));
        lines.Add(page.Notice ?? ""); return lines;
    }
    public void Dispose() => Directory.Delete(Folder, true);
}
