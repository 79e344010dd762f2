/*
 * Registers the rifle with Fisobs: it declares the object type and the sandbox unlock, rebuilds
 * abstract rifles from save data along with their ammo, and supplies the grab properties.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using static MultiplayerUnlocks;
using UnityEngine;
using DinoLib;

namespace SniperRifle;

sealed class RifleFisob : Fisob
{
    public static readonly AbstractPhysicalObject.AbstractObjectType SniperRifle = new("SniperRifle",   true);
    public static readonly SandboxUnlockID SniperRifleUnlock = new("SniperRifle", true);

    public RifleFisob() : base(SniperRifle) {
        SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0);
        RegisterUnlock(SniperRifleUnlock, SandboxUnlockID.ScavengerBomb);
    }

    public override AbstractPhysicalObject Parse(World world, EntitySaveData entitySaveData, SandboxUnlock unlock)
    {
        // The saved custom data holds the ammo count as text. Empty text gives 5 rounds, and so
        // does text that won't parse: "12" gives 12, while "x" gives 5.
        string ammoText = entitySaveData.CustomData;
        if (string.IsNullOrEmpty(ammoText))
        {
            ammoText = "5";
        }
        AbstractRifle abstractSniper = new AbstractRifle(world, entitySaveData.Pos, entitySaveData.ID)
        {
            Ammo = int.TryParse(ammoText, out int result) ? result : 5,
        };
        // A sandbox spawn (non-null unlock) always starts with 5 rounds and ignores any saved
        // count.
        if (unlock != null)
        {
            abstractSniper.Ammo = 5;
        }
        return abstractSniper;
    }

    public override ItemProperties Properties(PhysicalObject forObject)
    {
        return new RifleProperties(forObject as SniperRifle);
    }
}
