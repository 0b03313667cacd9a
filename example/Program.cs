// The start: plays the host's part (the game's managers, the mod loader and the core menu) driven by typed commands.
using System.Globalization; using Nightmare.REPO.Core; using Nightmare.REPO.Truck; using UnityEngine;
using Object = UnityEngine.Object;

var stats = new GameObject("StatsManager").AddComponent<StatsManager>(); var run = new GameObject("RunManager").AddComponent<RunManager>();
var director = new GameObject("GameDirector").AddComponent<GameDirector>();
var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
// First throws when no player or item has the name; the catch below turns that into a message, as
// it does any failed parse.
PlayerAvatar Player(string name) => director.PlayerList.First(p => p.playerName == name);
ItemBattery Item(string name) => Object.FindObjectsOfType<ItemBattery>().First(b => b.name == name);
// Invariant culture makes 12.5 parse with a dot whatever the machine's locale.
float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
Console.WriteLine("Commands: lang, host, level, save, player, item, grab, release, drop, use, wait, page, press, type, batteries, unload.");
while (Console.ReadLine() is { } line)
{
    // rest rejoins the words from a position with single spaces, so a pressed label or typed text
    // may hold spaces.
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries); string rest(int from) => string.Join(' ', a.Skip(from));
    if (a.Length == 0) continue;
    try
    {
        // Cases match on the command and its word count, so a known command with the wrong count
        // falls to default.
        switch (a[0], a.Length)
        {
            case ("lang", 2): CoreApi.Language = a[1]; break;
            case ("host", 2): SemiFunc.MasterClientOrSingleplayer = a[1] == "yes"; break;
            case ("level", 2): run.levelCurrent = a[1]; break;
            // A dash stands for no save: an empty name that is not ready.
            case ("save", 2): stats.saveFileCurrent = a[1] == "-" ? "" : a[1]; stats.saveFileReady = a[1] != "-"; break;
            case ("player", 4):
                var player = new GameObject(a[1]).AddComponent<PlayerAvatar>(); player.playerName = a[1]; player.steamID = a[2] == "-" ? "" : a[2]; player.isLocal = a[3] == "local";
                director.PlayerList.Add(player); break;
            // Words: item name kind owner slot percent bars; gun, melee and baton add that
            // component, disposable marks the battery unchargeable, and any other kind leaves a
            // bare battery item.
            case ("item", 7):
                var owner = Player(a[3]); var body = new GameObject(a[1]); var battery = body.AddComponent<ItemBattery>(); var stored = body.AddComponent<ItemEquippable>(); body.AddComponent<PhysGrabObject>();
                if (a[2] == "gun") body.AddComponent<ItemGun>(); else if (a[2] == "melee") body.AddComponent<ItemMelee>(); else if (a[2] == "baton") body.AddComponent<ItemStunBaton>();
                // The bar count is that percentage of the bars, truncated: 60% of 4 bars is 2.4,
                // stored as 2.
                battery.isUnchargable = a[2] == "disposable"; battery.batteryBars = int.Parse(a[6]); battery.batteryLife = Number(a[5]); battery.batteryLifeInt = (int)(battery.batteryLife * battery.batteryBars / 100);
                // Slots are typed from 1 and stored from 0.
                stored.owner = owner; stored.inventorySpotIndex = int.Parse(a[4]) - 1; stored.equipped = true; break;
            case ("grab", 3): Item(a[1]).GetComponent<PhysGrabObject>().playerGrabbing.Add(Player(a[2])); break;
            case ("release", 2): Item(a[1]).GetComponent<PhysGrabObject>().playerGrabbing.Clear(); break;
            case ("drop", 2): var dropped = Item(a[1]).GetComponent<ItemEquippable>(); dropped.equipped = false; dropped.owner = null; break;
            case ("use", 3): var used = Item(a[1]); used.batteryLife = Number(a[2]); used.batteryLifeInt = (int)(used.batteryLife * used.batteryBars / 100); break;
            case ("wait", 2):
                // Time moves in 0.05 s frames, each followed by one Update: wait 2 runs 40 frames.
                // After unload the destroyed plugin tests false, so only time advances.
                for (int frames = (int)Math.Round(Number(a[1]) / .05f); frames > 0; frames--) { Time.time += .05f; if (plugin) plugin.SendMessage("Update"); }
                break;
            case ("page", 1):
                // Only the first registered page is shown.
                if (CoreApi.Pages.Count == 0) { Console.WriteLine("The menu has no page."); break; }
                var page = CoreApi.Pages[0]; Console.WriteLine("=== " + page.NameProvider() + " ===");
                foreach (var drawn in GUILayout.Draw(() => page.Draw(new AddonUi()))) Console.WriteLine("  " + drawn);
                if (page.Notice != null) Console.WriteLine("Notice: " + page.Notice);
                break;
            case ("press", > 1): GUILayout.Press = rest(1); break;
            // Words: the field index, then the text.
            case ("type", > 2): GUILayout.Typing[int.Parse(a[1])] = rest(2); break;
            case ("batteries", 1):
                // One row per battery: its name, its owner or a dash, and its percentage with one
                // decimal.
                foreach (var each in Object.FindObjectsOfType<ItemBattery>()) Console.WriteLine(each.name + " · " + (each.GetComponent<ItemEquippable>().owner?.playerName ?? "-") + " · " + each.batteryLife.ToString("0.0", CultureInfo.InvariantCulture) + "%");
                break;
            case ("unload", 1): Object.Destroy(plugin.gameObject); break;
            default: Console.WriteLine("Unknown command or wrong number of words: " + line); break;
        }
    }
    catch (Exception e) { Console.WriteLine("Cannot do '" + line + "': " + e.Message); }
}
