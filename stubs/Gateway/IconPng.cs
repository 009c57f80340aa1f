// Stand-in for the promoted app's icon that the game server links in moreApps: a solid-colour PNG made here.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Gateway
{
    public static class IconPng
    {
        /// <summary>An RGB PNG of size x size pixels, all of one colour.</summary>
        public static byte[] Solid(int size, byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < size; y++)
            {
                raw.WriteByte(0); // filter: none
                for (int x = 0; x < size; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); }
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var ihdr = new MemoryStream();
            WriteInt(ihdr, size);
            WriteInt(ihdr, size);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }); // 8 bits, RGB, deflate, no filter set, no interlace

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            WriteInt(s, data.Length);
            s.Write(t);
            s.Write(data);
            uint crc = Crc32(Crc32(0xFFFFFFFF, t), data) ^ 0xFFFFFFFF;
            WriteInt(s, (int)crc);
        }

        static uint Crc32(uint crc, byte[] data)
        {
            foreach (byte d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }
    }
}
