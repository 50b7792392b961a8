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
