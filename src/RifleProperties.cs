/*
 * Fisobs item properties for the rifle. Grabbing it takes two hands or one, following the rifle's
 * twoHands flag, which the player switches in SniperRifle.Update.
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
using Fisobs.Properties;
using OverseerHolograms;

namespace SniperRifle;
using DinoLib;
sealed class RifleProperties : GunProperties
{
    /// <summary>
    /// The rifle whose hand mode is reported. It is set once, from RifleFisob.Properties.
    /// </summary>
    SniperRifle forObject;

    public RifleProperties(SniperRifle forObject)
    {
        this.forObject = forObject;
    }

    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        grabability = forObject.twoHands ? Player.ObjectGrabability.TwoHands : Player.ObjectGrabability.OneHand;
    }
}
