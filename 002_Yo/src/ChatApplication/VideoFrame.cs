/*
 * Carries one video frame's pixel bytes together with its height and width.
 */
namespace ChatApplication
{
    public class VideoFrame
    {
        public byte[] Pixels
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }
    }
}
