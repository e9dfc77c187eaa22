/*
 * Drives the FireLight plugin through the stub host and checks its jobs by their results: crafting
 * a lantern from food, the lantern's gold tint, a glow light paid in food, and the player's new
 * sprites and gills. The static constructor registers the plugin before any test runs. Start then
 * builds a fresh game with one realized player. Hold sets the held keys and runs whole ticks of
 * game.Update, which updates the room, then the food meter, then the drawn sprites. Food, Light
 * and Sprites read the resulting state back after each Hold.
 */
using System.Linq;
using FireLight;
using FireLight.Objects;
using RWCustom;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;

// The plugin is set up once, OnModsInit raised twice as Rain World may; each test plays its own game, one at a time.
public class JobTests
{
    static JobTests()
    {
        new Plugin().OnEnable();
        var rainWorld = new RainWorld();
        rainWorld.OnModsInit();
        rainWorld.OnModsInit();
        rainWorld.PostModsInit();
    }

    static Color Gold = Custom.hexToColor("FFDC42");
    RainWorldGame game;
    Player player;
    /// <summary>
    /// Stomach food, then quarter points, built anew on each read, so an assertion compares the
    /// values at that moment.
    /// </summary>
    int[] Food => new[] { player.FoodInStomach, player.playerState.quarterFoodPoints };
    /// <summary>
    /// SingleOrDefault gives null when the room has no light and throws if it has two, so a doubled
    /// light also fails a test.
    /// </summary>
    LightSource Light => game.cameras[0].room.updateList.OfType<LightSource>().SingleOrDefault();
    FSprite[] Sprites(object drawable) => game.cameras[0].spriteLeasers.Single(l => l.drawableObject == drawable).sprites;

    void Start(string slugcat, int food) => player = (Player)(game = new RainWorldGame(new SlugcatStats.Name(slugcat), food)).Players[0].realizedCreature;

    /// <summary>
    /// Replaces the held keys, then runs that many ticks; Hold(n) with no keys releases every key.
    /// </summary>
    void Hold(int ticks, params KeyCode[] keys)
    {
        Input.held = new(keys);
        for (int i = 0; i < ticks; i++) game.Update();
    }

    [Fact]
    public void Start_LoadsTheAtlases_NamesTheSlugcat()
    {
        // GetElementWithName throws on a name that was not loaded, so the lookup alone is the
        // check.
        foreach (var name in "PlayerArm12 BodyA FaceStunned HeadA17 HipsA LegsAWall TailTexture OnTopOfTerrainHand2".Split(' '))
            Futile.atlasManager.GetElementWithName("FireLight" + name);
        Assert.True(Plugin.FireLight == new SlugcatStats.Name("FireLight"));
    }

    [Fact]
    public void Character_AnotherSlugcatPlaysAsBefore()
    {
        Start("White", 4);
        // Thirty-one ticks of LeftControl is one past the 30 after which a FireLight has not yet
        // crafted. A White that crafted would therefore show less than 4 food.
        Hold(31, LeftControl);
        Assert.Equal(4, player.FoodInStomach);
        Assert.Equal("BodyA", Sprites(player.graphicsModule)[0].element.name);
        Assert.Equal(12, Sprites(player.graphicsModule).Length);
    }

    [Fact]
    public void Crafting_After30Ticks_TurnsTwoFoodIntoAGrabbedLantern()
    {
        Start("FireLight", 4);
        // After 30 ticks nothing is made yet. The lantern comes on tick 31 and takes food from 4
        // down to 2.
        Hold(30, LeftControl);
        Assert.Null(player.grasps[0]);
        Hold(1, LeftControl);
        Assert.Equal(2, player.FoodInStomach);
        Assert.IsType<AbstractFireLantern>(player.grasps[0].abstractPhysicalObject);
        // The lantern must be in the room's update list exactly once.
        Assert.Single(game.cameras[0].room.updateList, o => o == player.grasps[0]);
        Assert.Contains(player.grasps[0].abstractPhysicalObject, game.cameras[0].room.abstractRoom.entities);
    }

    [Fact]
    public void Crafting_NeedsTwoFoodAndAFreeHand_MakesOneLanternAPress()
    {
        Start("FireLight", 1);
        Hold(40, LeftControl);
        Assert.Equal(1, player.FoodInStomach);
        Start("FireLight", 4);
        // With both hands filled (with the player itself) there is no free hand, so holding must
        // cost no food.
        player.grasps[0] = player.grasps[1] = player;
        Hold(40, LeftControl);
        Assert.Equal(4, player.FoodInStomach);

        player.grasps[0] = player.grasps[1] = null;
        // One long press makes one lantern, in hand 0, so hand 1 is still empty after 70 ticks.
        // Releasing for a tick starts a new press, which puts a second lantern in hand 1 and takes
        // the last 2 food.
        Hold(70, LeftControl);
        Assert.Null(player.grasps[1]);
        Hold(1);
        Hold(31, LeftControl);
        Assert.Equal(0, player.FoodInStomach);
    }

    [Fact]
    public void Tint_CraftedLanternIsGoldAndSavesEmpty_APlainOneIsNot()
    {
        Start("FireLight", 2);
        Hold(31, LeftControl);
        // Color.Lerp at 0.5 is the midpoint per channel. For example, red is (1 + 1)/2 = 1, and
        // blue is (1 + 66/255)/2 ≈ 0.63.
        var half = Color.Lerp(Color.white, Gold, 0.5f);
        Assert.Equal(new[] { Gold, Color.white, half, half }, Sprites(player.grasps[0]).Select(s => s.color));
        Assert.Equal("", player.grasps[0].abstractPhysicalObject.ToString());

        var plain = new Lantern(new AbstractPhysicalObject(null, AbstractPhysicalObject.AbstractObjectType.Lantern, null, default, default));
        game.cameras[0].room.AddObject(plain);
        // One tick lets DrawUpdate lease sprites for the plain lantern and run its ApplyPalette,
        // so its first sprite can be read.
        Hold(1);
        Assert.NotEqual(Gold, Sprites(plain)[0].color);
    }

    [Fact]
    public void Glow_After30Ticks_PaysAPipWithThreeQuartersBack_ForALightOnTheBody()
    {
        Start("FireLight", 1);
        // Up with pick held is the glow; with 1 food there is still no light after 30 ticks.
        Hold(30, UpArrow, LeftShift);
        Assert.Null(Light);
        Assert.Equal("FireLightFaceB0", Sprites(player.graphicsModule)[9].element.name);
        Hold(1, UpArrow, LeftShift);
        var meter = game.cameras[0].hud.foodMeter;
        // Expected values: stomach 0, quarters 3, meter 0 and quarter display 3. That is one pip
        // paid, three quarters given back, and the meter already caught up.
        Assert.Equal(new[] { 0, 3, 0, 3 }, Food.Append(meter.showCount).Append(meter.quarterPipShower.displayQuarterFood));
        // Moving the body checks that the light follows the main body chunk.
        player.mainBodyChunk.pos = new Vector2(300f, 200f);
        Hold(100);
        Assert.InRange(Light.rad, 199f, 200f);
        Assert.Equal(player.mainBodyChunk.pos, Light.pos);
    }

    [Fact]
    public void Glow_NeedsFood_TakesAStoredQuarter_RemakesADeletedLight_ShrinksAway()
    {
        // With no food and no quarters, no light appears.
        Start("FireLight", 0);
        Hold(31, UpArrow, LeftShift);
        Assert.Null(Light);
        Start("FireLight", 1);
        // With 2 stored quarters, the glow takes one quarter and leaves the pip, so {1, 2} becomes
        // {1, 1}.
        player.playerState.quarterFoodPoints = 2;
        Hold(31, UpArrow, LeftShift);
        Assert.Equal(new[] { 1, 1 }, Food);

        var first = Light;
        // Destroy only flags the light. Two ticks later the room has dropped it, and a new light
        // must be in its place.
        first.Destroy();
        Hold(2);
        Assert.NotSame(first, Light);
        // At 430 ticks after the press the radius is still 199–200. Twenty-eight ticks later it is
        // 10–11, and one tick more removes the light.
        Hold(397);
        Assert.InRange(Light.rad, 199f, 200f);
        Hold(28);
        Assert.InRange(Light.rad, 10f, 11f);
        Hold(1);
        Assert.Null(Light);
    }

    [Fact]
    public void Look_SwapsElements_MapsTheTail_WhitensTheFace_AddsGills()
    {
        Start("FireLight", 0);
        Hold(1);
        var sprites = Sprites(player.graphicsModule);
        // The first ten sprites take FireLight elements; sprites 10 and 11 are not checked.
        Assert.All(sprites.Take(10), s => Assert.StartsWith("FireLight", s.element.name));
        // Of 14 vertices, vertex 5 lies 2/7 along the tail on its top edge.
        Assert.Equal(new Vector2(2f / 7f, 1f), ((TriangleMesh)sprites[2]).UVvertices[5]);
        Assert.Equal(Color.white, sprites[9].color);

        // Sprites past the twelfth are the added gills, placed in the camera's Midground
        // container.
        Assert.All(sprites.Skip(12), gill => Assert.Same(game.cameras[0].ReturnFContainer("Midground"), gill.container));
        Assert.Equal(new[] { Color.white, Color.white, Gold, Gold }, sprites.Skip(12).Select(s => s.color));
        // Gill x is measured from the face sprite: two pairs, at -5 and +5.
        Assert.Equal(new[] { -5f, 5f, -5f, 5f }, sprites.Skip(12).Select(s => s.x - sprites[9].x));
        var turned = sprites[12].rotation;
        Hold(10);
        // Ten ticks later the first gill has turned, so gill rotation is recomputed as the game
        // runs.
        Assert.NotEqual(turned, sprites[12].rotation);
    }
}
