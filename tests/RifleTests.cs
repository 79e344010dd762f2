/*
 * Tests for the sniper rifle mod that drive whole games through a host harness: each test builds a
 * fresh scene, feeds held keys tick by tick, and checks ammo, grasps, camera zoom, laser and
 * sprites. The helpers at the top turn a scene into its ammo count and camera centre, replay key
 * sets for a number of ticks, and capture console output, where sounds and noises show up by name.
 * Zoom, option entries and the console are shared static state that the tests change, so tests run
 * one after another and reset options in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using DinoLib;
using ExpeditionEnhanced;
using Fisobs.Core;
using Menu.Remix.MixedUI;
using SBCameraScroll;
using SniperRifle;
using UnityEngine;
using Xunit;
using Rifle = SniperRifle.SniperRifle;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plug-in is started once for the whole run, as the host starts it; every test builds its own game.
public class RifleTests
{
    /// <summary>
    /// Kept so the first test can check that the started plug-in carries the mod's GUID.
    /// </summary>
    static readonly BepInEx.BepInPlugin plugin;
    static RifleTests() => plugin = Host.Start(false);
    static RifleRemixMenu Options => (RifleRemixMenu)MachineConnector.GetRegisteredOI(SniperRifleMain.PLUGIN_GUID);

    /// <summary>
    /// Every scene comes from a new game; nothing from an earlier test's scene carries over, apart
    /// from static state.
    /// </summary>
    static Scene Build(bool arena = false) => Host.BuildGame(arena, false);
    static int Ammo(Scene scene) => ((AbstractGun)scene.rifle.abstractPhysicalObject).Ammo;
    /// <summary>
    /// Passing no keys releases every key for the given ticks, which the tests use to end one held
    /// press before starting the next.
    /// </summary>
    static void Hold(Scene scene, int ticks, params string[] keys) => Host.Step(scene, Host.Input(keys), ticks);
    /// <summary>
    /// The camera position is the lower-left corner, so adding half the screen size gives the point
    /// the view is centred on.
    /// </summary>
    static Vector2 CameraCentre(Scene scene) => scene.camera.pos + scene.camera.sSize / 2f;

    /// <summary>
    /// Puts the rifle in both hands, facing right: one tick of right to set the facing, then up
    /// with pick-up held for 30 ticks, which the hand-switch test shows is the length needed, then
    /// a release so later holds start from zero.
    /// </summary>
    static Scene TwoHanded(bool arena = false)
    {
        var scene = Build(arena);
        Hold(scene, 1, "right");
        Hold(scene, 30, "up", "pckp");
        Hold(scene, 1);
        return scene;
    }

    /// <summary>
    /// Sounds and noises show up as console text, so tests assert on what an action printed; the
    /// finally block restores the real output even if the action throws, so later tests keep
    /// writing to the console.
    /// </summary>
    static string Printed(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void StartRegistersTheFisobAndTheHooks()
    {
        Assert.Equal(SniperRifleMain.PLUGIN_GUID, plugin.GUID);
        var fisob = Assert.IsType<RifleFisob>(Content.Items[RifleFisob.SniperRifle]);
        var unlock = Assert.Single(fisob.SandboxUnlocks);
        Assert.Equal(RifleFisob.SniperRifleUnlock, unlock.Type);
        Assert.Equal(MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, unlock.Parent);
        Assert.IsType<RifleRemixMenu>(MachineConnector.GetRegisteredOI(SniperRifleMain.PLUGIN_GUID));
    }

    [Fact]
    public void OptionsPageShowsTheBoxesAndTheSettingsAreReadAtGameStartAndPostModsInit()
    {
        // Calling OnModsInit again must leave the same registered menu in place rather than
        // register a second one.
        var menu = Options;
        Host.rainWorld.OnModsInit();
        Assert.Same(menu, Options);
        var tab = Host.OpenOptions(SniperRifleMain.PLUGIN_GUID);
        Assert.Equal("Options", tab.name);
        Assert.Equal(new[] { "General Options", "Qol", "cheats" }, tab.items.OfType<OpLabel>().Select(label => label.text));
        var boxes = tab.items.OfType<OpCheckBox>().ToArray();
        Assert.Equal(new[] { "rifleAutoFocus", "SniperRifleInititeAmmo" }, boxes.Select(box => box.cfgEntry.key));
        Assert.Equal("Does the rifle have infinite ammo?", boxes[1].description);
        try
        {
            // Setting the entry alone does not change the flag; the flag only picks up the value
            // when a new RainWorldGame is constructed.
            boxes[0].cfgEntry.Value = true;
            Assert.False(SniperRifleMain.autoFocus);
            new RainWorldGame(new ProcessManager(Host.rainWorld));
            Assert.True(SniperRifleMain.autoFocus);
        }
        finally { boxes[0].cfgEntry.Value = false; }
        // The entry is back to false here, so PostModsInit reading it again turns the flag off.
        Host.rainWorld.PostModsInit();
        Assert.False(SniperRifleMain.autoFocus);
    }

    [Fact]
    public void PostModsInitLoadsTheRifleSprite()
    {
        // The rifle's own element loads, while the icon name throws, so no icon element is loaded
        // under that name.
        Assert.NotNull(new FSprite("SniperRifle", true));
        Assert.ThrowsAny<Exception>(() => new FSprite("icon_SniperRifle", true));
    }

    [Fact]
    public void ExpeditionPerkIsRegisteredWithItsModAndStartsWithABombAndARifle()
    {
        var scene = Build();
        int count = scene.room.abstractRoom.entities.Count;
        // Before the Expedition Enhanced mod is active and PostModsInit has run, starting with
        // this perk adds no entity to the room.
        ExpeditionsEnhanced.StartExpedition(scene.room, scene.player.abstractPhysicalObject.pos, "unl-SniperRifle");
        Assert.Equal(count, scene.room.abstractRoom.entities.Count);

        ModManager.ActiveMods.Add(new() { id = "expeditionenhanced" });
        // The fake mod entry is removed in finally so the mod list is not left changed for other
        // tests.
        try { Host.rainWorld.PostModsInit(); } finally { ModManager.ActiveMods.RemoveAt(ModManager.ActiveMods.Count - 1); }
        var entities = Host.BuildGame(false, true).room.abstractRoom.entities;
        Assert.IsType<ScavengerBomb>(Assert.Single(entities, e => e.type == AbstractPhysicalObject.AbstractObjectType.ScavengerBomb).realizedObject);
        Assert.IsType<Rifle>(Assert.Single(entities.OfType<AbstractRifle>()).realizedObject);
    }

    [Fact]
    public void SavedRifleLoadsBackWithItsAmmoAndFallsBackToFive()
    {
        var scene = Build();
        var world = scene.room.world;
        ((AbstractGun)scene.rifle.abstractPhysicalObject).Ammo = 7;
        // Round trip through the save string: the reloaded object is an AbstractRifle with the
        // same ammo and position.
        var loaded = Assert.IsType<AbstractRifle>(SaveState.AbstractPhysicalObjectFromString(world, scene.rifle.abstractPhysicalObject.ToString()));
        Assert.Equal(7, loaded.Ammo);
        Assert.Equal(scene.rifle.abstractPhysicalObject.pos, loaded.pos);
        // A save string with no ammo field, or with a field that is not a number, falls back to 5
        // rounds.
        Assert.Equal(5, ((AbstractRifle)SaveState.AbstractPhysicalObjectFromString(world, "ID.9<oA>SniperRifle<oA>0.5.2")).Ammo);
        Assert.Equal(5, ((AbstractRifle)SaveState.AbstractPhysicalObjectFromString(world, "ID.9<oA>SniperRifle<oA>0.5.2<oA>lots")).Ammo);
        var fisob = Content.Items[RifleFisob.SniperRifle];
        var data = new EntitySaveData(new EntityID(9), loaded.pos, "7");
        // Parsing through the fisob ignores the custom data "7" and also yields the default 5.
        Assert.Equal(5, ((AbstractRifle)fisob.Parse(world, data, fisob.SandboxUnlocks[0])).Ammo);
    }

    [Fact]
    public void RealizationPlacesTheRifleMakesPlainRifleObjectsRealAndGivesInfiniteAmmo()
    {
        var scene = Build();
        var at = new WorldCoordinate(0, 20, 3);
        var rifle = new AbstractRifle(scene.room.world, at, scene.game.GetNewID());
        scene.room.abstractRoom.AddEntity(rifle);
        rifle.RealizeInRoom();
        var realized = Assert.IsType<Rifle>(rifle.realizedObject);
        // A rifle realized from its abstract object is placed at the middle of its tile and joins
        // the room's update list.
        Assert.Equal(scene.room.MiddleOfTile(at.Tile), realized.firstChunk.pos);
        Assert.Contains(realized, scene.room.updateList);

        // A plain abstract object with the rifle type is not realized itself; an AbstractRifle
        // with 5 rounds is added to the room and realized in its place.
        var plain = new AbstractPhysicalObject(scene.room.world, RifleFisob.SniperRifle, null, at, scene.game.GetNewID());
        scene.room.abstractRoom.AddEntity(plain);
        plain.RealizeInRoom();
        Assert.Null(plain.realizedObject);
        var made = scene.room.abstractRoom.entities.OfType<AbstractRifle>().Last();
        Assert.Equal(5, made.Ammo);
        Assert.Contains(made.realizedObject, scene.room.updateList);

        // With infinite ammo on, a newly built rifle starts with 9999 rounds; once the option is
        // off a new build is back to 5.
        Options.infiniteAmmo.Value = true;
        try { Assert.Equal(9999, Ammo(Build())); }
        finally { Options.infiniteAmmo.Value = false; }
        Assert.Equal(5, Ammo(Build()));
    }

    [Fact]
    public void GrabbedRifleIsCarriedAndUpWithPickUpFor30TicksSwitchesHands()
    {
        var scene = Build();
        Assert.Equal(Weapon.Mode.Carried, scene.rifle.mode);
        Assert.True(scene.rifle.firstChunk.collideWithTerrain);
        Assert.Equal(Player.ObjectGrabability.OneHand, scene.player.Grabability(scene.rifle));
        // 29 ticks of up plus pick-up are one short: the blink counter reads 5 but the grip stays
        // one-handed.
        Hold(scene, 29, "up", "pckp");
        Assert.Equal(5, scene.player.graphicsModule.blink);
        Hold(scene, 1);
        // The release in between resets the count, so a second 29-tick hold still fails; only a
        // continuous hold of 30 or more switches hands and plays the throw sound.
        Hold(scene, 29, "up", "pckp");
        Assert.Equal(Player.ObjectGrabability.OneHand, scene.player.Grabability(scene.rifle));
        Assert.Contains("Slugcat_Throw_Creature", Printed(() => Hold(scene, 31, "up", "pckp")));
        Assert.Equal(Player.ObjectGrabability.TwoHands, scene.player.Grabability(scene.rifle));
        Hold(scene, 1);
        // Repeating the gesture while holding right leaves the rifle in two hands.
        Hold(scene, 30, "up", "pckp", "right");
        Assert.Equal(Player.ObjectGrabability.TwoHands, scene.player.Grabability(scene.rifle));
    }

    [Fact]
    public void AimingPinsThePlayerSteersZoomsAndTheMapKeyTurnsTheScopeOff()
    {
        var scene = TwoHanded();
        // Down with pick-up for 30 ticks brings the scope up.
        Hold(scene, 30, "down", "pckp");
        var pinned = scene.player.mainBodyChunk.pos;
        // A 20-unit sideways velocity over 100 ticks leaves the body exactly where it was, showing
        // the player is pinned while aiming.
        scene.player.mainBodyChunk.vel = new Vector2(20f, 0f);
        Hold(scene, 100);
        Assert.Equal(pinned, scene.player.mainBodyChunk.pos);
        scene.player.mainBodyChunk.vel = Vector2.zero;
        // Aiming zooms to about 4 and centres the view between x 150 and 260.
        Assert.InRange(RoomCameraMod.camera_zoom, 3.9f, 4f);
        Assert.InRange(CameraCentre(scene).x, 150f, 260f);

        // Holding right, then left, moves the view by more than 50 units, and holding up lifts the
        // laser's hit point by more than 50.
        Hold(scene, 100, "right");
        float farther = CameraCentre(scene).x;
        Hold(scene, 100, "left");
        Assert.True(CameraCentre(scene).x < farther - 50f);

        float laser = ((Rifle)scene.rifle).laserHitPos.y;
        Hold(scene, 60, "up");
        Assert.True(((Rifle)scene.rifle).laserHitPos.y > laser + 50f);

        // Holding jump for 60 ticks raises the zoom to about 6.
        Hold(scene, 60, "jmp");
        Assert.InRange(RoomCameraMod.camera_zoom, 5.9f, 6f);
        // One tick of the map key turns the scope off; after 100 idle ticks the zoom is back to 1
        // and the view centre equals the player's body position exactly, since the camera is reset
        // to the body minus half the screen.
        Hold(scene, 1, "mp");
        Hold(scene, 100);
        Assert.InRange(RoomCameraMod.camera_zoom, 0.999f, 1.01f);
        Assert.Equal(scene.player.mainBodyChunk.pos, CameraCentre(scene));
    }

    [Fact]
    public void ArenaSessionsLeaveTheCameraAlone()
    {
        var scene = TwoHanded(arena: true);
        float zoom = RoomCameraMod.camera_zoom;
        var camera = scene.camera.pos;
        // The same aim gesture that zooms in story play changes neither zoom nor camera position
        // in an arena session.
        Hold(scene, 30, "down", "pckp");
        Hold(scene, 60);
        Assert.Equal(zoom, RoomCameraMod.camera_zoom);
        Assert.Equal(camera, scene.camera.pos);
    }

    [Fact]
    public void HoldingPickUpWithABombFor40TicksReloadsEightRounds()
    {
        var scene = Build();
        var bomb = scene.player.grasps[1].grabbed;
        // The first 40 ticks of down plus pick-up raise the scope; the reload count runs over the
        // next pick-up hold.
        Hold(scene, 40, "down", "pckp");
        // After 39 ticks the ammo is still 5; the 40th tick loads 8 rounds, 5 + 8 = 13, and the
        // bomb leaves the second hand and the room.
        Hold(scene, 39, "pckp");
        Assert.Equal(5, Ammo(scene));
        Hold(scene, 1, "pckp");
        Assert.Equal(13, Ammo(scene));
        Assert.Null(scene.player.grasps[1]);
        Assert.DoesNotContain(bomb, scene.room.updateList);
    }

    [Fact]
    public void ThrowFiresABulletThatKillsTheCreatureThenCoolsDownFor120Ticks()
    {
        var scene = TwoHanded();
        // A two-tick throw fires once: the creature dies, ammo goes from 5 to 4, an explosion
        // sound, a noise and an explosion light appear, and the rifle is pushed back to the left.
        string printed = Printed(() => Hold(scene, 2, "thrw"));
        Assert.True(scene.creature.dead);
        Assert.Equal(4, Ammo(scene));
        Assert.Contains("Bomb_Explode", printed);
        Assert.Contains("noise", printed);
        Assert.Contains(scene.room.updateList, obj => obj is Explosion.ExplosionLight);
        Assert.True(scene.rifle.firstChunk.vel.x < 0f);

        // Holding throw for 100 more ticks fires nothing, so ammo stays 4, while the clamp-lock
        // sound is printed exactly twice.
        printed = Printed(() => Hold(scene, 100, "thrw"));
        Assert.Equal(4, Ammo(scene));
        Assert.Equal(2, printed.Split("Gate_Clamp_Lock").Length - 1);
        // After 18 idle ticks a one-tick throw fires again, taking ammo to 3.
        Hold(scene, 18);
        Hold(scene, 1, "thrw");
        Assert.Equal(3, Ammo(scene));
    }

    [Fact]
    public void NoShotWithOneHandOrWithoutAmmoAndNoHitBeyondAWall()
    {
        var scene = Build();
        Hold(scene, 1, "right");
        // With the rifle in one hand a throw neither spends ammo nor harms the creature.
        Hold(scene, 2, "thrw");
        Assert.Equal(5, Ammo(scene));
        Assert.False(scene.creature.dead);

        scene = TwoHanded();
        ((AbstractGun)scene.rifle.abstractPhysicalObject).Ammo = 0;
        Hold(scene, 2, "thrw");
        Assert.False(scene.creature.dead);

        scene = TwoHanded();
        scene.creature.firstChunk.collideWithTerrain = false;
        // The creature is moved past the wall with terrain collision off, so it stays there: the
        // shot is spent, 4 rounds left, but it does not die.
        scene.creature.firstChunk.pos = new Vector2(1300f, 50f);
        Hold(scene, 2, "thrw");
        Assert.Equal(4, Ammo(scene));
        Assert.False(scene.creature.dead);
    }

    [Fact]
    public void LaserStopsAtTheNearerOfCreatureAndWall()
    {
        var scene = TwoHanded();
        var rifle = (Rifle)scene.rifle;
        // At the start the laser stops near x 299, at the creature.
        Assert.InRange(rifle.laserHitPos.x, 298.9f, 299.1f);
        scene.creature.firstChunk.collideWithTerrain = false;
        scene.creature.firstChunk.pos = new Vector2(1300f, 50f);
        Hold(scene, 1);
        // Once the creature is past the wall the laser runs on to x 1200.
        Assert.InRange(rifle.laserHitPos.x, 1199.9f, 1200.1f);
    }

    [Fact]
    public void AutoFocusCentresTheScopeOnALivingCreatureOnly()
    {
        // Aims with the option set as given, moves the creature to x 410 with radius 20,
        // optionally kills it, and returns where the view settled after 100 ticks.
        float CentreAfterTheCreatureMoves(bool autoFocus, bool dead)
        {
            Options.rifleAutoFocus.Value = autoFocus;
            try
            {
                var scene = TwoHanded();
                Hold(scene, 30, "down", "pckp");
                scene.creature.firstChunk.rad = 20f;
                scene.creature.firstChunk.pos = new Vector2(410f, 50f);
                if (dead) scene.creature.Die();
                Hold(scene, 100);
                return CameraCentre(scene).x;
            }
            finally { Options.rifleAutoFocus.Value = false; }
        }
        // Only with auto-focus on and the creature alive does the view move to about x 300; a dead
        // creature, or auto-focus off, leaves it in the usual 150 to 260 range.
        Assert.InRange(CentreAfterTheCreatureMoves(true, false), 280f, 320f);
        Assert.InRange(CentreAfterTheCreatureMoves(true, true), 150f, 260f);
        Assert.InRange(CentreAfterTheCreatureMoves(false, false), 150f, 260f);
    }

    [Fact]
    public void SpritesFollowTheAimAndGoWithTheRifle()
    {
        var scene = Build();
        var sprites = scene.sprites.sprites;
        // Sprite 0 is the laser and sprite 1 the rifle, both added to the camera's Items
        // container.
        Assert.Equal("HologramBehindTerrain", sprites[0].shader.name);
        Assert.Equal(sprites, scene.camera.ReturnFContainer("Items").children);
        scene.sprites.Update(1f, scene.camera, scene.camera.pos);
        // Before any aiming the laser is hidden.
        Assert.False(sprites[0].isVisible);
        Hold(scene, 1, "left");
        // Facing left flips the rifle sprite (scale Y of -0.9, rotation -180) and places it at the
        // rifle's screen position.
        Assert.Equal(-0.9f, sprites[1].scaleY);
        Assert.Equal(-180f, sprites[1].rotation);
        Assert.Equal(scene.rifle.firstChunk.pos - scene.camera.pos, new Vector2(sprites[1].x, sprites[1].y));

        Hold(scene, 200, "right");
        var laser = (CustomFSprite)sprites[0];
        Assert.True(laser.isVisible);
        Assert.Equal(0.9f, sprites[1].scaleY);
        Assert.Equal(0f, sprites[1].rotation);
        // After 200 ticks facing right the laser shows; its first vertex starts 92 units ahead of
        // the rifle and half a unit up, and its third vertex ends half a unit below the laser hit
        // point.
        Assert.True(Vector2.Distance(scene.rifle.firstChunk.pos + new Vector2(92f, 0.5f), laser.vertices[0] + scene.camera.pos) < 0.01f);
        Assert.True(Vector2.Distance(((Rifle)scene.rifle).laserHitPos, laser.vertices[2] + scene.camera.pos + new Vector2(0f, 0.5f)) < 0.01f);

        // Moving the camera into another room clears the sprites from the Items container after
        // one tick.
        scene.camera.room = new Room(scene.game, scene.room.world, new AbstractRoom(scene.room.world));
        Hold(scene, 1);
        Assert.Empty(scene.camera.ReturnFContainer("Items").children);

        scene = Build();
        // Destroying the rifle clears the sprites on the next sprite update as well.
        scene.rifle.Destroy();
        scene.sprites.Update(1f, scene.camera, scene.camera.pos);
        Assert.Empty(scene.camera.ReturnFContainer("Items").children);
    }
}
