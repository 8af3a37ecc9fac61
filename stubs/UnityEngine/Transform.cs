// Stand-in for the Unity engine: transforms. Plain: positions, scales and rotations are stored as
// set, with no layout or world-space arithmetic.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private List<Transform> _children = new List<Transform>();

        /// <summary>
        /// The parent, or null at the scene's top level.
        /// </summary>
        public Transform parent => _parent == EngineLoop.Scene.transform ? null : _parent;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Quaternion rotation { get; set; }

        public Quaternion localRotation { get; set; }

        internal Transform ParentOrScene => _parent;

        internal List<Transform> Children => _children;

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Detach();
            _parent = parent ?? EngineLoop.Scene.transform;
            _parent._children.Add(this);
        }

        /// <summary>
        /// Finds a child, active or not, by name or by a path of names separated by '/'.
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var name in path.Split('/'))
            {
                found = found?._children.FirstOrDefault(c => c.name == name);
            }
            return found;
        }

        public void SetAsLastSibling()
        {
            SetParent(_parent);
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal IEnumerable<Transform> Descendants() => _children.ToList().SelectMany(c => new[] { c }.Concat(c.Descendants()));

        internal void Detach()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy._parent = null;
            copy._children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 pivot { get; set; }

        public Vector2 offsetMax { get; set; }

        public Vector2 anchoredPosition { get; set; }

        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }
}
