/*
 * Gives FireLight players their custom look. Static hooks run the game's PlayerGraphics methods
 * first and then forward to a PlayerGraphicsModule. Each PlayerGraphics gets one module, held in a
 * weak table and created only when PlayerHooks already tracks that player. The module retextures
 * the tail and swaps body-part elements for FireLight ones every frame. It fades a light in and
 * out following PlayerModule.HasLight and appends a FireLightGills pair whose sprites sit past the
 * end of the leaser's original array. InitSprites must run before DrawSprites, because it creates
 * the gills that DrawSprites uses.
 */
using RWCustom;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FireLight.Hooks
{
    internal static class PlayerGraphicsHooks
    {
        /// <summary>
        /// Keyed weakly, so an entry goes away when its PlayerGraphics is collected. OnModsInit
        /// must assign it before any hook fires, or the lookups hit a null table.
        /// </summary>
        public static ConditionalWeakTable<PlayerGraphics, PlayerGraphicsModule> modules;

        public static void OnModsInit()
        {
            modules = new ConditionalWeakTable<PlayerGraphics, PlayerGraphicsModule>();
            On.PlayerGraphics.ctor += PlayerGraphics_ctor;
            On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.PlayerGraphics.Update += PlayerGraphics_Update;
            On.PlayerGraphics.AddToContainer += PlayerGraphics_AddToContainer;
        }

        private static void PlayerGraphics_ctor(On.PlayerGraphics.orig_ctor orig, PlayerGraphics self, PhysicalObject ow)
        {
            orig.Invoke(self, ow);
            // Only a FireLight player, one that PlayerHooks gave a module, receives one.
            if (!modules.TryGetValue(self, out _) && PlayerHooks.modules.TryGetValue(self.player, out _))
                modules.Add(self, new PlayerGraphicsModule(self));
        }

        private static void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // The base sprites exist once orig returns, so the module can edit the tail and append
            // gill sprites after them.
            orig.Invoke(self, sLeaser, rCam);
            if (modules.TryGetValue(self, out var module))
                module.InitSprites(sLeaser, rCam);
        }

        private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Running after orig lets the module override the element names and colors the game
            // just set for this frame.
            orig.Invoke(self, sLeaser, rCam, timeStacker, camPos);
            if (modules.TryGetValue(self, out var module))
                module.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }

        private static void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
        {
            orig.Invoke(self);
            if (modules.TryGetValue(self, out var module))
                module.Update();
        }

        private static void PlayerGraphics_AddToContainer(On.PlayerGraphics.orig_AddToContainer orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            orig.Invoke(self, sLeaser, rCam, newContatiner);
            if (modules.TryGetValue(self, out var module))
                module.AddToContainer(sLeaser, rCam, newContatiner);
        }
    }

    internal class PlayerGraphicsModule
    {
        private FireLightGills gills;
        private LightSource light;

        /// <summary>
        /// Held weakly; every module method returns early once the graphics object is gone.
        /// </summary>
        private System.WeakReference<PlayerGraphics> graphicsRef;
        /// <summary>
        /// Stays int.MaxValue until InitSprites runs, so the length check in AddToContainer fails
        /// and no gill sprite is touched before it exists.
        /// </summary>
        private int startIndex = int.MaxValue;
        public PlayerGraphicsModule(PlayerGraphics self)
        {
            this.graphicsRef = new System.WeakReference<PlayerGraphics>(self);
        }
        public void InitSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            if (!graphicsRef.TryGetTarget(out var self)) return;
            #region tail

            // Sprite 2 is treated as the tail TriangleMesh and gets the FireLightTailTexture
            // element, which must be loaded in an atlas.
            sLeaser.sprites[2].element = Futile.atlasManager.GetElementWithName("FireLightTailTexture");

            TriangleMesh mesh = sLeaser.sprites[2] as TriangleMesh;

            // Vertices come in pairs that share u, with v alternating 0 and 1, then are mapped
            // into the element's UV rectangle. Example with 14 vertices: n/2 is 7, so i=13 gives
            // u=6/7 and v=1, and i=0 gives u=0 and v=0.
            for (int i = mesh.vertices.Length - 1; i >= 0; i--)
            {
                float u = (float)(i / 2) / (mesh.vertices.Length / 2);
                Vector2 coord = new Vector2(u, i % 2);
                coord.x = Mathf.Lerp(mesh.element.uvBottomLeft.x, mesh.element.uvTopRight.x, coord.x);
                coord.y = Mathf.Lerp(mesh.element.uvBottomLeft.y, mesh.element.uvTopRight.y, coord.y);
                mesh.UVvertices[i] = coord;
            }
            #endregion
            // Gill sprites go after every existing sprite: startIndex is the old length, and the
            // array grows by gills.numberOfSprites (4 here) before the gills fill those slots.
            startIndex = sLeaser.sprites.Length;
            gills = new FireLightGills(self, startIndex);
            Array.Resize(ref sLeaser.sprites, startIndex + gills.numberOfSprites);
            gills.InitiateSprites(sLeaser, rCam);

            // Passing null makes AddToContainer place the new sprites in the Midground container.
            AddToContainer(sLeaser, rCam, null);
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            if (!graphicsRef.TryGetTarget(out var self)) return;
            // Sprite 9 is forced to white each frame; the gills also take their anchor position
            // from it.
            sLeaser.sprites[9].color = Color.white;
            // Every frame, an element whose name starts with one of these prefixes is replaced by
            // the element named with FireLight in front, e.g. Head1 becomes FireLightHead1. A
            // swapped name starts with FireLight, so it no longer matches and is never prefixed
            // twice. Each prefixed element must exist in a loaded atlas.
            foreach (var sprite in sLeaser.sprites)
            {
                if (sprite.element.name.StartsWith("PlayerArm") || sprite.element.name.StartsWith("Body") || sprite.element.name.StartsWith("Face") || sprite.element.name.StartsWith("Head") || sprite.element.name.StartsWith("Hips") || sprite.element.name.StartsWith("Leg") || sprite.element.name.StartsWith("OnTopOfTerrainHand"))
                {
                    sprite.element = Futile.atlasManager.GetElementWithName("FireLight" + sprite.element.name);
                }
            }
            // gills is created in InitSprites, so this relies on InitSprites having run for this
            // module first.
            gills.DrawSprites(sLeaser,rCam,timeStacker,camPos);
        }
        public void Update()
        {
            if (!graphicsRef.TryGetTarget(out var self)) return;
            // The light exists only while PlayerModule.HasLight is true; otherwise any existing
            // light fades out below.
            if (PlayerHooks.modules.TryGetValue(self.player,out var m) && m.HasLight)
            {
                if (light!=null)
                {
                    light.stayAlive = true;
                    light.setPos = self.player.mainBodyChunk.pos;
                    // Each tick the radius moves 10% of the way to 200: from 0 it goes 20, 38,
                    // 54.2 and so on.
                    light.rad = Mathf.Lerp(light.rad,200,0.1f);
                    // Once the light is slated for deletion the reference is dropped, so the next
                    // tick builds a new one.
                    if (light.slatedForDeletetion)
                    {
                        light = null;
                    }
                }
                else
                {
                    // A new light starts at radius 0 and grows over the following ticks; its color
                    // is midway between white and the hex color FFDC42.
                    light = new LightSource(self.player.mainBodyChunk.pos, false,Color.Lerp(Color.white,Custom.hexToColor("FFDC42"), 0.5f), self.player);
                    // With upkeep required, the light is marked stayAlive on every tick in both
                    // the growing and the fading branches.
                    light.requireUpKeep = true;
                    light.rad = 0f;
                    light.setAlpha = 1f;
                    self.player.room.AddObject(light);
                }
            }
            else if(light != null)
            {
                // Fading shrinks the radius 10% per tick toward 0, and the light is destroyed once
                // it drops below 10. From 200 this takes 29 ticks, since 200 × 0.9^29 ≈ 9.4.
                light.stayAlive = true;
                light.setPos = self.player.mainBodyChunk.pos;
                light.rad = Mathf.Lerp(light.rad, 0, 0.1f);
                if (light.rad < 10)
                {
                    light.Destroy();
                    light = null;
                }
            }
            // Null-conditional because Update can run before InitSprites has created the gills.
            gills?.Update();
        }

        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            // True only after InitSprites has set startIndex and grown the array, so the gills are
            // never added before their sprites exist.
            if (sLeaser.sprites.Length > startIndex)
            {
                if (newContatiner == null)
                    newContatiner = rCam.ReturnFContainer("Midground");
                gills.AddToContainer(sLeaser, rCam, newContatiner);
            }
        }
    }

    /// <summary>
    /// A physics-driven pair of gill scales, one on each side, drawn at sprite 9's position. Update
    /// moves the AxolotlScale objects in room space, and DrawSprites aims each sprite at its scale.
    /// The sprites fill startSprite through startSprite + numberOfSprites - 1: the base scales come
    /// first, and each colored overlay sits scalesPositions.Length slots after its base.
    /// </summary>
    public class FireLightGills
    {
        public FireLightGills(PlayerGraphics pGraphics, int startSprite)
        {
            this.pGraphics = pGraphics;
            this.startSprite = startSprite;

            // rigor sets the spring in Update. The velocity gain divisor is Lerp(5, 1.5, rigor) ≈
            // 2.94, and damping is Lerp(1, 0.8, rigor) ≈ 0.883 per tick.
            this.rigor = 0.5873646f;
            float magnitude = 1.310689f;
            this.colored = true;
            this.graphic = 1;
            this.graphicHeight = Futile.atlasManager.GetElementWithName("LizardScaleA3").sourcePixelSize.y;
            // One pair gives two scales: index 0 on the left at -spread and index 1 on the right
            // at +spread.
            int pairCount = 1;
            this.scalesPositions = new Vector2[pairCount * 2];
            this.scaleObjects = new PlayerGraphics.AxolotlScale[this.scalesPositions.Length];
            this.backwardsFactors = new float[this.scalesPositions.Length];
            float scaleSize = 0.1542603f;
            float backwardsFactor = 0.1759363f;
            for (int j = 0; j < pairCount; j++)
            {
                float y = 0.03570603f;
                float spread = 0.659981f;
                float lengthFactor = 0.9722961f;
                float pairBackwardsFactor = 0.3644831f;
                for (int k = 0; k < 2; k++)
                {
                    this.scalesPositions[j * 2 + k] = new Vector2((k != 0) ? spread : (-spread), y);
                    this.scaleObjects[j * 2 + k] = new PlayerGraphics.AxolotlScale(pGraphics);
                    // magnitude × lengthFactor ≈ 1.274, and Mathf.Lerp clamps t to 1, so each
                    // scale is 15 long. Width is Lerp(0.65, 1.2, ≈0.202) ≈ 0.761.
                    this.scaleObjects[j * 2 + k].length = Mathf.Lerp(2.5f, 15f, magnitude * lengthFactor);
                    this.scaleObjects[j * 2 + k].width = Mathf.Lerp(0.65f, 1.2f, scaleSize * magnitude);
                    // 0.1759363 × 0.3644831 ≈ 0.0641, the weight Update uses to pull each
                    // direction toward fanDir.
                    this.backwardsFactors[j * 2 + k] = backwardsFactor * pairBackwardsFactor;
                }
            }
            // colored doubles the count to make room for the overlay sprites: 2 scales give 4
            // sprites.
            this.numberOfSprites = (!this.colored) ? this.scalesPositions.Length : (this.scalesPositions.Length * 2);
            this.spritesOverlap = PlayerGraphics.AxolotlGills.SpritesOverlap.InFront;
        }

        public void Update()
        {
            for (int i = 0; i < this.scaleObjects.Length; i++)
            {
                Vector2 rootPos = pGraphics.owner.bodyChunks[0].pos;
                Vector2 lowerBodyPos = pGraphics.owner.bodyChunks[1].pos;
                float fanAngle = 90f;
                // With two scales, Length / 2 is 1, so fanIndex is always 0 and angleStep is 90.
                // Both scales therefore use fanDir rotated -45 degrees and sideDir rotated 45
                // degrees.
                int fanIndex = i % (this.scaleObjects.Length / 2);
                float angleStep = fanAngle / (this.scaleObjects.Length / 2);
                // The second half of the scales is rooted 5 units right of body chunk 0, the first
                // half 5 units left.
                if (i >= this.scaleObjects.Length / 2)
                {
                    rootPos.x += 5f;
                }
                else
                {
                    rootPos.x -= 5f;
                }
                Vector2 sideDir = Custom.rotateVectorDeg(Custom.DegToVec(0f), fanIndex * angleStep - fanAngle / 2f + 90f);
                float lookAngle = Custom.VecToDeg(pGraphics.lookDirection);
                Vector2 fanDir = Custom.rotateVectorDeg(Custom.DegToVec(0f), fanIndex * angleStep - fanAngle / 2f);
                // Vector2.Lerp clamps t, so a look angle of 1 degree or more in either direction
                // uses the body axis from chunk 1 to the root entirely.
                Vector2 dir = Vector2.Lerp(fanDir, Custom.DirVec(lowerBodyPos, rootPos), Mathf.Abs(lookAngle));
                // The scale's y of 0.0357 is below 0.2, so this branch runs. InverseLerp gives
                // ≈0.821; squared and doubled that is ≈1.35, and that multiple of sideDir is
                // subtracted.
                if (this.scalesPositions[i].y < 0.2f)
                {
                    dir -= sideDir * Mathf.Pow(Mathf.InverseLerp(0.2f, 0f, this.scalesPositions[i].y), 2f) * 2f;
                }
                dir = Vector2.Lerp(dir, fanDir, Mathf.Pow(this.backwardsFactors[i], 1f)).normalized;
                Vector2 target = rootPos + dir * this.scaleObjects[i].length;
                // A scale farther than half its length from the target is moved to exactly half a
                // length away, and the same correction is added to its velocity.
                if (!Custom.DistLess(this.scaleObjects[i].pos, target, this.scaleObjects[i].length / 2f))
                {
                    Vector2 pullDir = Custom.DirVec(this.scaleObjects[i].pos, target);
                    float distance = Vector2.Distance(this.scaleObjects[i].pos, target);
                    float halfLength = this.scaleObjects[i].length / 2f;
                    scaleObjects[i].pos += pullDir * (distance - halfLength);
                    scaleObjects[i].vel += pullDir * (distance - halfLength);
                }
                // Spring toward the target: the offset is clamped to length 10 and divided by
                // ≈2.94, then the velocity is damped by ≈0.883.
                scaleObjects[i].vel += Vector2.ClampMagnitude(target - scaleObjects[i].pos, 10f) / Mathf.Lerp(5f, 1.5f, rigor);
                scaleObjects[i].vel *= Mathf.Lerp(1, 0.8f, rigor);
                // ConnectToPoint holds the scale within its length of the root before the scale's
                // own Update runs.
                scaleObjects[i].ConnectToPoint(rootPos, scaleObjects[i].length, true, 0f, new Vector2(0, 0), 0f, 0.0f);
                scaleObjects[i].Update();
            }
        }
        public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Fills the base sprites from the last scale down; each overlay goes
            // scalesPositions.Length slots after its base. scaleY stretches a sprite so its height
            // equals the scale length, and the overlay is 80% of that.
            for (int l = this.startSprite + this.scalesPositions.Length - 1; l >= this.startSprite; l--)
            {
                sLeaser.sprites[l] = new FSprite("LizardScaleA3", true);
                sLeaser.sprites[l].scaleY = this.scaleObjects[l - this.startSprite].length / this.graphicHeight;
                sLeaser.sprites[l].anchorY = 0.08f;
                if (this.colored)
                {
                    sLeaser.sprites[l + this.scalesPositions.Length] = new FSprite("LizardScaleB3", true);
                    sLeaser.sprites[l + this.scalesPositions.Length].scaleY = this.scaleObjects[l - this.startSprite].length / this.graphicHeight * 0.8f;
                    sLeaser.sprites[l + this.scalesPositions.Length].anchorY = 0.08f;
                }
            }
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            if (this.pGraphics.owner == null)
            {
                return;
            }
            for (int i = this.startSprite + this.scalesPositions.Length - 1; i >= this.startSprite; i--)
            {
                // Sprite 9's position is in screen space; adding camPos gives room space to match
                // the scale positions, and camPos is subtracted again when the sprite is placed.
                Vector2 pos = new Vector2(sLeaser.sprites[9].x + camPos.x, sLeaser.sprites[9].y + camPos.y);
                float roll = 0f;
                float rotation = -40f;
                // The first half (left) keeps the -40 degree offset; the second half (right) uses
                // 220.
                if (i < this.startSprite + this.scalesPositions.Length / 2)
                {
                    pos.x -= 5f;
                }
                else
                {
                    rotation = 220f;
                    pos.x += 5f;
                }
                sLeaser.sprites[i].x = pos.x - camPos.x;
                sLeaser.sprites[i].y = pos.y - camPos.y;
                // Aims from the root toward the scale position, interpolated by timeStacker
                // between its last and current position.
                sLeaser.sprites[i].rotation = Custom.AimFromOneVectorToAnother(pos, Vector2.Lerp(this.scaleObjects[i - this.startSprite].lastPos, this.scaleObjects[i - this.startSprite].pos, timeStacker)) + rotation;
                // roll is 0, and Unity's Mathf.Sign returns 1 for 0, so scaleX is width × 0.8
                // before the left-side sprites are mirrored.
                sLeaser.sprites[i].scaleX = this.scaleObjects[i - this.startSprite].width * Mathf.Sign(roll) * 0.8f;
                if (this.colored)
                {
                    sLeaser.sprites[i + this.scalesPositions.Length].x = pos.x - camPos.x;
                    sLeaser.sprites[i + this.scalesPositions.Length].y = pos.y - camPos.y;
                    sLeaser.sprites[i + this.scalesPositions.Length].rotation = Custom.AimFromOneVectorToAnother(pos, Vector2.Lerp(this.scaleObjects[i - this.startSprite].lastPos, this.scaleObjects[i - this.startSprite].pos, timeStacker)) + rotation;
                    sLeaser.sprites[i + this.scalesPositions.Length].scaleX = this.scaleObjects[i - this.startSprite].width * Mathf.Sign(roll) * 0.8f;
                    if (i < this.startSprite + this.scalesPositions.Length / 2)
                    {
                        sLeaser.sprites[i + this.scalesPositions.Length].scaleX *= -1f;
                    }
                }
                if (i < this.startSprite + this.scalesPositions.Length / 2)
                {
                    sLeaser.sprites[i].scaleX *= -1f;
                }
            }
            // Base scales are white; overlays get the hex color FFDC42.
            for (int j = this.startSprite + this.scalesPositions.Length - 1; j >= this.startSprite; j--)
            {
                sLeaser.sprites[j].color = Color.white;
                if (this.colored)
                {
                    sLeaser.sprites[j + this.scalesPositions.Length].color = Custom.hexToColor("FFDC42");
                }
            }
        }

        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            for (int i = this.startSprite; i < this.startSprite + this.numberOfSprites; i++)
            {
                newContatiner.AddChild(sLeaser.sprites[i]);
            }
        }

        public PlayerGraphics.AxolotlScale[] scaleObjects;
        public float[] backwardsFactors;
        public int graphic;
        public float graphicHeight;
        public float rigor;
        public float scaleX;
        public bool colored;
        public Vector2[] scalesPositions;
        public PlayerGraphics pGraphics;
        public int numberOfSprites;
        /// <summary>
        /// Index of this object's first sprite in the leaser array, set to the array's length
        /// before it was grown.
        /// </summary>
        public int startSprite;
        public PlayerGraphics.AxolotlGills.SpritesOverlap spritesOverlap;

    }
}
