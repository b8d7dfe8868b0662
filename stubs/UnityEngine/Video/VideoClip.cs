// Stand-in for UnityEngine.Video.VideoClip (Unity is not available here): an imported movie's length and pixel size; the host makes one with the public constructor.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        [SerializeField] private double m_Length;
        [SerializeField] private uint m_Width;
        [SerializeField] private uint m_Height;

        private VideoClip()
        {
        }

        /// <summary>Host-side: a clip of the given length in seconds and size in pixels (Unity imports these from a movie file).</summary>
        public VideoClip(string name, double length, uint width, uint height)
        {
            this.name = name;
            m_Length = length;
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Length in seconds.</summary>
        public double length => m_Length;

        public uint width => m_Width;

        public uint height => m_Height;
    }
}
