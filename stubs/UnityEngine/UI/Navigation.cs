// Stand-in for UnityEngine.UI.Navigation (Unity is not available here): how a Selectable finds its neighbour when a
// move event arrives: automatically by direction, only along one axis, not at all, or through explicit links.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode
        {
            get => m_Mode;
            set => m_Mode = value;
        }

        public Selectable selectOnUp
        {
            get => m_SelectOnUp;
            set => m_SelectOnUp = value;
        }

        public Selectable selectOnDown
        {
            get => m_SelectOnDown;
            set => m_SelectOnDown = value;
        }

        public Selectable selectOnLeft
        {
            get => m_SelectOnLeft;
            set => m_SelectOnLeft = value;
        }

        public Selectable selectOnRight
        {
            get => m_SelectOnRight;
            set => m_SelectOnRight = value;
        }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

        public bool Equals(Navigation other)
            => mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown
               && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;

        public override bool Equals(object obj) => obj is Navigation other && Equals(other);

        public override int GetHashCode() => (int)m_Mode;
    }
}
