using System.Collections.Generic; using System.Globalization; using System.Linq; using BepInEx.Configuration; using Nightmare.REPO.Core; using Nightmare.REPO.Localization; using UnityEngine;

namespace Nightmare.REPO.Truck;

/// <summary>
/// The settings rows of the page. Edits stay pending until the save button, so a half-typed number
/// never reaches the game.
/// </summary>
internal sealed class SettingsUi
{
    /// <summary>Labels are German keys, translated at each draw so a language switch shows at once.</summary>
    private sealed class Row { public string label = "", text = ""; public ConfigEntry<bool>? toggle; public ConfigEntry<float>? number; public float min, max; public bool on; }
    private readonly List<Row> rows = new();
    internal void Heading(string text) => rows.Add(new() { label = text });
    internal void Toggle(ConfigEntry<bool> entry, string label) => rows.Add(new() { label = label, toggle = entry, on = entry.Value });
    internal void Number(ConfigEntry<float> entry, string label, float min, float max) => rows.Add(new() { label = label, number = entry, min = min, max = max, text = entry.Value.ToString(CultureInfo.InvariantCulture) });
    internal void DrawRows(AddonUi ui)
    {
        foreach (var row in rows)
            if (row.toggle != null) row.on = GUILayout.Toggle(row.on, Localizer.Translate(row.label), ui.Body);
            else if (row.number != null) { GUILayout.Label(Localizer.Translate(row.label), ui.Body); row.text = GUILayout.TextField(row.text, ui.Body); }
            else GUILayout.Label(Localizer.Translate(row.label), ui.Title);
    }
    /// <summary>All or nothing: one bad number keeps every entry as it was.</summary>
    internal void DrawSave(AddonUi ui, ConfigFile config, AddonHandle? page)
    {
        if (!GUILayout.Button(Localizer.Translate("Einstellungen speichern"), ui.Button)) return;
        var numbers = rows.Where(r => r.number != null).Select(r => (row: r, ok: float.TryParse(r.text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && value >= r.min && value <= r.max, value)).ToList();
        if (numbers.Any(n => !n.ok)) { page?.Notify(Localizer.Translate("Bitte gültige Zahlen innerhalb der angegebenen Grenzen eingeben."), 8); return; }
        foreach (var row in rows) if (row.toggle != null) row.toggle.Value = row.on;
        foreach (var (row, _, value) in numbers) row.number!.Value = value;
        config.Save(); page?.Notify(Localizer.Translate("Gespeichert. Spielregeln gelten nur, wenn du Host bist."), 8);
    }
}
