using System.Text.Json;
using UnityEngine;

/// <summary>
/// All achievements of the game, read once from the Resources data file "Achievements" (a JSON
/// list of Achievement), found by id.
/// </summary>
public class Achievements
{
    static Achievements instance;

    public static Achievements Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Achievements();
            }
            return instance;
        }
    }

    Achievement[] achievements;

    Achievements()
    {
        string json = Resources.Load<TextAsset>("Achievements").text;
        achievements = JsonSerializer.Deserialize<Achievement[]>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>
    /// Unlocks each locked achievement whose requirements are all met (an achievement with none
    /// and no method is unlocked only by a purchase), noting the game it was unlocked on.
    /// </summary>
    public void CheckAchievements()
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.unlockedSaveValue.Bool)
            {
                continue;
            }
            bool unlocked = achievement.requirements.Length > 0 || achievement.isUnlockedMethod != null;
            foreach (Achievement.InventoryRequirement requirement in achievement.requirements)
            {
                unlocked &= requirement.inventoryItem.Value >= requirement.minimumValue;
            }
            if (achievement.isUnlockedMethod != null)
            {
                achievement.isUnlockedMethod(ref unlocked);
            }
            if (unlocked)
            {
                achievement.unlockedOnGame = (int)Inventory.Instance.Games - 1;
                achievement.unlockedSaveValue.Value = Inventory.Instance.Games;
                achievement.hasUnlockedThisSession = true;
                Debug.Log("Achievement unlocked: " + achievement.id);
            }
        }
    }

    public Achievement GetAchievementById(string id)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.id == id)
            {
                return achievement;
            }
        }
        return null;
    }
}
