/*
 * Defines serializable per-slice settings for the head, body and legs parts of a character. Each
 * class gives a type name, a base body name and a type index, and builds its matching slice
 * object. The remaining public fields hold tuning scales and sound collections for that slice.
 */
using UnityEngine;

[System.Serializable]
public class HeadSliceProperties : CharacterSliceProperties
{
  public override string TypeName { get { return "Head"; } }
  public override string BaseBodyName { get { return "Head"; } }
  /// <summary>
  /// Type indices run legs 0, body 1 and head 2 across the three property classes.
  /// </summary>
  public override int TypeIndex { get { return 2; } }
  public float headRotationFixScale = 1.0f;
  public float nameTagHeightOffset = 0.0f;
  public float clawArmAngleOffset = 0.0f;
  public RandomSoundCollection deathMaleVO;
  public RandomSoundCollection deathFemaleVO;
  public RandomSoundCollection idleMaleVO;
  public RandomSoundCollection idleFemaleVO;

  public override CharacterSlice ConstructSlice()
  {
    return new HeadSlice();
  }
}
[System.Serializable]
public class BodySliceProperties : CharacterSliceProperties
{
  public override string TypeName { get { return "Body"; } }
  /// <summary>
  /// Belly is also the name that BodySlice.NewBodyAdded stores as connectFromBody.
  /// </summary>
  public override string BaseBodyName { get { return "Belly"; } }
  public override int TypeIndex { get { return 1; } }
  public float torsoZSway = 30.0f;
  public float pelvisRotationFixScale = 1.0f;
  public float pelvisPositionFixScale = 1.0f;
  public float torsoFriction = 0.975f;
  public float defaultTorsoXRotation;
  public float handSwayForwardPush;
  public float handSwayBackwardPush;
  public float handSwayOutwardPush;
  public RandomSoundCollection overrideHeelStepSounds;
  public RandomSoundCollection overrideToeStepSounds;
  public float handSwayUpwardPush;
  public float shoulderPositionFixScale;

  public override CharacterSlice ConstructSlice()
  {
    return new BodySlice();
  }
}
[System.Serializable]
public class LegsSliceProperties : CharacterSliceProperties
{
  public override string TypeName { get { return "Legs"; } }
  public override string BaseBodyName { get { return "Pelvis"; } }
  public override int TypeIndex { get { return 0; } }
  public bool danceWhileWalking;
  public RandomSoundCollection heelStepSounds;
  public RandomSoundCollection toeStepSounds;
  public RandomSoundCollection specificRightHeelStepSounds;
  public RandomSoundCollection specificRightToeStepSounds;
  public RandomSoundCollection crackDeathSounds;
  public RandomSoundCollection overStepDeathSound;
  public RandomSoundCollection caughtPlayerDeathSound;
  /// <summary>
  /// Defaults to true, whereas danceWhileWalking starts false.
  /// </summary>
  public bool allowWorldOverrideSounds = true;

  public override CharacterSlice ConstructSlice()
  {
    // Legs build a BiPed rather than a dedicated legs slice type, so BiPed must be a
    // CharacterSlice.
    return new BiPed();
  }
}
