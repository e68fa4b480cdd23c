// Stand-in for the Unity engine's Transform and RectTransform: the object hierarchy with local and
// world position, rotation and scale. Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal List<Transform> Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { return mParent == null ? this : mParent.root; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(Children).GetEnumerator(); }
        public int GetSiblingIndex() { return mParent == null ? 0 : mParent.Children.IndexOf(this); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, mParent)) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (mParent != null) mParent.Children.Remove(this);
            mParent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                if (gameObject.mScene != Engine.DontDestroyScene) gameObject.mScene = newParent.gameObject.mScene;
            }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activated(gameObject);
            else if (was && !now) Engine.Deactivated(gameObject);
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Vector3 lossyScale
        {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Built from sizeDelta and pivot only; Unity's rect also adds the anchors' share of the
        /// parent's size, so stretching anchors change nothing here.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
