// Stand-in for Expedition Enhanced, the mod that adds custom Expedition perks: it keeps the registered
// perks, and an expedition started with a selected OnStart perk gets that perk's start items and its
// OnStart call in the start room, which is already realized.
using System.Collections.Generic;
using UnityEngine;

namespace ExpeditionEnhanced
{
    public abstract class CustomContent { }

    public enum CustomPerkType { OnStart }

    public abstract class CustomPerk : CustomContent
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract string ManualDescription { get; }
        public abstract string SpriteName { get; }
        public abstract Color Color { get; }
        public abstract bool AlwaysUnlocked { get; }
        public abstract CustomPerkType PerkType { get; }
        public abstract int StartObjectCount { get; }
        public abstract AbstractPhysicalObject.AbstractObjectType StartItem { get; }
        public abstract void OnStart(Room room, WorldCoordinate position);
    }

    public static class ExpeditionsEnhanced
    {
        static readonly Dictionary<string, CustomPerk> perks = new();

        public static void RegisterExpeditionContent(CustomContent[] content)
        {
            foreach (var entry in content) if (entry is CustomPerk perk) perks[perk.ID] = perk;
        }

        public static void StartExpedition(Room room, WorldCoordinate position, params string[] selectedPerks)
        {
            foreach (var id in selectedPerks)
            {
                if (!perks.TryGetValue(id, out var perk) || perk.PerkType != CustomPerkType.OnStart) continue;
                for (int i = 0; i < perk.StartObjectCount; i++)
                {
                    var item = new AbstractPhysicalObject(room.world, perk.StartItem, null, position, room.game.GetNewID());
                    room.abstractRoom.AddEntity(item);
                    item.RealizeInRoom();
                }
                perk.OnStart(room, position);
            }
        }
    }
}
