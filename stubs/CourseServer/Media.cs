// The course server stand-in's media files: from the media folder when it holds the name, otherwise made from the name.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CourseServer
{
    public static class Media
    {
        // Null means the server answers 404 (a name the test switch /test/missing named).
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
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".srt":
                    return SubRip(Path.GetFileNameWithoutExtension(name));
                case ".png":
                    return Png(Hash(name));
                default:
                    return Video(name);
            }
        }

        public static string ContentType(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".srt":
                    return "application/x-subrip";
                case ".png":
                    return "image/png";
                case ".mp4":
                    return "video/mp4";
                default:
                    return "application/octet-stream";
            }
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

        static byte[] SubRip(string title)
        {
            StringBuilder srt = new StringBuilder();
            for (int cue = 1; cue <= 3; cue++)
            {
                int start = (cue - 1) * 3000 + 500;
                srt.Append(cue).Append("\r\n")
                    .Append(Time(start)).Append(" --> ").Append(Time(start + 2500)).Append("\r\n")
                    .Append(title).Append(", line ").Append(cue).Append("\r\n\r\n");
            }
            return Encoding.UTF8.GetBytes(srt.ToString());
        }

        static string Time(int ms)
        {
            return TimeSpan.FromMilliseconds(ms).ToString(@"hh\:mm\:ss\,fff");
        }

        // A 4x4 PNG of one colour taken from the name.
        static byte[] Png(uint colour)
        {
            const int size = 4;
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < size; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < size; x++)
                    {
                        z.Write(new byte[] { (byte)colour, (byte)(colour >> 8), (byte)(colour >> 16), 255 });
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, size);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typeAndData);
            BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typeAndData));
            png.Write(number);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
