// Stand-in for the game's own classes, which cannot be had here: plain public fields that the host sets.
using System.Collections.Generic; using UnityEngine;

public class ItemBattery : MonoBehaviour
{
    public bool isUnchargable; public int batteryBars = 4, batteryLifeInt; public float batteryLife;
    /// <summary>Sets the level to whole bars, as the game syncs it.</summary>
    public void BatteryFullPercentChange(int bars, bool charge) { batteryLifeInt = bars; batteryLife = bars * 100f / batteryBars; }
}
public class ItemEquippable : MonoBehaviour
{
    public PlayerAvatar owner; public bool equipped; public int inventorySpotIndex;
    public PlayerAvatar GetOwnerPlayerAvatar() => owner;
    public bool IsEquipped() => equipped;
}
public class ItemGun : MonoBehaviour { }
public class ItemMelee : MonoBehaviour { }
public class ItemStunBaton : MonoBehaviour { }
public class PhysGrabObject : MonoBehaviour { public List<PlayerAvatar> playerGrabbing = new(); }
public class PlayerAvatar : MonoBehaviour { public bool isLocal, isDisabled; public string steamID = "", playerName = ""; }
public class StatsManager : MonoBehaviour
{
    public static StatsManager instance; public string saveFileCurrent = ""; public bool saveFileReady;
    private void Awake() => instance = this;
}
public class RunManager : MonoBehaviour
{
    public static RunManager instance; public string levelCurrent = "Level";
    private void Awake() => instance = this;
}
public class GameDirector : MonoBehaviour
{
    public static GameDirector instance; public List<PlayerAvatar> PlayerList = new();
    private void Awake() => instance = this;
}
public static class SemiFunc
{
    /// <summary>Set by the host: this machine is master client or single player.</summary>
    public static bool MasterClientOrSingleplayer = true;
    public static bool IsMasterClientOrSingleplayer() => MasterClientOrSingleplayer;
    public static bool IsMainMenu() => RunManager.instance && RunManager.instance.levelCurrent == "MainMenu";
    public static bool RunIsShop() => RunManager.instance && RunManager.instance.levelCurrent == "Shop";
}
