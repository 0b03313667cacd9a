/*
 * Passively recharges equipped battery items on the host during active play, and only for owners
 * the host has allowed. The charge is raised in whole battery-bar steps once accumulated time
 * credit covers the next bar. `Awake` binds the config entries, probes the game members reached by
 * reflection and registers a settings page. Only if all of that succeeds does `Update` run a scan
 * every quarter second. Each battery's tracking state lives in `progress` and is dropped whenever
 * the battery is used, changed from outside, or not seen in a scan. The allowed Steam IDs are
 * stored per save in a config entry whose key is derived from the save, which `RefreshPlayers`
 * rebinds when the save changes. `Draw` shows status lines and player toggles and writes the
 * selection through `SaveSelection`.
 */
using System; using System.Collections.Generic; using System.Linq;
using BepInEx; using BepInEx.Configuration; using HarmonyLib; using Nightmare.REPO.Core; using UnityEngine; using Nightmare.REPO.Localization;

namespace Nightmare.REPO.Truck;

[BepInPlugin("nightmare.repo.passiverecharge", "NM_Passive_Recharge_REPO", "0.3.0")]
[BepInDependency("nightmare.repo.core", "2.10.1")][BepInProcess("REPO.exe")]
public sealed class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Each setting comes as a pair: the bare entries apply to the host's own items, and the
    /// "other" entries apply to allowed players.
    /// </summary>
    private ConfigEntry<bool> enabledMod, allDevices, ownEnabled; private ConfigEntry<float> seconds, delay, otherSeconds, otherDelay;
    /// <summary>
    /// Null while no save is loaded as host. `Draw` disables the player toggles in that case.
    /// </summary>
    private ConfigEntry<string>? selectedEntry;
    /// <summary>
    /// `retryAt` holds the time before which a battery that threw is skipped. `tickAt` is the
    /// earliest time of the next scan.
    /// </summary>
    private readonly Dictionary<ItemBattery, Progress> progress = new(); private readonly Dictionary<ItemBattery, float> retryAt = new(); private AddonHandle? page; private float tickAt;
    private readonly SettingsUi settings = new(); private HashSet<string> selected = new(); private string saveScope = ""; private readonly List<PlayerRow> players = new(); private readonly List<string> itemStatus = new(); private Vector2 scroll; private LocalText status = Localizer.Capture(() => Localizer.Translate("Wartet auf eingelagerte Waffen."));
    /// <summary>
    /// Set to true only after every probe and the page registration succeed. The outer failure
    /// handler in `Update` sets it back to false for the rest of the session.
    /// </summary>
    private bool compatible;
    /// <summary>
    /// `storedAt` is when tracking started or last restarted and drives the waiting period.
    /// `percent` is the last level this code knows about, used to detect charge changes made
    /// elsewhere. `owner` detects an item that has changed hands.
    /// </summary>
    private sealed class Progress { public float storedAt, percent; public PlayerAvatar? owner; public readonly RechargeCredit credit = new(); }
    private sealed class PlayerRow { public bool local; public string id = "", name = ""; }
    private void Awake()
    {
        // Section and key names are German. `Help` puts both languages into each description. The
        // ranges match the limits shown in the UI rows below.
        enabledMod = Config.Bind("Allgemein", "Aktiv", true, Localizer.Help("Nur als Host/Einzelspieler. Standardmäßig nur eigene Waffen; Mitspieler müssen im NM Core freigegeben werden."));
        seconds = Config.Bind("Aufladung", "SekundenFuerVolleBatterie", 300f, new ConfigDescription(Localizer.Help("30–7200 Sekunden von leer bis voll, nach Wartezeit. Synchronisiert in ganzen Akkustrichen."), new AcceptableValueRange<float>(30, 7200)));
        delay = Config.Bind("Aufladung", "WartezeitNachEinlagern", 10f, new ConfigDescription(Localizer.Help("0–300 Sekunden. Herausnehmen/Benutzen setzt Wartezeit und unvollständigen Ladestreifen zurück."), new AcceptableValueRange<float>(0, 300)));
        allDevices = Config.Bind("Aufladung", "AlleBatterieGeraete", false, Localizer.Help("Auch andere wiederaufladbare Geräte im Inventar. Standard: ItemGun, ItemMelee, ItemStunBaton. Keine Einweg-/nicht ladbaren Batterien."));
        ownEnabled = Config.Bind("Allgemein", "EigeneWaffenAufladen", true, Localizer.Help("Eigene Waffen des Hosts aufladen. Mitspieler werden getrennt pro Spielstand freigegeben."));
        otherSeconds = Config.Bind("Mitspieler", "SekundenFuerVolleBatterie", 300f, new ConfigDescription(Localizer.Help("Volle Ladezeit für freigegebene Mitspieler, unabhängig vom Host."), new AcceptableValueRange<float>(30, 7200)));
        otherDelay = Config.Bind("Mitspieler", "WartezeitNachEinlagern", 10f, new ConfigDescription(Localizer.Help("Wartezeit für freigegebene Mitspieler."), new AcceptableValueRange<float>(0, 300)));
        settings.Toggle(enabledMod, "Passive Aufladung aktiv"); settings.Toggle(ownEnabled, "Meine eigenen Waffen aufladen");
        settings.Heading("Meine Aufladung (Host)"); settings.Number(seconds, "Sekunden für eine volle Batterie (30–7200)", 30, 7200); settings.Number(delay, "Wartezeit nach Einlagern (0–300 Sekunden)", 0, 300); settings.Toggle(allDevices, "Auch Drohnen und andere Akku-Geräte aufladen");
        settings.Heading("Aufladung freigegebener Mitspieler"); settings.Number(otherSeconds, "Sekunden für eine volle Batterie (30–7200)", 30, 7200); settings.Number(otherDelay, "Wartezeit nach Einlagern (0–300 Sekunden)", 0, 300);
        try
        {
            // Probes every reflected member before registering. If any call throws, the catch logs
            // it, the page is never registered and `compatible` stays false.
            Runtime.Method(typeof(ItemBattery), "BatteryFullPercentChange");
            Runtime.Field(typeof(ItemBattery), "batteryLifeInt");
            Runtime.Field(typeof(StatsManager), "saveFileCurrent");
            Runtime.Field(typeof(StatsManager), "saveFileReady");
            Runtime.Field(typeof(PlayerAvatar), "isLocal");
            Runtime.Field(typeof(PlayerAvatar), "steamID");
            Runtime.Field(typeof(PlayerAvatar), "playerName");
            page = CoreApi.Register(Localizer.Describe(new(
                "nightmare.repo.passiverecharge", "Passive Aufladung", "0.3.0",
                "Eigene Waffen und freigegebene Mitspieler getrennt aufladen.", Draw, 1), "Passive Aufladung", "Eigene Waffen und freigegebene Mitspieler getrennt aufladen."));
            compatible = true;
        }
        catch (System.Exception e) { status = Localizer.Capture(() => Localizer.Translate("Deaktiviert: ") + e.Message); Logger.LogError(e); }
    }
    private void Update()
    {
        // Throttles the scan to at most one run per quarter second.
        if (!compatible || Time.time < tickAt) return;
        // `tickAt` was set to the previous scan time + .25, so now − tickAt + .25 is the real time
        // since the last scan, clamped to 0–0.5. Example: a previous scan at 10.0 set tickAt to
        // 10.25, and a scan at 10.3 gives dt 0.3. The first scan, or one after a long stall, is
        // capped at 0.5.
        var now = Time.time; float dt = Mathf.Min(.5f, Math.Max(0, now - tickAt + .25f)); tickAt = now + .25f;
        try
        {
            // Runs first so the save scope and the selection are current. It also clears progress
            // when the save changes.
            RefreshPlayers();
            if (!enabledMod.Value || !Runtime.Playing || !Runtime.Host)
            {
                // Dropping all progress here means the waiting period starts over once charging
                // becomes possible again.
                progress.Clear(); itemStatus.Clear(); status = Localizer.Capture(() => !enabledMod.Value ? Localizer.Translate("Passive Aufladung ausgeschaltet.") : !Runtime.Host ? Localizer.Translate("Als Mitspieler: keine Aufladung durch diesen Mod.") : Localizer.Translate("Wartet auf eine aktive Spielphase außerhalb des Shops."));
                return;
            }
            // `seen` collects the batteries kept this scan; any tracking entry not in it is pruned
            // after the loop.
            var seen = new HashSet<ItemBattery>(); int charging = 0;
            itemStatus.Clear();
            foreach (var battery in CoreSceneObjects<ItemBattery>.Get())
            {
                if (battery)
                {
                    // A battery whose processing threw is skipped for 10 seconds. The other
                    // batteries carry on.
                    if (retryAt.TryGetValue(battery, out var retry) && now < retry)
                    {
                        ItemStatus(battery, Localizer.Translate("Gerätefehler · neuer Versuch folgt"));
                        continue;
                    }
                    try
                    {
                        // Items with no bars are skipped, which also keeps the bar-size divisions
                        // below from dividing by zero. Skipped items get no status line and lose
                        // any progress when pruning runs.
                        var gameObject = battery.gameObject; if (!battery || !gameObject.scene.IsValid() || !gameObject.scene.isLoaded || battery.isUnchargable || battery.batteryBars <= 0) continue;
                        var item = battery.GetComponent<ItemEquippable>(); var owner = item ? item.GetOwnerPlayerAvatar() : null;
                        if (!item || !item.IsEquipped() || owner == null || !Runtime.Alive(owner)) continue;
                        bool local = Runtime.Bool(owner, "isLocal");
                        // A null Steam ID becomes "", which `RechargeSelection.Allowed` receives
                        // as is.
                        string id = (string)(Runtime.Field(typeof(PlayerAvatar), "steamID").GetValue(owner) ?? "");
                        if (!RechargeSelection.Allowed(local, ownEnabled.Value, id, selected)) { ItemStatus(battery, Localizer.Translate("Spieler nicht freigegeben")); continue; }
                        // Unless the all-devices option is on, only items carrying an `ItemGun`,
                        // `ItemMelee` or `ItemStunBaton` component qualify.
                        if (!allDevices.Value && !battery.GetComponent<ItemGun>() && !battery.GetComponent<ItemMelee>() && !battery.GetComponent<ItemStunBaton>())
                        { ItemStatus(battery, Localizer.Translate("Geräteschalter aus")); continue; }
                        // An item held by any player is left out of `seen`. Its progress is
                        // therefore pruned, and the waiting period restarts after it is released.
                        var phys = battery.GetComponent<PhysGrabObject>(); if (phys && phys.playerGrabbing.Count > 0)
                        { ItemStatus(battery, Localizer.Translate("in Benutzung")); continue; }
                        seen.Add(battery); float level = battery.batteryLife;
                        if (float.IsNaN(level) || float.IsInfinity(level)) { ItemStatus(battery, Localizer.Translate("ungültiger Ladestand")); continue; }
                        // Tracking restarts when the battery is new, has a different owner, or its
                        // level drifted more than 0.01 from the last known value. A fresh
                        // `Progress` brings fresh credit and a new `storedAt`.
                        if (!progress.TryGetValue(battery, out var p) || p.owner != owner || Math.Abs(p.percent - level) > .01f)
                            progress[battery] = p = new() { storedAt = now, percent = level, owner = owner };
                        // A full battery throws away its credit so nothing carries over.
                        // `storedAt` is kept.
                        if (level >= 100) { p.credit.Reset(); ItemStatus(battery, Localizer.Translate("voll")); continue; }
                        if (now - p.storedAt < (local ? delay.Value : otherDelay.Value)) { ItemStatus(battery, Localizer.Translate("wartet")); continue; }
                        charging++; ItemStatus(battery, Localizer.Translate("lädt"));
                        // Credit grows from this scan's dt and the owner's full-charge time: the
                        // host value for the local player, the other value for everyone else.
                        p.credit.Advance(dt, local ? seconds.Value : otherSeconds.Value);
                        // `rise` is the percentage needed to reach the target bar. Example: with 4
                        // bars each bar is 25%, so a target of 3 at level 60 gives rise = 75 − 60
                        // = 15.
                        int bar = RechargeStep.Target(level, battery.batteryBars); double rise = bar * (100d / battery.batteryBars) - level;
                        // The tiny tolerance absorbs floating-point error when the credit exactly
                        // equals `rise`.
                        if (bar <= 0 || p.credit.Percent + .000001 < rise) continue;
                        Runtime.Method(typeof(ItemBattery), "BatteryFullPercentChange").Invoke(battery, [bar, true]);
                        // Credit is spent and `percent` updated only when the level landed on the
                        // bar boundary. Updating `percent` stops the drift check from treating
                        // this change as an outside one. If the call left a different level, the
                        // next scan sees the drift and restarts tracking.
                        if (Math.Abs(battery.batteryLife - bar * (100f / battery.batteryBars)) < .01f) { p.percent = battery.batteryLife; p.credit.Spend(rise); }
                    }
                    catch (System.Exception failure)
                    {
                        // Only this battery is affected. Its progress is discarded and it is
                        // retried 10 seconds later.
                        progress.Remove(battery); retryAt[battery] = now + 10;
                        ItemStatus(battery, Localizer.Translate("Gerätefehler · andere Akkus laden weiter"));
                        Logger.LogWarning(Localizer.Translate("Aufladung eines Geräts ausgesetzt: ") + battery.name + ": " + failure.Message);
                    }
                }
            }
            // A retry entry is removed 10 seconds after its retry time passes, or as soon as its
            // battery is destroyed.
            foreach (var old in retryAt.Keys.Where(k => !k || retryAt[k] < now - 10).ToArray()) retryAt.Remove(old);
            foreach (var old in progress.Keys.Where(k => !k || !seen.Contains(k)).ToArray()) progress.Remove(old);
            status = Localizer.Capture(() => charging + Localizer.Translate(" Waffe(n)/Gerät(e) laden gerade. Fertige Akkustriche bleiben gespeichert."));
        }
        catch (System.Exception e) { compatible = false; progress.Clear(); status = Localizer.Capture(() => Localizer.Translate("Aufladung deaktiviert: ") + e.Message); Logger.LogError(e); }
    }
    private void ItemStatus(ItemBattery battery, string text)
    {
        // Caps the list at 80 lines per scan; later batteries get no line.
        if (itemStatus.Count >= 80) return;
        var item = battery.GetComponent<ItemEquippable>(); var owner = item ? item.GetOwnerPlayerAvatar() : null;
        string name = owner ? ((string)(Runtime.Field(typeof(PlayerAvatar), "playerName").GetValue(owner) ?? Localizer.Translate("Spieler"))) : Localizer.Translate("Spieler");
        // The slot is shown 1-based, with 0 when there is no equippable component.
        int spot = item ? Runtime.Int(item, "inventorySpotIndex") + 1 : 0;
        itemStatus.Add(name + " · Slot " + spot + " · " + battery.name + " · " + battery.batteryLife.ToString("0.0") + "% · " + text);
    }
    private void RefreshPlayers()
    {
        players.Clear(); bool host = Runtime.Host;
        // The save ID is read only when this client is host, both managers exist, the main menu
        // isn't showing and the save is marked ready. Otherwise it is "".
        var save = host && StatsManager.instance && RunManager.instance && !SemiFunc.IsMainMenu() && Runtime.Bool(StatsManager.instance, "saveFileReady") ? ((string)(Runtime.Field(typeof(StatsManager), "saveFileCurrent").GetValue(StatsManager.instance) ?? "")) : "";
        // A save change discards all progress and rebinds the selection entry under a key derived
        // from that save. An empty save leaves no entry, so nothing can be selected.
        if (save != saveScope)
        {
            progress.Clear();
            saveScope = save;
            selectedEntry = save.Length == 0 ? null : Config.Bind("Spielerauswahl", RechargeSelection.ScopeKey(save), "", Localizer.Help("Freigegebene Steam-IDs für diesen Spielstand, mit Komma getrennt. Namen dienen nur der Anzeige."));
        }
        // The selection is re-read every scan, so edits to the config value take effect without a
        // restart.
        selected = RechargeSelection.Read(selectedEntry?.Value ?? "");
        if (!host || !GameDirector.instance || SemiFunc.IsMainMenu()) return;
        foreach (PlayerAvatar player in GameDirector.instance.PlayerList)
            if (player) players.Add(new() { id = (string)(Runtime.Field(typeof(PlayerAvatar), "steamID").GetValue(player) ?? ""), name = (string)(Runtime.Field(typeof(PlayerAvatar), "playerName").GetValue(player) ?? Localizer.Translate("Spieler")), local = Runtime.Bool(player, "isLocal") });
    }
    private void SaveSelection(HashSet<string> next)
    {
        if (selectedEntry == null || !Runtime.Host) return;
        // Auto-save is turned off so the value is written once, by the explicit `Save`. The
        // `finally` block restores the caller's setting.
        string original = selectedEntry.Value; bool save = Config.SaveOnConfigSet; Config.SaveOnConfigSet = false;
        // `selected` is replaced only after saving succeeds. Clearing progress makes the new
        // permissions start from a fresh waiting period.
        try { selectedEntry.Value = RechargeSelection.Write(next); Config.Save(); selected = next; progress.Clear(); page?.Notify(Localizer.Translate("Spielerauswahl für diesen Spielstand gespeichert."), 8); }
        catch (System.Exception e) { selectedEntry.Value = original; page?.Notify(Localizer.Translate("Auswahl konnte nicht gespeichert werden: ") + e.Message, 8); }
        finally { Config.SaveOnConfigSet = save; }
    }
    private void Draw(AddonUi ui)
    {
        GUILayout.Label(Localizer.Translate("PASSIVE AUFLADUNG"), ui.Title);
        GUILayout.Label(Localizer.Translate("Host-only. Aufladung kostet keine Truck-Energie. Nur eingelagert, nicht in der Hand oder am Boden. Teilfortschritt bis zum nächsten Akkustrich verfällt beim Herausnehmen."), ui.Notice);
        GUILayout.Label(status, ui.Small);
        // `EndScrollView` sits in `finally` so the layout groups stay balanced even when drawing a
        // row throws.
        scroll = GUILayout.BeginScrollView(scroll);
        try
        {
            foreach (var line in itemStatus) GUILayout.Label(line, ui.Small);
            GUILayout.Label(Localizer.Translate("Mitspieler freigeben"), ui.Title);
            GUILayout.Label(Localizer.Translate("Standard: nur du. Haken werden sofort pro Spielstand gespeichert. Ausgewählte Mitspieler brauchen diesen Mod nicht. Ohne Host-Rechte bleibt die Aufladung aus."), ui.Body);
            if (selectedEntry == null) GUILayout.Label(Localizer.Translate("Mitspielerauswahl verfügbar, sobald du einen Spielstand als Host geladen hast."), ui.Small);
            foreach (var player in players.OrderBy(p => p.name, StringComparer.OrdinalIgnoreCase))
            {
                // The local player gets no toggle; whether their own items charge is set by the
                // own-weapons setting.
                if (player.local) GUILayout.Label(player.name + Localizer.Translate(" (du / Host – Einstellung unten)"), ui.Body);
                else
                {
                    bool valid = RechargeSelection.ValidId(player.id), checked_ = valid && selected.Contains(player.id);
                    // The previous `GUI.enabled` state is saved and restored, so disabling this
                    // one button doesn't disable the rows after it.
                    bool enabled = GUI.enabled; GUI.enabled = enabled && compatible && selectedEntry != null && valid;
                    // A valid ID is shown only by its last six characters.
                    bool pressed = GUILayout.Button((checked_ ? "✓ " : "○ ") + player.name + (valid ? " · …" + player.id[^6..] : Localizer.Translate(" · Steam-ID noch nicht verfügbar")), ui.Button);
                    GUI.enabled = enabled;
                    if (pressed)
                    {
                        // The change is made on a copy, so `selected` stays as it was if saving
                        // fails.
                        var next = new HashSet<string>(selected); if (checked_) next.Remove(player.id); else next.Add(player.id); SaveSelection(next);
                    }
                }
            }
            if (selectedEntry != null) GUILayout.Label(selected.Count + Localizer.Translate(" gespeicherte Freigabe(n), einschließlich abwesender Spieler. Wiederbeitritt wird über die Steam-ID erkannt."), ui.Small);
            // Shown only when at least one permission is saved; pressing it saves an empty set.
            if (selectedEntry != null && selected.Count > 0 && GUILayout.Button(Localizer.Translate("Alle Mitspieler-Freigaben dieses Spielstands entfernen"), ui.Button)) SaveSelection(new HashSet<string>());
            settings.DrawRows(ui);
        }
        finally { GUILayout.EndScrollView(); }
        // Drawn after the scroll view closes, so the save row stays visible outside the scrolled
        // area.
        settings.DrawSave(ui, Config, page);
    }
    /// <summary>
    /// Unregisters the page and clears the per-battery state.
    /// </summary>
    private void OnDestroy() { page?.Dispose(); progress.Clear(); retryAt.Clear(); }
}
