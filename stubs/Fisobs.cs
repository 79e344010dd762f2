// Stand-in for Fisobs, the library that adds custom items to the game: it keeps the registered fisobs,
// loads their types from the game's save strings through Parse and answers Player.Grabability through
// their item properties, both by hooking the game.
using System;
using System.Collections.Generic;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using ObjectType = AbstractPhysicalObject.AbstractObjectType;

namespace Fisobs.Core
{
    public interface IContent { }

    public sealed class EntitySaveData
    {
        public readonly EntityID ID;
        public readonly WorldCoordinate Pos;
        public readonly string CustomData;
        public EntitySaveData(EntityID id, WorldCoordinate pos, string customData) { ID = id; Pos = pos; CustomData = customData; }
    }

    public static class Content
    {
        static readonly Dictionary<ObjectType, Fisob> items = new();
        public static IReadOnlyDictionary<ObjectType, Fisob> Items => items;

        static Content()
        {
            On.SaveState.AbstractPhysicalObjectFromString += (orig, world, objString) =>
            {
                var apo = orig(world, objString);
                var parts = objString.Split(new[] { "<oA>" }, StringSplitOptions.None);
                return items.TryGetValue(apo.type, out var fisob)
                    ? fisob.Parse(world, new EntitySaveData(apo.ID, apo.pos, parts.Length > 3 ? parts[3] : ""), null)
                    : apo;
            };
            On.Player.Grabability += (orig, self, obj) =>
            {
                var grabability = orig(self, obj);
                if (items.TryGetValue(obj.abstractPhysicalObject.type, out var fisob)) fisob.Properties(obj)?.Grabability(self, ref grabability);
                return grabability;
            };
        }

        public static void Register(params IContent[] content)
        {
            foreach (var entry in content) if (entry is Fisob fisob) items[fisob.Type] = fisob;
        }
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob : Core.IContent
    {
        public readonly ObjectType Type;
        public readonly List<SandboxUnlock> SandboxUnlocks = new();
        public SandboxPerformanceCost SandboxPerformanceCost { get; set; }
        protected Fisob(ObjectType type) => Type = type;
        public void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent) => SandboxUnlocks.Add(new(type, parent));
        public abstract AbstractPhysicalObject Parse(World world, Core.EntitySaveData saveData, SandboxUnlock unlock);
        public virtual ItemProperties Properties(PhysicalObject forObject) => null;
    }
}

namespace Fisobs.Properties
{
    public abstract class ItemProperties
    {
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
    }
}

namespace Fisobs.Sandbox
{
    public sealed class SandboxUnlock
    {
        public readonly MultiplayerUnlocks.SandboxUnlockID Type, Parent;
        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent) { Type = type; Parent = parent; }
    }

    public struct SandboxPerformanceCost
    {
        /// <summary>
        /// Both arguments are ignored and nothing is stored in this stub, unlike Fisobs, whose
        /// SandboxPerformanceCost keeps the linear and exponential costs.
        /// </summary>
        public SandboxPerformanceCost(float linear, float exponential) { }
    }
}

namespace Fisobs.Creature { public static class Placeholder { } }
