using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One physics body of a character slice: its Rigidbody, its joint to the parent body (inside the
/// slice, or the slice below once connected), its extra joints and its place in the slice's pose.
/// </summary>
public class CharacterRigidbody : MonoBehaviour
{
    public class ExtraJoint
    {
        public Character.BodyProperties.ExtraJointProperties properties;
        public ConfigurableJoint joint;
        public Transform jointTransform;
    }

    /// <summary>
    /// The joint between two adjacent slices: bodyToAddJointTo is jointed to parentToConnectTo.
    /// </summary>
    public struct ConnectionPair
    {
        public CharacterRigidbody bodyToAddJointTo;
        public CharacterRigidbody parentToConnectTo;

        public bool isValid
        {
            get { return bodyToAddJointTo != null && parentToConnectTo != null; }
        }
    }

    public Rigidbody body;
    public ConfigurableJoint joint;
    public BoxCollider collision;
    public List<ExtraJoint> extraJoints = new List<ExtraJoint>();
    public Character.BodyProperties properties;
    public Mesh sharedMesh;
    public Transform localJointTransform;
    public Transform jointSocketTransform;
    public CharacterSlice parentSlice;
    public CharacterRigidbody parentConnection;
    // Where the joint sits in the parent body's space.
    public Vector3 parentAnchorLocalPosition;
    // The pose relative to the slice's base.
    public Vector3 initialPosition;
    public Quaternion initialRotation = Quaternion.identity;
    public Foot foot;
    public bool IsFoot;
    public bool IsPelvis;
    public bool IsHead;
    public bool IsBelly;

    public Vector3 initialCenterOfMass
    {
        get { return initialPosition + initialRotation * (sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero); }
    }

    public bool isKinematic
    {
        get { return body.isKinematic; }
        set { body.isKinematic = value; }
    }

    bool _jointIsConnected;

    /// <summary>
    /// A connected joint holds this body to parentConnection; a disconnected one holds nothing.
    /// </summary>
    public bool jointIsConnected
    {
        get
        {
            return _jointIsConnected;
        }
        set
        {
            _jointIsConnected = value && parentConnection != null;
            joint.connectedBody = _jointIsConnected ? parentConnection.body : null;
            joint.connectedAnchor = parentAnchorLocalPosition;
        }
    }

    public void Move(Vector3 offset)
    {
        transform.position += offset;
        body.MovePosition(body.position + offset);
    }

    public void CreateCollision()
    {
        collision = gameObject.AddComponent<BoxCollider>();
        if (sharedMesh != null)
        {
            collision.center = sharedMesh.bounds.center;
            collision.size = sharedMesh.bounds.size;
        }
    }

    /// <summary>
    /// The joint to the parent body: fixed in place, turning as the body properties allow.
    /// </summary>
    public void CreateJoint()
    {
        joint = gameObject.AddComponent<ConfigurableJoint>();
        joint.autoConfigureConnectedAnchor = false;
        joint.anchor = Vector3.zero;
        joint.xMotion = ConfigurableJointMotion.Locked;
        joint.yMotion = ConfigurableJointMotion.Locked;
        joint.zMotion = ConfigurableJointMotion.Locked;
        ApplyJointProperties(joint, properties.jointProps);
        jointIsConnected = parentConnection != null;
    }

    /// <summary>
    /// A standing character is held in its pose: its bodies take no gravity until it has fallen
    /// over, and once fallen they are let go as a ragdoll.
    /// </summary>
    public void ApplyBodyProperties(bool ragdoll = false, bool fallen = false)
    {
        body.mass = properties.mass;
        body.useGravity = fallen;
        if (ragdoll)
        {
            isKinematic = false;
        }
    }

    public static void ApplyJointProperties(ConfigurableJoint joint, Character.JointProperties jointProps)
    {
        joint.angularXMotion = jointProps.angularMotion;
        joint.angularYMotion = jointProps.angularMotion;
        joint.angularZMotion = jointProps.angularMotion;
    }

    public static void IgnoreCollision(CharacterRigidbody bodyA, CharacterRigidbody bodyB)
    {
        if (bodyA.collision != null && bodyB.collision != null)
        {
            Physics.IgnoreCollision(bodyA.collision, bodyB.collision);
        }
    }

    /// <summary>
    /// Bodies joined to each other, or to the same parent, overlap at the joint and must not
    /// collide. A body never needs to ignore itself.
    /// </summary>
    public static bool ShouldIgnoreCollision(CharacterRigidbody bodyA, CharacterRigidbody bodyB)
    {
        if (bodyA == bodyB)
        {
            return false;
        }
        return bodyA.parentConnection == bodyB || bodyB.parentConnection == bodyA
            || (bodyA.parentConnection != null && bodyA.parentConnection == bodyB.parentConnection);
    }

    // Where the body's centre of mass is now, and whether its chain of
    // joints still reaches the character's root (false once a joint on the way is let go).
    public Vector3 centerOfMassPos
    {
        get { return body.worldCenterOfMass; }
    }

    public bool IsStillConnectedToRootByJoint
    {
        get
        {
            for (CharacterRigidbody current = this; current.parentConnection != null; current = current.parentConnection)
            {
                if (!current.jointIsConnected)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
