/*
 * Tracks FireLight players and runs their per-tick abilities. Player_ctor gives a PlayerModule to
 * any player whose slugcat name matches Plugin.FireLight, and Player_Update forwards to it after
 * the game's update. Holding Left Control crafts a fire lantern from food. Holding up with pickup
 * draws food from player one in exchange for a timed light, which PlayerGraphicsModule reads
 * through HasLight.
 */
using RWCustom;
using Menu;
using UnityEngine;
using System.Runtime.CompilerServices;
using FireLight.Objects;

namespace FireLight.Hooks
{
    internal static class PlayerHooks
    {
        public static ConditionalWeakTable<Player, PlayerModule> modules;

        public static void OnModsInit()
        {
            modules = new ConditionalWeakTable<Player, PlayerModule>();
            On.Player.ctor += Player_ctor;
            On.Player.Update += Player_Update;
        }

        private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            if (modules.TryGetValue(self, out var module))
                module.Update();
        }

        private static void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig.Invoke(self, abstractCreature, world);
            if (!modules.TryGetValue(self, out _) && self.slugcatStats.name == Plugin.FireLight)
                modules.Add(self, new PlayerModule(self));
        }
    }

    public class PlayerModule
    {
        private System.WeakReference<Player> playerRef;
        /// <summary>
        /// Blocks a second craft until Left Control is released.
        /// </summary>
        bool craftLocker = false;
        int craftCounter = 0;
        int lightCounter = 0;
        int pickCounter = 0;

        public PlayerModule(Player player)
        {
            this.playerRef = new System.WeakReference<Player>(player);
        }

        public void Update()
        {
            if (!playerRef.TryGetTarget(out var player)) return;
            // Counts down one per tick; HasLight is true while it is above 0.
            if (lightCounter > 0)
                lightCounter--;
            if (player.room != null && player.Consious)
            {
                if (UnityEngine.Input.GetKey(KeyCode.LeftControl) && !craftLocker && player.FreeHand() != -1)
                {
                    craftCounter++;
                }
                else
                {
                    craftCounter = 0;
                    // The lock clears only once Left Control is up, so keeping it held after a
                    // craft does not start another.
                    craftLocker &= UnityEngine.Input.GetKey(KeyCode.LeftControl);
                }
                // The counter must exceed 30, so crafting takes 31 consecutive ticks, and it costs
                // 2 food.
                if (craftCounter > 30 && player.FoodInStomach >= 2)
                {
                    craftLocker = true;
                    player.SubtractFood(2);

                    // default gives originRoom and placedObjectIndex 0 and consumableData null.
                    // The entity is added to the room, realized, then put into the free hand
                    // checked above.
                    var lantern = new AbstractFireLantern(player.room.world, null, player.abstractCreature.pos, player.room.game.GetNewID(),default,default,default);
                    player.room.abstractRoom.AddEntity(lantern);
                    lantern.RealizeInRoom();
                    player.SlugcatGrab(lantern.realizedObject, player.FreeHand());

                    craftCounter = 0;
                }
                if (player.input[0].y > 0 && player.input[0].pckp)
                {
                    pickCounter++;
                    player.Blink(5);
                }
                else
                    pickCounter = 0;
                // Takes player one's realized creature, which can be this player itself. Example
                // of the else branch: with 3 food and 0 quarters, other ends with 2 food and 3
                // quarters, so one quarter pip is spent.
                if (pickCounter > 30 && player.room.game.Players[0].realizedCreature is Player other && (other.playerState.quarterFoodPoints > 0 || other.FoodInStomach>0))
                {
                    pickCounter = 0;
                    // Grants 400 ticks of HasLight.
                    lightCounter = 400;
                    if (other.playerState.quarterFoodPoints>0)
                    {
                        other.playerState.quarterFoodPoints--;
                        player.room.game.cameras[0].hud.foodMeter.quarterPipShower.Reset();
                        player.room.game.cameras[0].hud.PlaySound(SoundID.HUD_Food_Meter_Deplete_Plop_A);
                    }
                    else
                    {
                        other.SubtractFood(1);
                        // The HUD food meter is advanced 40 updates between removing the whole pip
                        // and adding the three quarters back.
                        for (int i=0;i<40;i++)
                            player.room.game.cameras[0].hud.foodMeter.Update();
                        other.AddQuarterFood();
                        other.AddQuarterFood();
                        other.AddQuarterFood();
                    }

                }
            }
        }

        public bool HasLight => lightCounter > 0;
    }
}
