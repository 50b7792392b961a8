/// <summary>
/// A character's parts from the ground up, numbered as CharacterSlice.Type.
/// </summary>
public enum BodyPart
{
    Legs,
    Torso,
    Head,
}
