using System; using System.Reflection; using HarmonyLib;

namespace Nightmare.REPO.Truck;

/// <summary>
/// Game access by member name, so a game update that renames a member shows up as one clear error
/// instead of a crash inside Update.
/// </summary>
internal static class Runtime
{
    /// <summary>Private members too. A missing one throws, which keeps Awake from registering.</summary>
    internal static MethodInfo Method(Type type, string name) => AccessTools.Method(type, name) ?? throw new MissingMethodException(type.Name, name);
    internal static FieldInfo Field(Type type, string name) => AccessTools.Field(type, name) ?? throw new MissingFieldException(type.Name, name);
    internal static bool Bool(object target, string field) => (bool)Field(target.GetType(), field).GetValue(target);
    internal static int Int(object target, string field) => (int)Field(target.GetType(), field).GetValue(target);
    /// <summary>Only the master client or a single player may change batteries.</summary>
    internal static bool Host => SemiFunc.IsMasterClientOrSingleplayer();
    /// <summary>A run is going outside the main menu and the shop.</summary>
    internal static bool Playing => RunManager.instance && !SemiFunc.IsMainMenu() && !SemiFunc.RunIsShop();
    /// <summary>A disabled player is dead, and their items are not charged.</summary>
    internal static bool Alive(PlayerAvatar player) => !Bool(player, "isDisabled");
}
