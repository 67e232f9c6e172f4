// Stand-in for UnityEngine.Joint, ConfigurableJoint, JointDrive and ConfigurableJointMotion: joints keep their settings
// (an auto-configured connected anchor follows the bodies until auto-configuration is turned off) and are not
// solved: they hold nothing together, drive nothing and never break (no OnJointBreak).
using System;

namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }

    [Serializable]
    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
        Vector3 connectedAnchorValue;
        bool autoConfigure = true;

        public bool autoConfigureConnectedAnchor
        {
            get { return autoConfigure; }
            set
            {
                if (autoConfigure && !value)
                    connectedAnchorValue = AutoConnectedAnchor();
                autoConfigure = value;
            }
        }

        // the anchor in the connected body's space (world space without one)
        public Vector3 connectedAnchor
        {
            get { return autoConfigure ? AutoConnectedAnchor() : connectedAnchorValue; }
            set { connectedAnchorValue = value; }
        }

        Vector3 AutoConnectedAnchor()
        {
            Vector3 world = transform.TransformPoint(anchor);
            return connectedBody != null ? connectedBody.transform.InverseTransformPoint(world) : world;
        }
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free, yMotion = ConfigurableJointMotion.Free, zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free, angularYMotion = ConfigurableJointMotion.Free, angularZMotion = ConfigurableJointMotion.Free;
        public JointDrive xDrive = new JointDrive { maximumForce = float.MaxValue };
        public JointDrive yDrive = new JointDrive { maximumForce = float.MaxValue };
        public JointDrive angularYZDrive = new JointDrive { maximumForce = float.MaxValue };
        public Quaternion targetRotation = Quaternion.identity;
    }
}
