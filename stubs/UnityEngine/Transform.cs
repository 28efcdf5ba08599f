// Part of the stand-in for the Unity engine: Transform (the object tree, sibling order, positions)
// and RectTransform. Positions compose by translation and scale; there is no rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the object tree: parent links, ordered child lists, and a place in Engine.roots for a
    /// parentless object that is not an asset; world position and scale are composed up the parent
    /// chain.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentTransform; }
        }

        // Keeps the world position and scale, as Unity's SetParent(parent) does.
        public void SetParent(Transform parent)
        {
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            Attach(parent);
            position = pos;
            localScale = Divide(scale, parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f));
            Engine.Refresh(gameObject);
        }

        // Moves this object in the tree without running the life cycle.
        internal void Attach(Transform parent)
        {
            List<Transform> old = Siblings;
            if (old != null)
            {
                old.Remove(this);
            }
            parentTransform = parent;
            go.asset = parent == null && go.asset;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else if (!go.asset)
            {
                Engine.roots.Add(this);
            }
        }

        internal List<Transform> Siblings
        {
            get { return parentTransform != null ? parentTransform.children : go.asset ? null : Engine.roots; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // "a/b/c": a child named a, its child b, and so on; null when a step is missing.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>
        /// Internal here, while Unity's SetSiblingIndex is public.
        /// </summary>
        internal void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Insert(System.Math.Min(index, siblings.Count), this);
            }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? m_LocalPosition : parentTransform.position + Scale(parentTransform.lossyScale, m_LocalPosition); }
            set { m_LocalPosition = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
        }

        /// <summary>
        /// Internal here, while Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? m_LocalScale : Scale(parentTransform.lossyScale, m_LocalScale); }
        }

        static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    /// <summary>
    /// Has only a pivot; Unity's RectTransform also has anchors, size and offsets.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }
    }
}
