// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine, not rebuilt): the parent/children tree
// (sibling order, enumeration), local and world position/rotation/scale, and a RectTransform's size and rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Stubs.Loop.LogError("SetParent: '" + name + "' can't become a child of its own child '" + p.name + "'.");
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = m_GameObject.activeInHierarchy;

            if ((object)m_Parent != null) Stubs.Loop.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = (object)p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }

            bool now = m_GameObject.activeInHierarchy;
            if (was != now)
            {
                if (now) Stubs.Loop.ActivateTree(m_GameObject);
                else Stubs.Loop.DeactivateTree(m_GameObject);
            }
        }

        // Links without moving anything or running messages (Instantiate builds copies with it).
        internal void LinkParent(Transform p)
        {
            if ((object)m_Parent != null) Stubs.Loop.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken when the loop starts, so children
            // reparented or added inside a foreach don't change what it visits; Unity's enumerator
            // reads the live children by index instead.
            return m_Children.ToArray().GetEnumerator();
        }

        private List<Transform> Siblings()
        {
            return (object)m_Parent != null ? m_Parent.m_Children : null;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            if (s == null) { Stubs.Loop.SetRootIndex(m_GameObject, index); return; }
            Stubs.Loop.RemoveRef(s, this);
            if (index < 0) index = 0;
            if (index > s.Count) index = s.Count;
            s.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // ---- space ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
                {
                    s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
                }
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            Vector3 v = (m_LocalRotation * scaled) + m_LocalPosition;
            return (object)m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(Div(r.x, m_LocalScale.x), Div(r.y, m_LocalScale.y), Div(r.z, m_LocalScale.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        // The size the parent gives through the anchors, plus sizeDelta; a root stretches over the screen.
        public Rect rect
        {
            get
            {
                Vector2 parentSize;
                RectTransform p = m_Parent as RectTransform;
                if ((object)p != null) parentSize = p.rect.size;
                else parentSize = new Vector2(Screen.width, Screen.height);
                float w = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
