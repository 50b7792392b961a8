using System;
using UnityEngine;

public class BodySlice : CharacterSlice
{
  public CharacterRigidbody ForearmL;
  public CharacterRigidbody ForearmR;
  public CharacterRigidbody Shoulders;
  public Transform badgeTransform;

  /// <summary>
  /// Each name is checked on its own, so any name not listed leaves every field as it was.
  /// </summary>
  public override void NewBodyAdded(CharacterRigidbody newContainer)
  {
    if (newContainer.name == "Shoulders")
    {
      // Shoulders is where child slices attach.
      this.connectChildrenWithBody = newContainer;
      this.Shoulders = newContainer;
    }
    if (newContainer.name == "Belly")
      this.connectFromBody = newContainer;
    if (newContainer.name == "ForearmL")
      this.ForearmL = newContainer;
    if (newContainer.name == "ForearmR")
      this.ForearmR = newContainer;
  }

  /// <summary>
  /// The badge is searched for only once and then reused; a miss leaves it null, so the next call
  /// searches again.
  /// </summary>
  public Transform FindBadge()
  {
    // Comparing as UnityEngine.Object makes destroyed objects count as null.
    if ((UnityEngine.Object) this.gameObject != (UnityEngine.Object) null && (UnityEngine.Object) this.badgeTransform == (UnityEngine.Object) null)
      this.badgeTransform = Utils.FindDescendant(this.gameObject.transform, "Badge");
    return this.badgeTransform;
  }
}
