/*
 * Expedition Enhanced perk, always unlocked, that starts an expedition with a sniper rifle placed
 * in the starting room.
 */
using ExpeditionEnhanced;
using DinoLib;
using RWCustom;
using Color = UnityEngine.Color;

namespace SniperRifle;
public class RiflePerk : CustomPerk
{
    public override string ID => "unl-SniperRifle";
    public override string Name => "Sniper Rifle";
    public override string Description => "Snipin's a good job mate";
    public override string ManualDescription => "Start the expedition with a sniper rifle";
    public override string SpriteName => "icon_SniperRifle";
    public override Color Color => Color.white;
    public override bool AlwaysUnlocked => true;
    public override CustomPerkType PerkType => CustomPerkType.OnStart;

    public override int StartObjectCount => 1;

    /// <summary>
    /// The declared start item is one scavenger bomb, per StartObjectCount. The rifle itself comes
    /// from OnStart, not from this item.
    /// </summary>
    public override AbstractPhysicalObject.AbstractObjectType StartItem => AbstractPhysicalObject.AbstractObjectType.ScavengerBomb;





    /// <summary>
    /// Adds the rifle to the start room and realizes it there, as the room is already realized when
    /// OnStart runs.
    /// </summary>
    public override void OnStart(Room room, WorldCoordinate position)
    {
        // A fresh ID from the game keeps this rifle distinct from every entity already in the
        // world.
        AbstractRifle abstractRifle = new AbstractRifle(room.world, position, room.game.GetNewID());
        // The rifle joins the abstract room before RealizeInRoom, so its body is created in that
        // room.
        room.abstractRoom.AddEntity(abstractRifle);
        abstractRifle.RealizeInRoom();
    }
}
