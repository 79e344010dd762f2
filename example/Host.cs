// The host's part, as the game and BepInEx do it (see the README): starts the plug-in, builds a game
// and plays input lines "N key..." from standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using BepInEx;
using DinoLib;
using ExpeditionEnhanced;
using Menu.Remix.MixedUI;
using SBCameraScroll;

/// <summary>
/// Holds what BuildGame makes, for Step to advance and State to read.
/// </summary>
public class Scene
{
    public RainWorldGame game;
    public Room room;
    public RoomCamera camera;
    public Player player;
    public Creature creature;
    public Weapon rifle;
    public RoomCamera.SpriteLeaser sprites;
}

public static class Host
{
    /// <summary>
    /// Shared by Start, which runs the mod init events on it, and by BuildGame, which hands it to
    /// the game.
    /// </summary>
    public static readonly RainWorld rainWorld = new();

    /// <summary>
    /// OnEnable of the first type in SniperRifle that has BepInPlugin runs before OnModsInit and
    /// PostModsInit, so hooks it adds take part in those calls. By then the mod is also in
    /// ModManager.ActiveMods, with the mod folder as its path.
    /// </summary>
    public static BepInPlugin Start(bool expedition)
    {
        var type = Assembly.Load("SniperRifle").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
        type.GetMethod("OnEnable").Invoke(Activator.CreateInstance(type), null);
        string folder = Path.Combine(AppContext.BaseDirectory, "mod");
        var info = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "modinfo.json"))).RootElement;
        ModManager.ActiveMods.Add(new() { id = info.GetProperty("id").GetString(), name = info.GetProperty("name").GetString(), path = folder });
        if (expedition) ModManager.ActiveMods.Add(new() { id = "expeditionenhanced", name = "Expedition Enhanced" });
        rainWorld.OnModsInit();
        rainWorld.PostModsInit();
        return type.GetCustomAttribute<BepInPlugin>();
    }

    /// <summary>
    /// MachineConnector throws if nothing is registered under modID. Initialize runs before Tabs is
    /// read, and only the first tab is returned.
    /// </summary>
    public static OpTab OpenOptions(string modID)
    {
        var options = MachineConnector.GetRegisteredOI(modID);
        options.Initialize();
        return options.Tabs[0];
    }

    /// <summary>
    /// The room is 60 by 20 tiles (1200 by 400 units). PlaceInRoom puts the player at tile (5, 2),
    /// which is (110, 50), and the creature at tile (15, 2), which is (310, 50).
    /// </summary>
    public static Scene BuildGame(bool arena, bool expedition)
    {
        var game = new RainWorldGame(new ProcessManager(rainWorld)) { IsArenaSession = arena };
        var world = new World(game);
        var room = new Room(game, world, new AbstractRoom(world)) { TileWidth = 60, TileHeight = 20 };
        var start = new WorldCoordinate(0, 5, 2);
        var scene = new Scene { game = game, room = room, camera = game.cameras[0] };
        scene.player = new Player(new(world, new("Slugcat"), null, start, game.GetNewID()));
        scene.creature = new Creature(new(world, new("Lizard"), null, new WorldCoordinate(0, 15, 2), game.GetNewID()));
        scene.player.PlaceInRoom(room);
        scene.creature.PlaceInRoom(room);
        scene.camera.room = room;
        scene.camera.followCreature = scene.player;
        // With expedition, the rifle and bomb must come from the unl-SniperRifle perk. The First
        // lookups below throw InvalidOperationException if no SniperRifle or ScavengerBomb entity
        // is in the room.
        if (!expedition)
        {
            // The fourth field sits where AbstractGun.ToString writes Ammo, and the Fisobs hook
            // passes it to the registered fisob's Parse as CustomData.
            room.abstractRoom.AddEntity(SaveState.AbstractPhysicalObjectFromString(world, $"ID.100<oA>SniperRifle<oA>{start}<oA>5"));
            room.abstractRoom.AddEntity(SaveState.AbstractPhysicalObjectFromString(world, $"ID.101<oA>ScavengerBomb<oA>{start}"));
        }
        // Realizes and places the entities added so far. StartExpedition comes after it because it
        // realizes its own items.
        room.Loaded();
        if (expedition) ExpeditionsEnhanced.StartExpedition(room, start, "unl-SniperRifle");
        scene.rifle = (Weapon)room.abstractRoom.entities.First(e => e.type.value == "SniperRifle").realizedObject;
        // Grasp 0 is the rifle and grasp 1 the bomb. Each grasp also goes into the object's
        // grabbedBy, and the object's Grabbed is called.
        scene.player.Grab(scene.rifle, 0);
        scene.player.Grab(room.abstractRoom.entities.First(e => e.type == AbstractPhysicalObject.AbstractObjectType.ScavengerBomb).realizedObject, 1);
        scene.sprites = new RoomCamera.SpriteLeaser(scene.rifle, scene.camera);
        return scene;
    }

    /// <summary>
    /// Opposite keys cancel: "3 left right up jmp" gives x 0, y 1 and jmp true. Other words, such
    /// as the tick count, are ignored.
    /// </summary>
    public static Player.InputPackage Input(params string[] keys) => new()
    {
        x = (keys.Contains("right") ? 1 : 0) - (keys.Contains("left") ? 1 : 0),
        y = (keys.Contains("up") ? 1 : 0) - (keys.Contains("down") ? 1 : 0),
        jmp = keys.Contains("jmp"), thrw = keys.Contains("thrw"), pckp = keys.Contains("pckp"), mp = keys.Contains("mp"),
    };

    /// <summary>
    /// input[0] is set before Room.Update and the rifle is redrawn after it, so DrawSprites sees
    /// each tick's positions. A count of 0 or less changes nothing.
    /// </summary>
    public static void Step(Scene scene, Player.InputPackage input, int ticks)
    {
        for (int i = 0; i < ticks; i++)
        {
            scene.player.input[0] = input;
            scene.room.Update();
            scene.sprites.Update(1f, scene.camera, scene.camera.pos);
        }
    }

    /// <summary>
    /// The cast throws unless the rifle's first sprite is a CustomFSprite. The camera position is
    /// added back to its vertex 2, and the laser reads "hidden" while that sprite is not visible.
    /// </summary>
    public static string State(Scene scene)
    {
        var laser = (CustomFSprite)scene.sprites.sprites[0];
        return $"ammo {((AbstractGun)scene.rifle.abstractPhysicalObject).Ammo}, {scene.player.Grabability(scene.rifle)}, " +
            $"zoom {RoomCameraMod.camera_zoom:0.000}, camera {scene.camera.pos}, laser {(laser.isVisible ? laser.vertices[2] + scene.camera.pos : "hidden")}, " +
            $"creature health {scene.creature.health}{(scene.creature.dead ? " dead" : "")}";
    }

    static void Main(string[] args)
    {
        bool arena = args.Contains("--arena"), expedition = args.Contains("--expedition");
        var plugin = Start(expedition);
        Console.WriteLine($"loaded {plugin.Name} {plugin.Version} ({plugin.GUID})");
        var tab = OpenOptions(plugin.GUID);
        Console.WriteLine($"options tab \"{tab.name}\":");
        foreach (var item in tab.items)
        {
            if (item is OpCheckBox box)
            {
                // |= can only turn a box on, never off. The key rifleAutoFocus reads --autofocus,
                // and any other key reads --infinite.
                box.cfgEntry.Value |= args.Contains(box.cfgEntry.key == "rifleAutoFocus" ? "--autofocus" : "--infinite");
                Console.WriteLine($"  [{(box.cfgEntry.Value ? "x" : " ")}] {box.cfgEntry.key}: {box.description}");
            }
            else Console.WriteLine($"  {((OpLabel)item).text}");
        }
        var scene = BuildGame(arena, expedition);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Text after '#' is dropped and runs of spaces collapse, so "20 right  # walk" gives
            // ["20", "right"]. Blank or comment-only lines are skipped.
            var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // int.Parse throws FormatException if the first word is not an integer, which ends the
            // run.
            Step(scene, Input(words), int.Parse(words[0]));
            Console.WriteLine($"{string.Join(' ', words)}: {State(scene)}");
        }
    }
}
