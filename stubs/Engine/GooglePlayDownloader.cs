// Stands in for the Play expansion-file (OBB) downloader plugin; a plain stand-in: the expansion folder is under
// Application.persistentDataPath and FetchOBB writes the main OBB file there at once.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    const string MainFileName = "main.1.obb";

    public static int FetchCount;

    public static bool RunningOnAndroid() => true;

    public static string GetExpansionFilePath() => Path.Combine(Application.persistentDataPath, "obb");

    // Path of the main OBB when the file is there, else null.
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null) return null;
        string path = Path.Combine(expansionFilePath, MainFileName);
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        FetchCount++;
        string dir = GetExpansionFilePath();
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, MainFileName), "expansion file written by the downloader stand-in\n");
    }
}
