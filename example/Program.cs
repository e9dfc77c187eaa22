// The start: does BepInEx's and Rain World's part on the stand-in host of stubs/ (README.md tells how).
using System;
using System.Collections.Generic;
using System.Linq;
using FireLight;
using UnityEngine;

// Same order as the tests' setup: OnEnable first, then OnModsInit and PostModsInit on a RainWorld,
// and only after that a game.
new Plugin().OnEnable();
var rainWorld = new RainWorld();
rainWorld.OnModsInit();
rainWorld.PostModsInit();
// The first argument names the slugcat (default FireLight) and the second sets the starting food
// (default 4). int.Parse throws on a second argument that is not a number.
var game = new RainWorldGame(new SlugcatStats.Name(args.Length > 0 ? args[0] : "FireLight"), args.Length > 1 ? int.Parse(args[1]) : 4);
var player = (Player)game.Players[0].realizedCreature;
var keys = new Dictionary<string, KeyCode> { ["ctrl"] = KeyCode.LeftControl, ["up"] = KeyCode.UpArrow, ["pick"] = KeyCode.LeftShift };
// Prints each sprite as its element name and an RRGGBB hex colour. Each channel is scaled to 0–255
// and rounded by adding .5 before truncating, so 0.2 gives 51, printed 33.
string Look(object drawable) => string.Join(" ", game.cameras[0].spriteLeasers.Where(l => l.drawableObject == drawable).SelectMany(l => l.sprites)
    .Select(s => $"{s.element.name}:{(int)(s.color.r * 255 + .5f):X2}{(int)(s.color.g * 255 + .5f):X2}{(int)(s.color.b * 255 + .5f):X2}"));

for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A line must start with a non-negative tick count and may name only keys from the table. For
    // example, "31 ctrl" runs 31 ticks holding LeftControl.
    if (words.Length == 0 || !uint.TryParse(words[0], out var ticks) || !words.Skip(1).All(keys.ContainsKey))
    {
        Console.WriteLine($"cannot read \"{line}\": <ticks> [ctrl] [up] [pick]");
        continue;
    }
    // This set replaces the previous one, so a key not named on this line is released for these
    // ticks.
    Input.held = new(words.Skip(1).Select(w => keys[w]));
    for (int i = 0; i < ticks; i++) game.Update();
    // Only the first LightSource in the room is shown; "none" is printed once it has been removed.
    var light = game.cameras[0].room.updateList.OfType<LightSource>().FirstOrDefault();
    Console.WriteLine($"food {player.FoodInStomach} and {player.playerState.quarterFoodPoints}/4 (meter {game.cameras[0].hud.foodMeter.showCount}), light radius {light?.rad.ToString("F0") ?? "none"}");
    foreach (var held in player.grasps)
        Console.WriteLine("hand: " + (held == null ? "empty" : held.abstractPhysicalObject.GetType().Name + " " + Look(held)));
    Console.WriteLine("player: " + Look(player.graphicsModule));
}
