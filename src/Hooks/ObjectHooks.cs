/*
 * Recolors lanterns whose abstract object is an AbstractFireLantern, leaving ordinary lanterns
 * alone. The game's own ApplyPalette runs first, and then sprite 0 is set to the hex color FFDC42.
 * Sprites 2 and 3 get a half-way blend of white and that color. OnModsInit must run to attach the
 * hook.
 */
using RWCustom;
using UnityEngine;

namespace FireLight.Hooks
{
    internal static class ObjectHooks
    {
        public static void OnModsInit()
        {
            On.Lantern.ApplyPalette += Lantern_ApplyPalette;
        }

        private static void Lantern_ApplyPalette(On.Lantern.orig_ApplyPalette orig, Lantern self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            orig.Invoke(self, sLeaser, rCam, palette);
            if (self.abstractPhysicalObject is Objects.AbstractFireLantern)
            {
                sLeaser.sprites[0].color = Custom.hexToColor("FFDC42");
                sLeaser.sprites[2].color = sLeaser.sprites[3].color = Color.Lerp(Color.white, Custom.hexToColor("FFDC42"), 0.5f);
            }
        }
    }
}
