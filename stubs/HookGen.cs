// Stand-in for MonoMod's generated On.* hooks: the last hook added runs outermost, each orig calls the next, then the body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
#pragma warning disable CS0067

namespace On
{
    static class HookGen
    {
        static readonly Dictionary<Delegate, Delegate> chains = new();

        // The hooks of orig_X's event; the body takes self, as orig does, so one chain serves every instance.
        internal static T Chain<T>(T body) where T : Delegate
        {
            var hooks = (Delegate)typeof(T).DeclaringType.GetField(typeof(T).Name.Substring(5), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (hooks == null) return body;
            if (chains.TryGetValue(hooks, out var chain)) return (T)chain;
            Delegate orig = body;
            var args = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            foreach (var hook in hooks.GetInvocationList())
                orig = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), args.Prepend<Expression>(Expression.Constant(orig))), args).Compile();
            return (T)(chains[hooks] = orig);
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public static event Action<orig_OnModsInit, global::RainWorld> OnModsInit;
        public delegate void orig_PostModsInit(global::RainWorld self);
        public static event Action<orig_PostModsInit, global::RainWorld> PostModsInit;
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, AbstractCreature abstractCreature, World world);
        public static event Action<orig_ctor, global::Player, AbstractCreature, World> ctor;
        public delegate void orig_Update(global::Player self, bool eu);
        public static event Action<orig_Update, global::Player, bool> Update;
    }

    public static class Lantern
    {
        public delegate void orig_ApplyPalette(global::Lantern self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
        public static event Action<orig_ApplyPalette, global::Lantern, RoomCamera.SpriteLeaser, RoomCamera, RoomPalette> ApplyPalette;
    }

    public static class PlayerGraphics
    {
        public delegate void orig_ctor(global::PlayerGraphics self, PhysicalObject ow);
        public static event Action<orig_ctor, global::PlayerGraphics, PhysicalObject> ctor;
        public delegate void orig_InitiateSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
        public static event Action<orig_InitiateSprites, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera> InitiateSprites;
        public delegate void orig_DrawSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
        public static event Action<orig_DrawSprites, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, float, Vector2> DrawSprites;
        public delegate void orig_Update(global::PlayerGraphics self);
        public static event Action<orig_Update, global::PlayerGraphics> Update;
        public delegate void orig_AddToContainer(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
        public static event Action<orig_AddToContainer, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, FContainer> AddToContainer;
    }
}
