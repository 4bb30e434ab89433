// Stand-in for the Unity engine: Transform, a local pose under its parent with world values worked out from it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();
        Transform up;

        public Transform parent
        {
            get { return up; }
            // Setting a parent keeps world position and rotation but leaves localScale unchanged,
            // so world size can change; Unity also adjusts the local scale so the world scale
            // stays as it was.
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Link(value);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return up == null ? localPosition : up.TransformPoint(localPosition); }
            set { localPosition = up == null ? value : up.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return up == null ? localRotation : up.rotation * localRotation; }
            set { localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value; }
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return up == null ? p : up.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * ((up == null ? point : up.InverseTransformPoint(point)) - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        internal void Link(Transform newParent)
        {
            if (up != null)
                up.children.Remove(this);
            up = newParent;
            if (up != null)
                up.children.Add(this);
        }
    }
}
