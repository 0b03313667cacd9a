/*
 * Supplies German-to-English text for the mod: German source strings are the keys, and the active
 * language comes from a per-thread override or from the core's language setting. `Translate`
 * returns the German text unchanged when the language is "de" and looks up English otherwise.
 * `Capture` renders a piece of text once in each language and stores both in a `LocalText`, so the
 * stored message follows later language switches without being rebuilt. `Describe` and `Help` use
 * the same lookup for addon page metadata and config descriptions.
 */
using System;
using System.Collections.Generic;
using Nightmare.REPO.Core;

namespace Nightmare.REPO.Localization;

internal static class Localizer
{
    /// <summary>
    /// Per-thread override that only `Capture` sets. While it is null, the language comes from
    /// `CoreApi.Language`.
    /// </summary>
    [ThreadStatic] private static string? captureLanguage;
    internal static string Language => captureLanguage ?? CoreApi.Language;
    /// <summary>
    /// Only the exact code "de" selects German. Any other language code gets the English lookup.
    /// </summary>
    internal static string Translate(string german) => Language == "de" ? german : English(german);
    /// <summary>
    /// A key that is missing, or whose value is null, falls back to the German text. An
    /// untranslated string therefore still shows up, just in German.
    /// </summary>
    internal static string English(string german) => Translations.TryGetValue(german, out var english) && english != null ? english : german;
    /// <summary>
    /// Always contains both languages, whatever the current language is. This suits config
    /// descriptions, which are built once at startup.
    /// </summary>
    internal static string Help(string german) => "DE: " + german + "\nEN: " + English(german);
    /// <summary>
    /// Runs `render` twice, first with the language forced to "de" and then to "en`. Side effects
    /// inside `render` therefore happen twice. For example, a render of charging + Translate("
    /// Waffe(n)/Gerät(e) …") with charging = 3 gives "3 Waffe(n)/Gerät(e) …" and "3
    /// weapon(s)/device(s) …".
    /// </summary>
    internal static LocalText Capture(Func<string> render)
    {
        // The previous override is saved and restored in `finally`. This keeps nested captures
        // working and resets the thread's language even if `render` throws.
        var original = captureLanguage;
        try { captureLanguage = "de"; var german = render(); captureLanguage = "en"; return new(german, render()); }
        finally { captureLanguage = original; }
    }
    /// <summary>
    /// Name and description are stored as lambdas rather than strings, so they are translated again
    /// each time they are read. The same instance is returned so the call can wrap the constructor
    /// inline.
    /// </summary>
    internal static AddonDefinition Describe(AddonDefinition definition, string name, string description)
    {
        definition.NameProvider = () => Translate(name);
        definition.DescriptionProvider = () => Translate(description);
        return definition;
    }

    /// <summary>
    /// Uses ordinal comparison, so keys must match the caller's text exactly, including case,
    /// punctuation and leading or trailing spaces such as the one in "Deaktiviert: ".
    /// </summary>
    internal static readonly Dictionary<string, string> Translations = new(StringComparer.Ordinal)
    {
        ["Einstellungen speichern"] = "Save settings",
        ["Deaktiviert: "] = "Disabled: ",
        ["Wartet auf eingelagerte Waffen."] = "Waiting for stored weapons.",
        ["Nur als Host/Einzelspieler. Standardmäßig nur eigene Waffen; Mitspieler müssen im NM Core freigegeben werden."]
            = "Host / single player only. By default, only your own weapons; other players must be enabled in NM Core.",
        ["30–7200 Sekunden von leer bis voll, nach Wartezeit. Synchronisiert in ganzen Akkustrichen."]
            = "30–7200 seconds from empty to full, after the waiting period. Synchronized in complete battery bars.",
        ["0–300 Sekunden. Herausnehmen/Benutzen setzt Wartezeit und unvollständigen Ladestreifen zurück."]
            = "0–300 seconds. Taking out / using an item resets the waiting period and incomplete charge bar.",
        ["Auch andere wiederaufladbare Geräte im Inventar. Standard: ItemGun, ItemMelee, ItemStunBaton. Keine Einweg-/nicht ladbaren Batterien."]
            = "Also recharge other rechargeable inventory devices. Default: ItemGun, ItemMelee, ItemStunBaton. Excludes disposable / unchargeable batteries.",
        ["Eigene Waffen des Hosts aufladen. Mitspieler werden getrennt pro Spielstand freigegeben."]
            = "Recharge the host's own weapons. Other players are enabled separately for each save.",
        ["Volle Ladezeit für freigegebene Mitspieler, unabhängig vom Host."]
            = "Full charge time for enabled players, independently of the host.",
        ["Wartezeit für freigegebene Mitspieler."] = "Waiting period for enabled players.",
        ["Passive Aufladung aktiv"] = "Passive recharge enabled",
        ["Meine eigenen Waffen aufladen"] = "Recharge my own weapons",
        ["Meine Aufladung (Host)"] = "My recharge settings (host)",
        ["Sekunden für eine volle Batterie (30–7200)"] = "Seconds for a full battery (30–7200)",
        ["Wartezeit nach Einlagern (0–300 Sekunden)"] = "Delay after storing (0–300 seconds)",
        ["Auch Drohnen und andere Akku-Geräte aufladen"] = "Also recharge drones and other battery devices",
        ["Aufladung freigegebener Mitspieler"] = "Recharge settings for enabled players",
        ["Passive Aufladung"] = "Passive Recharge",
        ["Eigene Waffen und freigegebene Mitspieler getrennt aufladen."] = "Separate recharge settings for your own weapons and enabled players.",
        ["Passive Aufladung ausgeschaltet."] = "Passive recharge is disabled.",
        ["Als Mitspieler: keine Aufladung durch diesen Mod."] = "As a guest: this mod does not recharge items.",
        ["Wartet auf eine aktive Spielphase außerhalb des Shops."] = "Waiting for active gameplay outside the shop.",
        ["Gerätefehler · neuer Versuch folgt"] = "Device error · retry pending",
        ["Spieler nicht freigegeben"] = "Player not enabled",
        ["Geräteschalter aus"] = "Device switch off",
        ["in Benutzung"] = "in use",
        ["ungültiger Ladestand"] = "invalid charge level",
        ["voll"] = "full",
        ["wartet"] = "waiting",
        ["lädt"] = "charging",
        ["Gerätefehler · andere Akkus laden weiter"] = "Device error · other batteries keep charging",
        ["Aufladung eines Geräts ausgesetzt: "] = "Recharge suspended for one device: ",
        [" Waffe(n)/Gerät(e) laden gerade. Fertige Akkustriche bleiben gespeichert."] = " weapon(s)/device(s) charging. Completed battery bars remain saved.",
        ["Aufladung deaktiviert: "] = "Recharge disabled: ",
        ["Spieler"] = "Player",
        ["Freigegebene Steam-IDs für diesen Spielstand, mit Komma getrennt. Namen dienen nur der Anzeige."]
            = "Enabled Steam IDs for this save, comma-separated. Names are for display only.",
        ["Spielerauswahl für diesen Spielstand gespeichert."] = "Player selection saved for this save.",
        ["Auswahl konnte nicht gespeichert werden: "] = "Could not save selection: ",
        ["PASSIVE AUFLADUNG"] = "PASSIVE RECHARGE",
        ["Host-only. Aufladung kostet keine Truck-Energie. Nur eingelagert, nicht in der Hand oder am Boden. Teilfortschritt bis zum nächsten Akkustrich verfällt beim Herausnehmen."]
            = "Host only. Recharging uses no truck energy. Items must be stored, not held or on the ground. Progress toward the next battery bar is lost when taking an item out.",
        ["Mitspieler freigeben"] = "Enable other players",
        ["Standard: nur du. Haken werden sofort pro Spielstand gespeichert. Ausgewählte Mitspieler brauchen diesen Mod nicht. Ohne Host-Rechte bleibt die Aufladung aus."]
            = "Default: only you. Checkboxes are saved immediately for each save. Selected players do not need this mod. Recharging stays off without host authority.",
        ["Mitspielerauswahl verfügbar, sobald du einen Spielstand als Host geladen hast."]
            = "Player selection is available once you have loaded a save as host.",
        [" (du / Host – Einstellung unten)"] = " (you / host – setting below)",
        [" · Steam-ID noch nicht verfügbar"] = " · Steam ID not available yet",
        [" gespeicherte Freigabe(n), einschließlich abwesender Spieler. Wiederbeitritt wird über die Steam-ID erkannt."]
            = " saved permission(s), including absent players. Rejoining is recognized by Steam ID.",
        ["Alle Mitspieler-Freigaben dieses Spielstands entfernen"] = "Remove all player permissions for this save",
        ["Spielstand fehlt."] = "Save is missing.",
        ["Bitte gültige Zahlen innerhalb der angegebenen Grenzen eingeben."] = "Enter valid numbers within the specified limits.",
        ["Gespeichert. Spielregeln gelten nur, wenn du Host bist."] = "Saved. Game rules apply only when you are the host."
    };
}
/// <summary>
/// Holds one German and one English version of a message. The version returned is chosen each time
/// the text is read.
/// </summary>
internal sealed class LocalText
{
    private readonly string de, en;
    internal LocalText(string german, string english) { de = german; en = english; }
    /// <summary>
    /// Measures whichever version the current language selects, so the length can change when the
    /// language changes.
    /// </summary>
    internal int Length => ToString().Length;
    public override string ToString() => Localizer.Language == "de" ? de : en;
    public static implicit operator string(LocalText value) => value.ToString();
    /// <summary>
    /// A plain string stores the same text in both slots, so it reads the same in every language.
    /// </summary>
    public static implicit operator LocalText(string value) => new(value, value);
}
