// Stand-in for the Unity engine (UnityEngine.Texture, UnityEngine.Texture2D): sizes and a real pixel array, no GPU.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        // Unity's is protected; the scripts call `new Texture()`.
        public Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        // Art the loader could not find: a blank texture of this size.
        private const int PlaceholderSize = 100;

        public Texture2D()
        {
            m_Width = PlaceholderSize;
            m_Height = PlaceholderSize;
        }

        public Texture2D(int width, int height)
        {
            Reinitialize(width, height);
        }

        internal void Reinitialize(int w, int h)
        {
            m_Width = Math.Max(0, w);
            m_Height = Math.Max(0, h);
            m_Pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) Reinitialize(m_Width, m_Height);
            if (m_Pixels.Length == 0) return Color.white;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) Reinitialize(m_Width, m_Height);
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        public void Apply() { }

        // Stands in for ImageConversion.LoadImage: reads a PNG or JPEG's size from its header and
        // resizes to it (pixels are not decoded: white). False when the bytes are not such an image.
        internal bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadImageSize(data, out w, out h)) return false;
            Reinitialize(w, h);
            return true;
        }

        private static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
