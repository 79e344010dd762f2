/*
 * Abstract form of the sniper rifle, with its object type fixed to RifleFisob.SniperRifle.
 * Realizing it builds a SniperRifle body, at rest in the middle of its tile.
 */
using UnityEngine;
using MonoMod;
using MonoMod.Cil;
using static UnityEngine.GraphicsBuffer;
using ExpeditionEnhanced;
using static UnityEngine.EventSystems.EventTrigger;
using static UnityEngine.RectTransform;
using static UnityEngine.RectTransform.Edge;
using LizardCosmetics;
using static RWCustom.Custom;
using Fisobs.Core;
using RWCustom;
using Fisobs.Items;
using DinoLib;

namespace SniperRifle
{
    internal sealed class AbstractRifle : AbstractGun
    {
        public AbstractRifle(World world, WorldCoordinate pos, EntityID ID) : base(world, RifleFisob.SniperRifle, null, pos, ID) { }
        public override void Realize()
        {
            base.Realize();

            // A SniperRifle is created only when base.Realize left nothing realized, so a body
            // that already exists is kept.
            if (realizedObject == null) realizedObject = new SniperRifle(this, this.Room.realizedRoom.MiddleOfTile(pos.Tile), Vector2.zero);
        }
    }
}
