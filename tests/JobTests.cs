/*
 * Drives the plugin end to end through the Host fixture, one fixture per test. A host is built,
 * optionally seeded with config text, then players and stored items are added. Time is advanced
 * with Wait, and the menu page is pressed and typed into with Page before battery percentages,
 * page lines and the config file are checked. The numbers rest on the defaults of a 10 s delay
 * after storing and 300 s from empty to full, so one of four bars takes 75 s of charging.
 */
using Nightmare.REPO.Core; using Nightmare.REPO.Truck; using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>One test a job, driving the plugin as the host does.</summary>
public class JobTests
{
    [Fact]
    public void Loading_binds_settings_with_both_languages_and_registers_the_page()
    {
        using var host = new Host(); var config = File.ReadAllText(host.ConfigPath);
        Assert.Contains("## DE: 30–7200 Sekunden von leer bis voll", config); Assert.Contains("## EN: 30–7200 seconds from empty to full", config);
        Assert.Equal("Passive Recharge", CoreApi.Pages.Single().NameProvider());
    }
    [Fact]
    public void Charges_the_hosts_stored_gun_in_whole_bars_after_the_delay()
    {
        using var host = new Host(); var gun = host.Item<ItemGun>(host.Me);
        // 9 s is still inside the 10 s delay.
        host.Wait(9); Assert.Contains(host.Page(), l => l.EndsWith("waiting"));
        host.Wait(71); Assert.Equal(0f, gun.batteryLife); // 70 s of 300 s credit is less than one of four bars
        // At 90 s charging has run 80 s, past the 75 s a bar needs, so one bar, 25%, is added.
        host.Wait(10); Assert.Equal(25f, gun.batteryLife);
        gun.batteryLife = 10; // used: the delay starts again and the partial credit is lost
        // Only the gap to the next whole bar is needed: from 10% that is 15%, or 45 s. After the
        // new 10 s delay, 40 s of charging falls short, and 50 s, ten seconds later, is enough.
        host.Wait(50); Assert.Equal(10f, gun.batteryLife);
        host.Wait(10); Assert.Equal(25f, gun.batteryLife);
    }
    [Theory]
    [InlineData("held")] [InlineData("dropped")] [InlineData("unchargeable")] [InlineData("drone")] [InlineData("dead")]
    [InlineData("disabled")] [InlineData("own off")] [InlineData("guest")] [InlineData("shop")]
    public void Leaves_alone_what_must_not_charge(string reason)
    {
        // Aktiv switches the whole feature off, and EigeneWaffenAufladen switches off the host's
        // own weapons.
        using var host = new Host(reason == "disabled" ? "[Allgemein]\nAktiv = false" : reason == "own off" ? "[Allgemein]\nEigeneWaffenAufladen = false" : "");
        var item = reason == "drone" ? host.Item<MonoBehaviour>(host.Me) : host.Item<ItemGun>(host.Me);
        if (reason == "held") item.GetComponent<PhysGrabObject>().playerGrabbing.Add(host.Me);
        if (reason == "dropped") item.GetComponent<ItemEquippable>().equipped = false;
        item.isUnchargable = reason == "unchargeable"; host.Me.isDisabled = reason == "dead";
        SemiFunc.MasterClientOrSingleplayer = reason != "guest"; if (reason == "shop") host.Run.levelCurrent = "Shop";
        // 100 s is past the 85 s that the delay and one bar would take, so any charge would show.
        host.Wait(100);
        Assert.Equal(0f, item.batteryLife);
    }
    [Fact]
    public void Charges_a_chosen_players_gun_at_their_rate_and_not_an_unchosen_ones()
    {
        // At 60 s for a full battery a bar takes 15 s. With no delay, Bob's gun gains one bar in
        // the 16 s after he is chosen, while Eve, never chosen, stays empty.
        using var host = new Host("[Mitspieler]\nSekundenFuerVolleBatterie = 60\nWartezeitNachEinlagern = 0");
        var bobGun = host.Item<ItemGun>(host.Player("Bob", Host.BobId, false)); var eveGun = host.Item<ItemGun>(host.Player("Eve", "76561198000000003", false));
        host.Wait(1); host.Page("○ Bob");
        host.Wait(16);
        Assert.Equal(25f, bobGun.batteryLife); Assert.Equal(0f, eveGun.batteryLife);
        Assert.Contains(host.Page(), l => l.StartsWith("Eve") && l.EndsWith("Player not enabled"));
    }
    [Fact]
    public void Keeps_chosen_players_per_save_in_the_config_file()
    {
        using var host = new Host(); host.Player("Bob", Host.BobId, false);
        host.Wait(1); host.Page("○ Bob");
        // Choices are stored per save, with the save name as the key and the ids as the value.
        Assert.Contains("Run1 = " + Host.BobId, File.ReadAllText(host.ConfigPath));
        // Under Run2 Bob starts unchosen, and this press chooses him for Run2 alone, as the file
        // check below shows.
        host.Stats.saveFileCurrent = "Run2"; host.Wait(1); Assert.Contains(host.Page("○ Bob"), l => l.StartsWith("[○ Bob"));
        host.Stats.saveFileCurrent = "Run1"; Object.Destroy(host.Plugin.gameObject); host.Plugin = new GameObject("Plugin").AddComponent<Plugin>(); host.Wait(1);
        Assert.Contains(host.Page(), l => l.StartsWith("[✓ Bob"));
        host.Page("Remove all player permissions");
        var config = File.ReadAllText(host.ConfigPath); // the other save's choice survives
        Assert.DoesNotContain("Run1 = " + Host.BobId, config); Assert.Contains("Run2 = " + Host.BobId, config); Assert.Contains(host.Page(), l => l.StartsWith("[○ Bob"));
    }
    [Fact]
    public void Saves_edited_settings_and_the_next_charge_follows_them()
    {
        using var host = new Host(); var drone = host.Item<MonoBehaviour>(host.Me);
        // Edits stay on the page until Save settings writes them.
        host.Page(field: 1, typed: "60"); host.Page("Also recharge drones");
        Assert.Contains("Saved. Game rules apply only when you are the host.", host.Page("Save settings"));
        Assert.Contains("SekundenFuerVolleBatterie = 60", File.ReadAllText(host.ConfigPath));
        host.Wait(24); Assert.Equal(0f, drone.batteryLife); // a delay of 10 s, then 15 s a bar
        host.Wait(2); Assert.Equal(25f, drone.batteryLife);
    }
    [Theory]
    [InlineData("abc", false)] [InlineData("5", false)] [InlineData("7200", true)]
    public void Saves_settings_only_when_every_number_is_within_its_limits(string typed, bool saved)
    {
        using var host = new Host(); host.Page("Recharge my own weapons", 1, typed);
        // The seconds must lie in 30–7200, so abc and 5 fail and 7200 passes at the edge. A failed
        // save writes no setting, so the toggle stays True as well.
        var notice = host.Page("Save settings").Last(); var config = File.ReadAllText(host.ConfigPath);
        Assert.Equal(saved ? "Saved. Game rules apply only when you are the host." : "Enter valid numbers within the specified limits.", notice);
        Assert.Contains(saved ? "SekundenFuerVolleBatterie = 7200" : "SekundenFuerVolleBatterie = 300", config);
        Assert.Contains(saved ? "EigeneWaffenAufladen = False" : "EigeneWaffenAufladen = True", config);
    }
    [Fact]
    public void Shows_the_page_in_German_and_English()
    {
        using var host = new Host(); host.Wait(1);
        CoreApi.Language = "de";
        Assert.Equal("Passive Aufladung", CoreApi.Pages.Single().NameProvider());
        Assert.Contains("0 Waffe(n)/Gerät(e) laden gerade. Fertige Akkustriche bleiben gespeichert.", host.Page()); Assert.Contains("[Einstellungen speichern]", host.Page());
        CoreApi.Language = "en";
        Assert.Contains("0 weapon(s)/device(s) charging. Completed battery bars remain saved.", host.Page()); Assert.Contains("[Save settings]", host.Page());
    }
    [Fact]
    public void Unloading_removes_the_page()
    {
        using var host = new Host(); Object.Destroy(host.Plugin.gameObject);
        Assert.Empty(CoreApi.Pages);
    }
}
