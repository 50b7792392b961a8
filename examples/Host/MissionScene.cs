using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The missions' part of the scene: the mission assets (read from the data file
/// Resources/Missions, one MissionInfo each under Missions/), the Missions/MissionSystem prefab with
/// its tutorials and increment effect, and the mission display on the Game object.
/// </summary>
public static class MissionScene
{
    public static void Build(Game game)
    {
        if (Resources.Load<GameObject>("Missions/MissionSystem") == null)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
            options.Converters.Add(new JsonStringEnumConverter());
            foreach (MissionInfo info in JsonSerializer.Deserialize<MissionInfo[]>(Resources.Load<TextAsset>("Missions").text, options))
            {
                Resources.Register("Missions/" + info.name, info);
            }
            // Prefabs wait under an inactive holder, so they neither wake up nor go with a scene.
            GameObject assets = new GameObject("MissionAssets");
            assets.SetActive(false);
            GameObject system = new GameObject("MissionSystem");
            system.transform.SetParent(assets.transform, false);
            Mission mission = system.AddComponent<Mission>();
            mission.incrementPrefab = new GameObject("MissionIncrement");
            mission.incrementPrefab.transform.SetParent(assets.transform, false);
            mission.tutorialMissions = new[] { Resources.Load<MissionInfo>("Missions/TutorialSteps"), Resources.Load<MissionInfo>("Missions/TutorialStepsInOneGame") };
            Resources.Register("Missions/MissionSystem", system);
        }
        GameObject display = new GameObject("MissionDisplay");
        display.transform.SetParent(game.rootTransform, false);
        game.missionDisplay = display.AddComponent<MissionDisplay>();
        GameObject reward = new GameObject("MissionReward");
        reward.transform.SetParent(display.transform, false);
        game.missionDisplay.rewardText = reward.AddComponent<FontRenderer>();
        reward.SetActive(false);
    }
}
