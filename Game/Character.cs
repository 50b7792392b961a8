using System;
using UnityEngine;

/// <summary>
/// The physics data of a character's bodies, as stored in the slice properties.
/// </summary>
public class Character
{
    [Serializable]
    public class NamedBodyProperties
    {
        public string name;
        public BodyProperties properties;
    }

    [Serializable]
    public class JointProperties
    {
        public ConfigurableJointMotion angularMotion = ConfigurableJointMotion.Limited;
    }

    [Serializable]
    public class BodyProperties
    {
        public float mass = 1f;
        public JointProperties jointProps = new JointProperties();
        public ExtraJointProperties[] extraJoints = new ExtraJointProperties[0];

        [Serializable]
        public class ExtraJointProperties
        {
            // The body that the extra joint connects to.
            public string name;
            public JointProperties jointProps = new JointProperties();
        }

        public ExtraJointProperties GetExtraJointProperties(string jointName)
        {
            return Array.Find(extraJoints, joint => joint.name == jointName);
        }
    }
}
