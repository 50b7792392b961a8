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

    // One step: hold for half a second, let go and wait for the landing.
    public static void WalkOneStep()
    {
        HostCommands.Run("down 0.5 0.5");
        HostCommands.Run("frames 30");
        HostCommands.Run("up");
        HostCommands.Run("frames 30");
    }

    // The player stands just before the first checkpoint past z (as after a long walk), then one
    // step lands on the paver past its crack.
    public static Crack StepPastCheckpointAfter(float z)
    {
        HostCommands.Run("frames 120");
        Crack crack = Ground.MainPlayerInstance.firstCrack;
        while (!crack.isFirstCrackOfCheckpoint || crack.minPos < z)
        {
            crack = crack.nextCrack;
        }
        BiPed.Instance.RebaseWholeBody(Vector3.forward * (crack.minPos - 0.5f), Quaternion.identity);
        WalkOneStep();
        return crack;
    }
}
