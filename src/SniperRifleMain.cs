/*
 * BepInEx entry point for the rifle. On enable, it registers the rifle fisob and hooks game
 * construction, mod initialization and abstract-object realization. Mod init builds and registers
 * the Remix options. Settings are copied into static fields before each game starts and after mod
 * init, when the rifle sprite is also loaded and, if Expedition Enhanced is active, the rifle perk
 * is registered. The realize hook puts an AbstractRifle in place of any plain abstract object of
 * the rifle type.
 */
using BepInEx;
using ExpeditionEnhanced;
using DinoLib;
using Fisobs.Core;
using Fisobs.Creature;
using Fisobs.Properties;
using Fisobs.Sandbox;
using MonoMod.RuntimeDetour;
using On;
using On.Menu;
using UnityEngine;
using RWCustom;
using SBCameraScroll;

namespace SniperRifle;

[BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
[BepInDependency("fisobs", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("SBCameraScroll", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("expeditionenhanced", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("Dino.DinoLib", BepInDependency.DependencyFlags.SoftDependency)]
public class SniperRifleMain : BaseUnityPlugin
{
    public const string PLUGIN_GUID = "Dino.SniperRifle";
    public const string PLUGIN_NAME = "Sniper Rifle";
    public const string PLUGIN_VERSION = "0.2.0";
    public RifleRemixMenu Options;

    /// <summary>
    /// Static copies of the Remix options, filled by ReadSettings and read by SniperRifle.
    /// </summary>
    public static bool autoFocus;
    public static bool infiniteAmmo;

    public void OnEnable()
    {
        On.Player.Update += PlayerUpdateHook;

        Content.Register(new RifleFisob());

        On.RainWorldGame.ctor += RainWorldGameHook;
        On.RainWorld.PostModsInit += PostModsInitHook;
        On.RainWorld.OnModsInit += ModsInitHook;
        On.AbstractPhysicalObject.Realize += RealizeHook;
    }

    /// <summary>
    /// The check applies after orig, to objects of the rifle type that are not AbstractRifle and
    /// got no realized body. For those, a new AbstractRifle with the same position and ID and 5
    /// rounds is added to the room and realized. The original entity stays as it was.
    /// </summary>
    private void RealizeHook(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        orig(self);
        if (self.realizedObject == null && self.type == RifleFisob.SniperRifle && !(self is AbstractRifle))
        {
            AbstractRifle newRifle = new AbstractRifle(self.world, self.pos, self.ID);
            newRifle.Ammo = 5;
            self.Room.AddEntity(newRifle);
            newRifle.RealizeInRoom();
        }
    }
    private void RainWorldGameHook(On.RainWorldGame.orig_ctor orig, RainWorldGame self, ProcessManager manager)
    {
        // Settings are read before the game is built, so rifles realized during construction see
        // the current options.
        ReadSettings();
        orig(self, manager);
    }

    private void PostModsInitHook(On.RainWorld.orig_PostModsInit orig, RainWorld self)
    {
        // This relies on Options having been created in ModsInitHook before this point.
        ReadSettings();
        orig(self);
        DCustom.LoadCustomAsset("SniperRifle", PLUGIN_NAME, false);
        foreach (var mod in ModManager.ActiveMods)
        {
            if (mod.id == "expeditionenhanced")
            {
                ExpeditionEnhancedSupport();
            }
        }
    }
    private void ExpeditionEnhancedSupport()
    {
        ExpeditionsEnhanced.RegisterExpeditionContent(new CustomContent[] { new RiflePerk() });
    }

    private void ModsInitHook(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        // The options object is created once and reused if mod init runs again.
        if (Options == null) Options = new RifleRemixMenu();
        MachineConnector.SetRegisteredOI(PLUGIN_GUID, Options);

        orig(self);
    }

    public void ReadSettings()
    {
        autoFocus = Options.rifleAutoFocus.Value;
        infiniteAmmo = Options.infiniteAmmo.Value;
    }

    private void PlayerUpdateHook(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig(self, eu);
    }

    /// <summary>
    /// Adds a rifle with a fresh ID at the player's main body chunk and realizes it there.
    /// </summary>
    private void spawnSniperRifle(Player player)
    {
        Room rm = player.room;

        AbstractRifle abstractRifle = new AbstractRifle(rm.world, rm.GetWorldCoordinate(player.mainBodyChunk.pos), rm.game.GetNewID());

        rm.abstractRoom.AddEntity(abstractRifle);

        abstractRifle.RealizeInRoom();

        Debug.Log("Rifle Spawned");
    }
}
