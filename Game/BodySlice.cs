/*
 * Picks out the shoulders, belly and forearm rigidbodies by name as bodies are added, and finds
 * and caches the badge transform.
 */
using System;
using UnityEngine;

public class BodySlice : CharacterSlice
{
  public CharacterRigidbody ForearmL;
  public CharacterRigidbody ForearmR;
  public CharacterRigidbody Shoulders;
  public Transform badgeTransform;

  public override void NewBodyAdded(CharacterRigidbody newContainer)
  {
    // Names must match exactly; other bodies are ignored, and a later body with the same name
    // replaces the earlier reference.
    if (newContainer.name == "Shoulders")
    {
      connectChildrenWithBody = newContainer;
      Shoulders = newContainer;
    }
    if (newContainer.name == "Belly")
      connectFromBody = newContainer;
    if (newContainer.name == "ForearmL")
      ForearmL = newContainer;
    if (newContainer.name == "ForearmR")
      ForearmR = newContainer;
  }

  public Transform FindBadge()
  {
    // UnityEngine.Object's == makes destroyed objects count as null.
    if (gameObject != null && badgeTransform == null)
      badgeTransform = Utils.FindDescendant(gameObject.transform, "Badge");
    return badgeTransform;
  }
}
