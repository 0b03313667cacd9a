using System; using System.Collections.Generic; using System.Linq; using System.Text.RegularExpressions; using Nightmare.REPO.Localization;

namespace Nightmare.REPO.Truck;

/// <summary>The players chosen per save, kept as a comma-separated config value of Steam IDs.</summary>
internal static class RechargeSelection
{
    /// <summary>A Steam ID64: 17 decimal digits.</summary>
    internal static bool ValidId(string id) => id.Length == 17 && id.All(c => c is >= '0' and <= '9');
    /// <summary>The host's own items follow ownEnabled; another player's only when chosen by a valid id.</summary>
    internal static bool Allowed(bool local, bool ownEnabled, string id, HashSet<string> selected) => local ? ownEnabled : ValidId(id) && selected.Contains(id);
    /// <summary>An entry may carry a name beside its id; the name is for display only, and an entry without an id is ignored.</summary>
    internal static HashSet<string> Read(string value) => new(value.Split(',').Select(entry => Regex.Match(entry, "(?<![0-9])[0-9]{17}(?![0-9])")).Where(m => m.Success).Select(m => m.Value));
    /// <summary>Sorted, so the same choice always writes the same value.</summary>
    internal static string Write(IEnumerable<string> ids) => string.Join(",", ids.OrderBy(id => id, StringComparer.Ordinal));
    /// <summary>The save's name as a config key, with the characters that a key cannot hold replaced.</summary>
    internal static string ScopeKey(string save)
    {
        if (string.IsNullOrWhiteSpace(save)) throw new ArgumentException(Localizer.Translate("Spielstand fehlt."));
        return new string(save.Select(c => "=\r\n\t\\\"'[]".IndexOf(c) >= 0 ? '_' : c).ToArray());
    }
}
