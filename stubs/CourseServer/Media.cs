// The course server stand-in's media files: from the media folder when it holds the name, otherwise video bytes made from the name.
using System.IO;
using System.Text;

namespace CourseServer
{
    public static class Media
    {
        // Null means the server answers 404 (a name a test put in MissingMedia).
        public static byte[] Get(CourseState state, string name)
        {
            lock (state.Lock)
            {
                if (state.MissingMedia.Contains(name))
                {
                    return null;
                }
            }
            if (state.MediaRoot != null && File.Exists(Path.Combine(state.MediaRoot, Path.GetFileName(name))))
            {
                return File.ReadAllBytes(Path.Combine(state.MediaRoot, Path.GetFileName(name)));
            }
            return Video(name);
        }

        static uint Hash(string text)
        {
            uint h = 17;
            foreach (char c in text)
            {
                h = h * 31 + c;
            }
            return h;
        }

        // The name repeated, 1.0 to 1.4 MB long (so a download comes in several 512 KB fragments); the length follows from the name.
        static byte[] Video(string name)
        {
            byte[] pattern = Encoding.UTF8.GetBytes(name + "\n");
            byte[] data = new byte[1000000 + (int)(Hash(name) % 400000)];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = pattern[i % pattern.Length];
            }
            return data;
        }
    }
}
