using System;
using System.IO;
using UnityEngine;

// The start every scene test shares: a save file of its own and a fresh start of the game on it.
public static class TestRun
{
    public static string NewSaveFile()
    {
        return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    }

    // An empty player loop on the given save file; every item is read from it again.
    public static void Reset(string saveFile)
    {
        PlayerLoop.Reset();
        PlayerPrefs.FilePath = saveFile;
        Inventory.currentGenerationId++;
    }

    // A fresh start of the game on the given save file: a new scene, every item read from storage.
    public static Game NewRun(string saveFile)
    {
        Reset(saveFile);
        Game game = HostScene.Build();
        HostScene.Step();
        return game;
    }
}
