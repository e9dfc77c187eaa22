// Stand-in for Rain World's game classes: the members the mod calls, doing the plain work its jobs run on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static On.HookGen;

public class RainWorld : MonoBehaviour
{
    // The game's own elements, blank here.
    public RainWorld()
    {
        foreach (var name in PlayerGraphics.Elements(1).Concat(new[] { "FaceA0", "LizardScaleA3", "LizardScaleB3" }))
            Futile.atlasManager.AddElement(name, default, new Vector2(1f, 1f), new Vector2(1f, 1f));
    }

    public void OnModsInit() => Chain<On.RainWorld.orig_OnModsInit>(self => { })(this);
    public void PostModsInit() => Chain<On.RainWorld.orig_PostModsInit>(self => { })(this);
}

public class SlugcatStats
{
    public Name name;
    /// <summary>
    /// The malnourished flag is ignored here, while the game's SlugcatStats lowers the slugcat's
    /// stats with it.
    /// </summary>
    public SlugcatStats(Name slugcat, bool malnourished) => name = slugcat;

#pragma warning disable CS0660, CS0661
    public class Name
    {
        public string value;
        public Name(string value) => this.value = value;
        public static bool operator ==(Name a, Name b) => a?.value == b?.value;
        public static bool operator !=(Name a, Name b) => !(a == b);
    }
}

public class SoundID { public static SoundID HUD_Food_Meter_Deplete_Plop_A = new(); }

public struct WorldCoordinate { }
public struct EntityID { public int number; }
public struct RoomPalette { }
public class World { public AbstractRoom abstractRoom = new(); }

public class AbstractRoom
{
    public Room realizedRoom;
    public List<AbstractPhysicalObject> entities = new();
    public void AddEntity(AbstractPhysicalObject ent) => entities.Add(ent);
}
public class PlacedObject { public class ConsumableObjectData { } }

public class AbstractPhysicalObject
{
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public WorldCoordinate pos;
    public World world;

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.world = world; this.type = type; this.realizedObject = realizedObject; this.pos = pos;
    }

    /// <summary>
    /// Anything that is not a creature becomes a Lantern here, whatever its type; the game picks
    /// the realized class from the object's type.
    /// </summary>
    public void RealizeInRoom() => world.abstractRoom.realizedRoom.AddObject(realizedObject = this is AbstractCreature c ? new Player(c, null) : new Lantern(this));

    public class AbstractObjectType { public static AbstractObjectType Lantern = new(); }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject.ConsumableObjectData consumableData)
        : base(world, type, realizedObject, pos, ID) { }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public PlayerState state;
    public PhysicalObject realizedCreature => realizedObject;
    public AbstractCreature(World world, EntityID ID) : base(world, null, null, default, ID) { }
}

public class PlayerState
{
    public SlugcatStats.Name slugcatCharacter;
    public int foodInStomach, quarterFoodPoints;
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public void Destroy() => slatedForDeletetion = true;
}

public class BodyChunk { public Vector2 pos; }

public class PhysicalObject : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks = { new() { pos = new(100f, 100f) }, new() { pos = new(100f, 83f) } };
    public PlayerGraphics graphicsModule;
    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) => this.abstractPhysicalObject = abstractPhysicalObject;
}

public class Player : PhysicalObject
{
    public SlugcatStats slugcatStats;
    public InputPackage[] input = new InputPackage[1];
    public PhysicalObject[] grasps = new PhysicalObject[2];

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature) =>
        Chain<On.Player.orig_ctor>((self, c, w) => self.slugcatStats = new SlugcatStats(self.playerState.slugcatCharacter, false))(this, abstractCreature, world);

    /// <summary>
    /// Fixed at true here, unlike the game, where a dead or stunned creature is not conscious.
    /// </summary>
    public bool Consious => true;
    public AbstractCreature abstractCreature => (AbstractCreature)abstractPhysicalObject;
    public PlayerState playerState => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public int FoodInStomach => playerState.foodInStomach;
    public int FreeHand() => Array.IndexOf(grasps, null);
    public void SlugcatGrab(PhysicalObject obj, int graspUsed) => grasps[graspUsed] = obj;
    public void SubtractFood(int sub) => playerState.foodInStomach = Math.Max(0, FoodInStomach - sub);
    public void Blink(int blink) => graphicsModule.blink = blink;

    public void AddQuarterFood()
    {
        if (++playerState.quarterFoodPoints < 4) return;
        playerState.quarterFoodPoints = 0;
        playerState.foodInStomach++;
    }

    public override void Update(bool eu) => Chain<On.Player.orig_Update>((self, e) =>
        self.input[0] = new InputPackage { y = Input.GetKey(KeyCode.UpArrow) ? 1 : 0, pckp = Input.GetKey(KeyCode.LeftShift) })(this, eu);

    public struct InputPackage { public int y; public bool pckp; }
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
}

public class Lantern : PhysicalObject, IDrawable
{
    public Lantern(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = new int[4].Select(i => new FSprite("Futile_White")).ToArray();
    /// <summary>
    /// Empty here, so lantern sprites never move; the game places them at the lantern each frame.
    /// </summary>
    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => Chain<On.Lantern.orig_ApplyPalette>((self, s, c, p) =>
        s.sprites[0].color = s.sprites[2].color = s.sprites[3].color = new Color(1f, 0.2f, 0f))(this, sLeaser, rCam, palette);
}

// A light that requires upkeep is destroyed on a tick that did not keep it alive.
public class LightSource : UpdatableAndDeletable
{
    public Vector2 pos;
    public Vector2? setPos;
    public float rad;
    public float? setAlpha;
    public bool requireUpKeep, stayAlive;

    /// <summary>
    /// Keeps only the position. The game's LightSource also keeps the colour, the environmental
    /// flag and the tied object given here.
    /// </summary>
    public LightSource(Vector2 initPos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject) => pos = initPos;

    public override void Update(bool eu)
    {
        // setAlpha is never read here, unlike the game, which applies it to the light's alpha on
        // update.
        pos = setPos ?? pos;
        if (requireUpKeep && !stayAlive) Destroy();
        stayAlive = false;
    }
}

public class BodyPart
{
    public Vector2 pos, lastPos, vel;

    public void Update()
    {
        lastPos = pos;
        pos += vel;
    }

    public void ConnectToPoint(Vector2 pnt, float connectionRad, bool push, float elasticMovement, Vector2 hostVel, float adaptVel, float exaggerateVel)
    {
        // Only the position is corrected here: elasticMovement, hostVel, adaptVel and
        // exaggerateVel are ignored and vel is left alone, while the game also adjusts vel.
        if (push || !RWCustom.Custom.DistLess(pos, pnt, connectionRad)) pos = pnt + RWCustom.Custom.DirVec(pnt, pos) * connectionRad;
    }
}

// The 12 player sprites: 2 is the tail mesh, 9 the face; the elements are set anew each frame.
public class PlayerGraphics : IDrawable
{
    public PhysicalObject owner;
    public Player player;
    public Vector2 lookDirection;
    public int blink;

    public PlayerGraphics(PhysicalObject ow) => Chain<On.PlayerGraphics.orig_ctor>((self, o) => self.player = (Player)(self.owner = o))(this, ow);

    internal static string[] Elements(int blink) => ("BodyA HipsA Futile_White HeadA0 LegsA0 PlayerArm0 PlayerArm0 OnTopOfTerrainHand OnTopOfTerrainHand "
        + (blink > 0 ? "FaceB0" : "FaceA0") + " Futile_White Futile_White").Split(' ');

    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => Chain<On.PlayerGraphics.orig_InitiateSprites>((self, s, c) =>
    {
        s.sprites = Elements(0).Select((name, i) => i == 2 ? new TriangleMesh(name, 14) : new FSprite(name)).ToArray();
        self.AddToContainer(s, c, null);
    })(this, sLeaser, rCam);

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => Chain<On.PlayerGraphics.orig_DrawSprites>((self, s, c, t, cam) =>
    {
        for (int i = 0; i < 12; i++) if (i != 2) s.sprites[i].element = Futile.atlasManager.GetElementWithName(Elements(self.blink)[i]);
    })(this, sLeaser, rCam, timeStacker, camPos);

    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => sLeaser.sprites[9].color = new Color(0f, 0f, 0f);

    public void Update() => Chain<On.PlayerGraphics.orig_Update>(self => self.blink--)(this);

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => Chain<On.PlayerGraphics.orig_AddToContainer>((self, s, c, n) =>
    {
        for (int i = 0; i < 12; i++) (n ?? c.ReturnFContainer("Midground")).AddChild(s.sprites[i]);
    })(this, sLeaser, rCam, newContatiner);

    public class AxolotlScale : BodyPart
    {
        public float length, width;
        public AxolotlScale(PlayerGraphics cosmetics) { }
    }

    public class AxolotlGills { public enum SpritesOverlap { Behind, InFront } }
}

public class Room
{
    public RainWorldGame game;
    public World world = new();
    public AbstractRoom abstractRoom => world.abstractRoom;
    public List<UpdatableAndDeletable> updateList = new();
    public List<IDrawable> drawableObjects = new();

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
        if (obj is Player player) player.graphicsModule ??= new PlayerGraphics(player);
        if (((obj as PhysicalObject)?.graphicsModule as object ?? obj) is IDrawable drawable) drawableObjects.Add(drawable);
    }

    public void Update()
    {
        foreach (var obj in updateList.ToArray())
        {
            obj.Update(true);
            (obj as PhysicalObject)?.graphicsModule?.Update();
        }
        updateList.RemoveAll(obj => obj.slatedForDeletetion);
    }
}

public class RoomCamera
{
    public Room room;
    public HUD.HUD hud;
    public List<SpriteLeaser> spriteLeasers = new();
    Dictionary<string, FContainer> containers = new();

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var c) ? c : containers[layerName] = new FContainer();

    public void DrawUpdate(float timeStacker, float timeSpeed)
    {
        for (int i = spriteLeasers.Count; i < room.drawableObjects.Count; i++) spriteLeasers.Add(new SpriteLeaser(room.drawableObjects[i], this));
        // camPos is always zero here, while the game passes the camera's position.
        foreach (var sLeaser in spriteLeasers) sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, default);
    }

    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, default);
        }
    }
}

// The stand-in host's game: one room, one player, one camera.
public class RainWorldGame
{
    public List<AbstractCreature> Players = new();
    public RoomCamera[] cameras;
    int lastID;

    public RainWorldGame(SlugcatStats.Name slugcat, int food)
    {
        var room = new Room { game = this };
        var player = new AbstractCreature((room.abstractRoom.realizedRoom = room).world, GetNewID()) { state = new PlayerState { slugcatCharacter = slugcat, foodInStomach = food } };
        Players.Add(player);
        room.abstractRoom.AddEntity(player);
        player.RealizeInRoom();
        var meter = new HUD.FoodMeter { player = (Player)player.realizedObject, showCount = food, quarterPipShower = new() { player = (Player)player.realizedObject } };
        cameras = new[] { new RoomCamera { room = room, hud = new HUD.HUD { foodMeter = meter } } };
    }

    public EntityID GetNewID() => new() { number = ++lastID };

    public void Update()
    {
        cameras[0].room.Update();
        cameras[0].hud.foodMeter.Update();
        cameras[0].DrawUpdate(1f, 1f);
    }
}

namespace HUD
{
    public class HUD
    {
        public FoodMeter foodMeter;
        /// <summary>
        /// Plays nothing here; the game's HUD plays the sound.
        /// </summary>
        public void PlaySound(SoundID soundID) { }
    }

    // The pips shown step toward the food; once they show it, the quarters follow.
    public class FoodMeter
    {
        public Player player;
        public int showCount;
        public QuarterPipShower quarterPipShower;

        public void Update()
        {
            if (showCount != player.FoodInStomach) showCount += Math.Sign(player.FoodInStomach - showCount);
            else quarterPipShower.Reset();
        }

        public class QuarterPipShower
        {
            public Player player;
            public int displayQuarterFood;
            public void Reset() => displayQuarterFood = player.playerState.quarterFoodPoints;
        }
    }
}

namespace Menu { public abstract class Menu { } }
