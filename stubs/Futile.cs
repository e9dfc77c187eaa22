// Stand-in for Futile, Rain World's sprite layer: nothing is drawn, sprites hold what is set.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Futile
{
    public static FAtlasManager atlasManager = new();
}

public class FAtlasManager
{
    Dictionary<string, FAtlasElement> elements = new();

    // Reads a TexturePacker JSON-hash atlas; a mod's files resolve in its folder, here mod/ beside the program.
    public void LoadAtlas(string atlasPath)
    {
        var atlas = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "mod", atlasPath + ".txt")));
        var size = atlas["meta"]["size"];
        foreach (var element in (JObject)atlas["frames"])
        {
            var frame = element.Value["frame"];
            float x = (float)frame["x"] / (float)size["w"], y = (float)frame["y"] / (float)size["h"], w = (float)frame["w"] / (float)size["w"], h = (float)frame["h"] / (float)size["h"];
            AddElement(element.Key, new Vector2(x, 1f - y - h), new Vector2(x + w, 1f - y), new Vector2((float)element.Value["sourceSize"]["w"], (float)element.Value["sourceSize"]["h"]));
        }
    }

    public void AddElement(string name, Vector2 uvBottomLeft, Vector2 uvTopRight, Vector2 sourcePixelSize) =>
        elements[name] = new FAtlasElement { name = name, uvBottomLeft = uvBottomLeft, uvTopRight = uvTopRight, sourcePixelSize = sourcePixelSize };

    public FAtlasElement GetElementWithName(string elementName) => elements[elementName];
}

public class FAtlasElement
{
    public string name;
    public Vector2 uvBottomLeft, uvTopRight, sourcePixelSize;
}

public class FNode
{
    public float x, y, rotation, scaleX, scaleY;
    public FContainer container;
}

public class FContainer : FNode
{
    /// <summary>
    /// Only records the container on the node. Futile's AddChild also puts the node in the
    /// container's child list, whose order sets draw order.
    /// </summary>
    public void AddChild(FNode node) => node.container = this;
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public Color color = Color.white;
    public float anchorY;
    public FSprite(string elementName, bool quadType = true) => element = Futile.atlasManager.GetElementWithName(elementName);
}

public class TriangleMesh : FSprite
{
    public Vector2[] UVvertices, vertices;
    public TriangleMesh(string elementName, int vertexCount) : base(elementName) { vertices = new Vector2[vertexCount]; UVvertices = new Vector2[vertexCount]; }
}
