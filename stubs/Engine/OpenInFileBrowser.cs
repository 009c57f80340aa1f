// Stands in for the open-in-file-browser helper script; a plain stand-in that records and prints the path.
using System;
using System.Collections.Generic;

public static class OpenInFileBrowser
{
    public static List<string> Opened = new List<string>();

    public static void Open(string path)
    {
        Opened.Add(path);
        Console.WriteLine("OpenInFileBrowser: " + path);
    }
}
