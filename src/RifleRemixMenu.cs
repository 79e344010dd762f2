/*
 * Remix options page with two checkboxes, one for scope auto-focus on living creatures and one for
 * infinite ammo. The configurables are bound in the constructor, before Initialize builds the tab,
 * and SniperRifleMain.ReadSettings copies their values into static fields the rifle reads.
 */
using Menu.Remix.MixedUI;
using BepInEx;
using System.Security.Permissions;
using System.Security;
using UnityEngine;

#pragma warning disable CS0618

namespace SniperRifle
{

    public class RifleRemixMenu : OptionInterface
    {
        public readonly Configurable<bool> rifleAutoFocus;
        public readonly Configurable<bool> infiniteAmmo;

        public RifleRemixMenu()
        {
            rifleAutoFocus = config.Bind("rifleAutoFocus", false);
            // The stored key differs from the field name. Changing this string would lose values
            // players have already saved.
            infiniteAmmo = config.Bind("SniperRifleInititeAmmo", false);
        }

        private UIelement[] UIOptions;

        public override void Initialize()
        {
            var opTab = new OpTab(this, "Options");

            Tabs = new OpTab[]
            {
                opTab
            };


            // Positions are menu coordinates. Each checkbox sits 30 units below the label that
            // heads its column: Qol at x 10, cheats at x 110.
            UIOptions = new UIelement[]
            {

                new OpLabel(10f, 550f, "General Options", true),

                new OpLabel(new Vector2(10f, 480f), new Vector2(100f, 25f), "Qol", FLabelAlignment.Left),

                new OpCheckBox(rifleAutoFocus, new Vector2(10f, 450f))
                {
                    description = "Does the rifle scope automaticaly focus on living creatures?"
                },
                new OpLabel(new Vector2(110f, 480f), new Vector2(100f, 25f), "cheats", FLabelAlignment.Left),

                new OpCheckBox(infiniteAmmo, new Vector2(110f, 450f))
                {
                   description = "Does the rifle have infinite ammo?"
                },
            };

            opTab.AddItems(UIOptions);
        }
    }
}
