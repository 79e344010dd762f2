// Stand-in for Rain World, the game that loads the plug-in: a plain host with just the types and members
// the plug-in and the other stand-ins call. Rooms are open boxes of 20-unit tiles, solid outside their bounds.
using System;
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using RWCustom;
using UnityEngine;

public class ExtEnum
{
    public readonly string value;
    /// <summary>
    /// register is ignored and only value is kept in this stub, unlike the game's ExtEnum, which
    /// enters registered values into its type's list and gives each one an index.
    /// </summary>
    public ExtEnum(string value, bool register = false) => this.value = value;
    public override bool Equals(object obj) => obj is ExtEnum e && e.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public override string ToString() => value;
    public static bool operator ==(ExtEnum a, ExtEnum b) => Equals(a, b);
    public static bool operator !=(ExtEnum a, ExtEnum b) => !Equals(a, b);
}

public class SoundID : ExtEnum
{
    public SoundID(string value, bool register = false) : base(value, register) { }
    public static readonly SoundID Gate_Clamp_In_Position = new("Gate_Clamp_In_Position", true), Gate_Clamp_Lock = new("Gate_Clamp_Lock", true),
        Slugcat_Throw_Creature = new("Slugcat_Throw_Creature", true), Bomb_Explode = new("Bomb_Explode", true);
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
        public static readonly SandboxUnlockID ScavengerBomb = new("ScavengerBomb", true);
    }
}

public struct EntityID
{
    public int number;
    public EntityID(int number) => this.number = number;
    /// <summary>
    /// This stub holds only a number and writes "ID." followed by it, unlike the game's EntityID,
    /// which also holds a spawner and writes it before the number.
    /// </summary>
    public override string ToString() => "ID." + number;
    public static EntityID FromString(string s) => new(int.Parse(s.Substring(3)));
}

public struct WorldCoordinate
{
    public int room, x, y;
    public WorldCoordinate(int room, int x, int y) { this.room = room; this.x = x; this.y = y; }
    public IntVector2 Tile => new(x, y);
    public override string ToString() => $"{room}.{x}.{y}";
    public static WorldCoordinate FromString(string s)
    {
        var p = s.Split('.');
        return new(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
    }
}

public class World
{
    public RainWorldGame game;
    public readonly List<AbstractRoom> rooms = new();
    public World(RainWorldGame game) => this.game = game;
}

public class AbstractRoom
{
    public World world;
    public int index;
    public Room realizedRoom;
    public readonly List<AbstractPhysicalObject> entities = new();
    public AbstractRoom(World world) { this.world = world; index = world.rooms.Count; world.rooms.Add(this); }
    public void AddEntity(AbstractPhysicalObject ent) => entities.Add(ent);
}

public class AbstractPhysicalObject
{
    public class AbstractObjectType : ExtEnum
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
        public static readonly AbstractObjectType ScavengerBomb = new("ScavengerBomb", true);
    }

    public World world;
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public WorldCoordinate pos;
    public EntityID ID;
    public AbstractRoom Room => world.rooms[pos.room];

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.world = world; this.type = type; this.realizedObject = realizedObject; this.pos = pos; this.ID = ID;
    }

    public virtual void Realize() => On.AbstractPhysicalObject.ChainRealize(RealizeOwn)(this);
    static void RealizeOwn(AbstractPhysicalObject self)
    {
        // The own step realizes only ScavengerBomb in this stub, so any other type stays
        // unrealized unless a hook sets realizedObject. The game's Realize builds the game's own
        // object types.
        if (self.realizedObject == null && self.type == AbstractObjectType.ScavengerBomb) self.realizedObject = new ScavengerBomb(self);
    }

    public void RealizeInRoom()
    {
        Realize();
        realizedObject?.PlaceInRoom(Room.realizedRoom);
    }

    public override string ToString() => string.Join("<oA>", ID, type, pos);
}

public class SaveState
{
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) =>
        On.SaveState.ChainAbstractPhysicalObjectFromString((w, s) =>
        {
            var p = s.Split(new[] { "<oA>" }, StringSplitOptions.None);
            return new(w, new(p[1]), null, WorldCoordinate.FromString(p[2]), EntityID.FromString(p[0]));
        })(world, objString);
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public int TileWidth, TileHeight;
    public readonly List<UpdatableAndDeletable> updateList = new();

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game; this.world = world; this.abstractRoom = abstractRoom;
        abstractRoom.realizedRoom = this;
    }

    public void AddObject(UpdatableAndDeletable obj) { obj.room = this; updateList.Add(obj); }

    public void Update()
    {
        foreach (var obj in updateList.ToArray()) if (!obj.slatedForDeletetion) obj.Update(false);
        updateList.RemoveAll(obj => obj.slatedForDeletetion);
    }

    public void Loaded()
    {
        foreach (var ent in abstractRoom.entities.ToArray()) if (ent.realizedObject == null) ent.RealizeInRoom();
    }

    public void PlaySound(SoundID soundId, BodyChunk chunk) => PlaySound(soundId, chunk, false, 1f, 1f);
    /// <summary>
    /// Prints a line in this stub and ignores loop, where the game plays the sound.
    /// </summary>
    public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch) =>
        Console.WriteLine($"sound {soundId} at {chunk.pos}, volume {vol}, pitch {pitch}");
    public void InGameNoise(Noise.InGameNoise noise) => Console.WriteLine($"noise {noise.strength} at {noise.pos}");

    public Vector2 MiddleOfTile(IntVector2 tile) => new(tile.x * 20f + 10f, tile.y * 20f + 10f);
    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new(abstractRoom.index, (int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
}

public class BodyChunk
{
    public PhysicalObject owner;
    public Vector2 pos, lastPos, vel;
    public float rad, mass, loudness;
    public bool collideWithTerrain = true;
    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner; this.pos = lastPos = pos; this.rad = rad; this.mass = mass;
    }
}

public class PhysicalObject : UpdatableAndDeletable
{
    public class BodyChunkConnection { }
    public class Appendage { public class Pos { } }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections;
    public float airFriction = 0.999f, gravity, bounce, surfaceFriction, waterFriction, buoyancy;
    public int collisionLayer;
    public readonly List<Creature.Grasp> grabbedBy = new();
    public BodyChunk firstChunk => bodyChunks[0];

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) => this.abstractPhysicalObject = abstractPhysicalObject;

    public void PlaceInRoom(Room placeRoom)
    {
        placeRoom.AddObject(this);
        foreach (var chunk in bodyChunks) chunk.pos = chunk.lastPos = placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile);
    }

    public virtual void Grabbed(Creature.Grasp grasp) { }

    /// <summary>
    /// The own update in this stub has no gravity, bounce or tile collision, unlike the game, where
    /// objects fall under gravity. Chunks slow by airFriction, sit on the grabber's main chunk
    /// while held, and stop at the room's edges.
    /// </summary>
    public override void Update(bool eu)
    {
        foreach (var chunk in bodyChunks)
        {
            chunk.lastPos = chunk.pos;
            chunk.vel *= airFriction;
            chunk.pos = grabbedBy.Count > 0 ? grabbedBy[0].grabber.mainBodyChunk.pos : chunk.pos + chunk.vel;
            var inside = new Vector2(Mathf.Clamp(chunk.pos.x, chunk.rad, room.TileWidth * 20f - chunk.rad), Mathf.Clamp(chunk.pos.y, chunk.rad, room.TileHeight * 20f - chunk.rad));
            if (chunk.collideWithTerrain && inside != chunk.pos) { chunk.pos = inside; chunk.vel = Vector2.zero; }
        }
    }

    public override void Destroy()
    {
        foreach (var grasp in grabbedBy.ToArray()) grasp.Release();
        base.Destroy();
    }
}

public class Weapon : PhysicalObject
{
    public class Mode : ExtEnum
    {
        public Mode(string value, bool register = false) : base(value, register) { }
        /// <summary>
        /// Only Free and Carried exist in this stub. The game's Weapon also has modes such as
        /// Thrown and StuckInCreature.
        /// </summary>
        public static readonly Mode Free = new("Free", true), Carried = new("Carried", true);
    }

    public Mode mode = Mode.Free;
    public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }

    public virtual void ChangeMode(Mode newMode)
    {
        mode = newMode;
        firstChunk.collideWithTerrain = newMode == Mode.Free;
    }

    public override void Grabbed(Creature.Grasp grasp) => ChangeMode(Mode.Carried);

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        newContatiner ??= rCam.ReturnFContainer("Items");
        foreach (var sprite in sLeaser.sprites) newContatiner.AddChild(sprite);
    }
}

public class ScavengerBomb : Weapon
{
    /// <summary>
    /// This stub bomb has one body chunk and no throw, fuse or explosion code, unlike the game's
    /// ScavengerBomb, which explodes when it hits something.
    /// </summary>
    public ScavengerBomb(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) =>
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
}

public class Creature : PhysicalObject
{
    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed;
        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; }
        public void Release() { grabber.grasps[graspUsed] = null; grabbed.grabbedBy.Remove(this); }
    }

    public Grasp[] grasps = new Grasp[2];
    public bool dead;
    public float health = 1f;
    public int stun;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public Creature(AbstractPhysicalObject abstractCreature) : base(abstractCreature)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 10f, 1f) };
        collisionLayer = 1;
    }

    public void Grab(PhysicalObject obj, int graspUsed)
    {
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
        obj.Grabbed(grasps[graspUsed]);
    }

    /// <summary>
    /// In this stub, damage comes straight off health and there is no damage type, unlike the
    /// game's Violence, which also takes a Creature.DamageType.
    /// </summary>
    public void Violence(BodyChunk source, Vector2 directionAndMomentum, BodyChunk hitChunk, float damage, float stunBonus)
    {
        health -= damage;
        stun += (int)stunBonus;
        hitChunk.vel += directionAndMomentum / hitChunk.mass;
        if (health <= 0f && !dead) Die();
    }

    public void Die() => dead = true;
}

public class Player : Creature
{
    public struct InputPackage
    {
        public int x, y;
        public bool jmp, thrw, pckp, mp;
    }

    public class BodyModeIndex : ExtEnum
    {
        public BodyModeIndex(string value, bool register = false) : base(value, register) { }
        public static readonly BodyModeIndex Crawl = new("Crawl", true), Stand = new("Stand", true);
    }

    public enum ObjectGrabability { OneHand, TwoHands }

    public InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode = BodyModeIndex.Stand;
    public PlayerGraphics graphicsModule = new();

    public Player(AbstractPhysicalObject abstractCreature) : base(abstractCreature) =>
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 9f, 0.35f), new BodyChunk(this, 1, Vector2.zero, 8f, 0.35f) };

    public override void Update(bool eu) => On.Player.ChainUpdate((self, e) => self.UpdateOwn(e))(this, eu);
    void UpdateOwn(bool eu)
    {
        bodyMode = input[0].y < 0 ? BodyModeIndex.Crawl : BodyModeIndex.Stand;
        if (graphicsModule.blink > 0) graphicsModule.blink--;
        base.Update(eu);
    }

    /// <summary>
    /// The own step gives OneHand for every object in this stub, and the enum has only two values.
    /// In the game, the answer depends on the object, and the enum also has CantGrab, BigOneHand
    /// and Drag.
    /// </summary>
    public ObjectGrabability Grabability(PhysicalObject obj) => On.Player.ChainGrabability((self, o) => ObjectGrabability.OneHand)(this, obj);
}

public class PlayerGraphics
{
    public int swallowing, blink;
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public PhysicalObject.Appendage.Pos onAppendagePos;
        public bool hitSomething;
        public Vector2 collisionPoint;
        public CollisionResult(PhysicalObject obj, BodyChunk chunk, PhysicalObject.Appendage.Pos onAppendagePos, bool hitSomething, Vector2 collisionPoint)
        {
            this.obj = obj; this.chunk = chunk; this.onAppendagePos = onAppendagePos; this.hitSomething = hitSomething; this.collisionPoint = collisionPoint;
        }
    }

    public static Vector2? ExactTerrainRayTracePos(Room room, Vector2 from, Vector2 to)
    {
        float width = room.TileWidth * 20f, height = room.TileHeight * 20f, t = 1f;
        if (from.x < 0f || from.y < 0f || from.x > width || from.y > height) return from;
        Vector2 d = to - from;
        if (d.x != 0f) t = Math.Min(t, ((d.x > 0f ? width : 0f) - from.x) / d.x);
        if (d.y != 0f) t = Math.Min(t, ((d.y > 0f ? height : 0f) - from.y) / d.y);
        return t < 1f ? from + d * t : null;
    }

    /// <summary>
    /// In this stub, projTracer and hitAppendages are ignored and onAppendagePos is always null,
    /// unlike the game, which can report hits on appendages when hitAppendages is true.
    /// </summary>
    public static CollisionResult TraceProjectileAgainstBodyChunks(object projTracer, Room room, Vector2 lastPos, ref Vector2 pos, float rad, int collisionLayer, PhysicalObject exemptObject, bool hitAppendages)
    {
        var result = new CollisionResult();
        float nearest = float.MaxValue;
        foreach (var obj in room.updateList)
        {
            if (obj is not PhysicalObject physicalObject || physicalObject == exemptObject || physicalObject.collisionLayer != collisionLayer) continue;
            foreach (var chunk in physicalObject.bodyChunks)
            {
                float t = Custom.CirclesCollisionTime(lastPos.x, lastPos.y, chunk.pos.x, chunk.pos.y, pos.x - lastPos.x, pos.y - lastPos.y, rad, chunk.rad);
                if (t >= 0f && t <= 1f && t < nearest)
                {
                    nearest = t;
                    result = new(physicalObject, chunk, null, true, Vector2.Lerp(lastPos, pos, t));
                }
            }
        }
        return result;
    }
}

public class Explosion
{
    public class ExplosionLight : UpdatableAndDeletable
    {
        public int lifeTime;
        /// <summary>
        /// This stub light keeps only lifeTime and lights nothing, unlike the game's
        /// ExplosionLight, which is a light of the given position, radius, alpha and colour.
        /// </summary>
        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color lightColor) => this.lifeTime = lifeTime;
        public override void Update(bool eu)
        {
            if (--lifeTime < 0) Destroy();
        }
    }
}

public class Noise
{
    public struct InGameNoise
    {
        public Vector2 pos;
        public float strength;
        public InGameNoise(Vector2 pos, float strength, PhysicalObject sourceObject, float interesting) { this.pos = pos; this.strength = strength; }
    }
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites;
        public Weapon drawableObject;
        public SpriteLeaser(Weapon obj, RoomCamera rCam) { drawableObject = obj; obj.InitiateSprites(this, rCam); }
        public void Update(float timeStacker, RoomCamera rCam, Vector2 camPos) => drawableObject.DrawSprites(this, rCam, timeStacker, camPos);
        public void CleanSpritesAndRemove() { foreach (var sprite in sprites) sprite.RemoveFromContainer(); }
    }

    public RainWorldGame game;
    public Room room;
    public Vector2 pos, sSize = new(1366f, 768f);
    public Creature followCreature;
    /// <summary>
    /// Only an Items container exists in this stub, so ReturnFContainer throws KeyNotFoundException
    /// for any other layer name. The game's camera has many layers, such as Foreground and HUD.
    /// </summary>
    internal readonly Dictionary<string, FContainer> containers = new() { ["Items"] = new() };
    public RoomCamera(RainWorldGame game) => this.game = game;
    public FContainer ReturnFContainer(string layerName) => containers[layerName];
}

public struct RoomPalette { }

public class RainWorld
{
    public readonly Dictionary<string, FShader> Shaders = new() { ["HologramBehindTerrain"] = new("HologramBehindTerrain") };
    public void OnModsInit() => On.RainWorld.ChainOnModsInit(self => { })(this);
    public void PostModsInit() => On.RainWorld.ChainPostModsInit(self => { })(this);
}

public class ProcessManager
{
    public RainWorld rainWorld;
    public ProcessManager(RainWorld rainWorld) => this.rainWorld = rainWorld;
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public RoomCamera[] cameras;
    public bool IsArenaSession;
    int lastID;

    public RainWorldGame(ProcessManager manager) => On.RainWorldGame.ChainCtor((self, m) =>
    {
        self.rainWorld = m.rainWorld;
        self.cameras = new[] { new RoomCamera(self) };
    })(this, manager);

    public EntityID GetNewID() => new(++lastID);
}

public static class ModManager
{
    public class Mod
    {
        public string id, name, path;
    }
    public static readonly List<Mod> ActiveMods = new();
}

public static class MachineConnector
{
    static readonly Dictionary<string, OptionInterface> registered = new();
    public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;
    public static OptionInterface GetRegisteredOI(string modID) => registered[modID];
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
    }

    public static class Custom
    {
        public static Color RGB2RGBA(Color color, float alpha) => new(color.r, color.g, color.b, alpha);
        public static Vector2 PerpendicularVector(Vector2 v) => new Vector2(-v.y, v.x).normalized;
        public static float AimFromOneVectorToAnother(Vector2 A, Vector2 B) => (float)(Math.Atan2(B.x - A.x, B.y - A.y) * 180.0 / Math.PI);
        public static float LerpAndTick(float from, float to, float lerp, float tick)
        {
            float lerped = Mathf.Lerp(from, to, lerp);
            return from < to ? Math.Min(lerped + tick, to) : Math.Max(lerped - tick, to);
        }
        public static float LerpCircEaseIn(float start, float end, float value) => Mathf.Lerp(start, end, 1f - (float)Math.Sqrt(1f - value * value));
        public static float CirclesCollisionTime(float x1, float y1, float x2, float y2, float xVel, float yVel, float rad1, float rad2)
        {
            double dx = x1 - x2, dy = y1 - y2, r = rad1 + rad2;
            double a = (double)xVel * xVel + (double)yVel * yVel, b = 2.0 * (dx * xVel + dy * yVel), c = dx * dx + dy * dy - r * r;
            return (float)((-b - Math.Sqrt(b * b - 4.0 * a * c)) / (2.0 * a));
        }
    }
}

namespace Menu.Remix.MixedUI
{
    public class OptionInterface
    {
        public OpTab[] Tabs;
        public readonly ConfigHolder config = new();
        public virtual void Initialize() { }
    }

    public class ConfigHolder
    {
        /// <summary>
        /// In this stub, Bind only makes the entry, and nothing holds, loads or saves it. Remix's
        /// ConfigHolder keeps its configurables and saves their values to the mod's config file.
        /// </summary>
        public Configurable<T> Bind<T>(string key, T defaultValue) => new(key, defaultValue);
    }

    public class Configurable<T>
    {
        public readonly string key;
        public T Value;
        public Configurable(string key, T defaultValue) { this.key = key; Value = defaultValue; }
    }

    public class OpTab
    {
        public readonly string name;
        public readonly List<UIelement> items = new();
        public OpTab(OptionInterface owner, string name) => this.name = name;
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class UIelement
    {
        public string description;
    }

    public class OpLabel : UIelement
    {
        public readonly string text;
        public OpLabel(float posX, float posY, string text, bool bigText = false) => this.text = text;
        public OpLabel(Vector2 pos, Vector2 size, string text, FLabelAlignment alignment) => this.text = text;
    }

    public class OpCheckBox : UIelement
    {
        public readonly Configurable<bool> cfgEntry;
        public OpCheckBox(Configurable<bool> config, Vector2 pos) => cfgEntry = config;
    }
}

namespace LizardCosmetics { public static class Placeholder { } }
namespace OverseerHolograms { public static class Placeholder { } }
