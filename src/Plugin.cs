/*
 * Entry point of the mod: OnEnable hooks RainWorld's mod initialization. OnModsInit attaches the
 * player, player graphics and lantern hooks and loads the FireLight atlases, once. PostModsInit
 * creates the FireLight slugcat name that PlayerHooks compares against. Log writes to Unity's log
 * with a [FireLight] prefix.
 */
using BepInEx;
using FireLight.Hooks;
using FireLight.Objects;
using UnityEngine;

namespace FireLight
{
    [BepInPlugin("firelight", "Fire Light", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Null until PostModsInit runs, so no player is matched as FireLight before then.
        /// </summary>
        public static SlugcatStats.Name FireLight;
        public void OnEnable()
        {
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
            On.RainWorld.PostModsInit += RainWorld_PostModsInit;
        }

        private void RainWorld_PostModsInit(On.RainWorld.orig_PostModsInit orig, RainWorld self)
        {
            orig.Invoke(self);
            FireLight = new SlugcatStats.Name("FireLight");
        }

        private bool isLoaded = false;

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig.Invoke(self);
            // Without this guard, a repeated OnModsInit would subscribe each hook a second time
            // and load the atlases again.
            if (!isLoaded)
            {
                isLoaded = true;
                PlayerHooks.OnModsInit();
                PlayerGraphicsHooks.OnModsInit();
                ObjectHooks.OnModsInit();
                LoadRes();
            }
        }

        /// <summary>
        /// The element names PlayerGraphicsModule requests must be present in these atlases.
        /// </summary>
        private void LoadRes()
        {
            Futile.atlasManager.LoadAtlas("atlas/FireLightArm");
            Futile.atlasManager.LoadAtlas("atlas/FireLightBody");
            Futile.atlasManager.LoadAtlas("atlas/FireLightFace");
            Futile.atlasManager.LoadAtlas("atlas/FireLightHead");
            Futile.atlasManager.LoadAtlas("atlas/FireLightHips");
            Futile.atlasManager.LoadAtlas("atlas/FireLightLegs");
            Futile.atlasManager.LoadAtlas("atlas/FireLightTail");
            Futile.atlasManager.LoadAtlas("atlas/FireLightExtras");
        }
        public static void Log(string m)
        {
            Debug.Log("[FireLight] "+m);
        }
        public static void Log(string f,params object[] args)
        {
            Debug.Log("[FireLight] " + string.Format(f,args));
        }
    }
}
