// Stand-in for Futile, the game's 2D sprite engine: sprites, containers and the atlas of loaded elements.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FNode
{
    public float x, y, rotation, scaleX = 1f, scaleY = 1f, alpha = 1f;
    public bool isVisible = true;
    public FContainer container;
    public void RemoveFromContainer() { container?.children.Remove(this); container = null; }
}

public class FSprite : FNode
{
    public float anchorX = 0.5f, anchorY = 0.5f;
    public FShader shader;
    /// <summary>
    /// This stub only checks that the element exists and keeps neither it nor quadType, unlike
    /// Futile, whose FSprite keeps its element to draw it.
    /// </summary>
    public FSprite(string elementName, bool quadType = true) => Futile.atlasManager.CheckElement(elementName);
}

public class CustomFSprite : FSprite
{
    public Color[] verticeColors = new Color[4];
    public Vector2[] vertices = new Vector2[4];
    public CustomFSprite(string elementName) : base(elementName) { }
    public void MoveVertice(int vertice, Vector2 newPos) => vertices[vertice] = newPos;
}

public class FShader
{
    public readonly string name;
    public FShader(string name) => this.name = name;
}

public class FContainer : FNode
{
    public readonly List<FNode> children = new();
    public float scale { get => scaleX; set => scaleX = scaleY = value; }
    public void AddChild(FNode node) { node.RemoveFromContainer(); children.Add(node); node.container = this; }
}

public enum FLabelAlignment { Center, Left, Right }

public class FAtlasManager
{
    readonly Dictionary<string, byte[]> elements = new() { ["Futile_White"] = new byte[0] };
    public void LoadImage(string elementName, string imagePath) => elements[elementName] = File.ReadAllBytes(imagePath);
    internal void CheckElement(string elementName)
    {
        if (!elements.ContainsKey(elementName)) throw new Exception("Couldn't find element named '" + elementName + "'");
    }
}

public static class Futile
{
    public static readonly FAtlasManager atlasManager = new();
}
