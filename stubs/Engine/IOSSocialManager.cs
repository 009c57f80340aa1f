// Stands in for the iOS native social-sharing plugin; a plain stand-in that records what is shared.
using System.Collections.Generic;
using UnityEngine;

public class IOSSocialManager
{
    public static IOSSocialManager instance { get; } = new IOSSocialManager();

    // Each share as "text|<width>x<height>" (the picture is destroyed by the caller right after).
    public static List<string> Shared = new List<string>();

    public void ShareMedia(string text, Texture2D texture)
    {
        Shared.Add(text + "|" + (texture == null ? "no picture" : texture.width + "x" + texture.height));
    }
}
