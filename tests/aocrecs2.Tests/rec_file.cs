/*
 * Builds a small synthetic record file in a temp path for the tests. The header is written to a
 * memory stream, with zero padding filling the fixed-width gaps. That header is Deflate-compressed
 * and framed by a length prefix. The body follows: sync packets totalling 30 minutes, then one
 * chat message per chats argument. Callers choose players, teams, colours, map id, version and
 * optional extra header bytes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace aocrecs2.Tests
{
    static class rec_file
    {
        // テスト用の記録ファイルを、analyzeHeader と analyzeBody が読む配置で書き出す
        // 地形は 8x8 で、(3,1) だけが地形 1、ほかは地形 0
        public static string write(string[] names, int[] teams, byte[] colors, int map_id = 9, byte[] extra = null, string version = "VER 9.4", params string[] chats)
        {
            Encoding sjis = Encoding.GetEncoding("Shift_JIS");
            MemoryStream hs = new MemoryStream();
            BinaryWriter w = new BinaryWriter(hs);
            w.Write(Encoding.ASCII.GetBytes(version));
            w.Write(new byte[5]);
            w.Write(0);
            w.Write(new byte[45]);
            w.Write((short)1);
            // The player count includes GAIA, so two names give 3.
            w.Write((byte)(names.Length + 1));
            w.Write(new byte[62]);
            w.Write(8);
            w.Write(8);
            w.Write(0);
            w.Write(new byte[2]);
            // Each of the 64 tiles takes two bytes. Index 1 * 8 + 3 = 11 is row 1, column 3, so
            // only the tile at x 3, y 1 gets terrain 1.
            for (int i = 0; i < 64; i++)
            {
                w.Write((byte)(i == 1 * 8 + 3 ? 1 : 0));
                w.Write((byte)0);
            }
            w.Write(new byte[128 + 128 + 15]);
            // Writes one record for GAIA at index 0 and one per name. Each carries a Shift_JIS
            // name, position 10, 20, a civ byte of i + 10 and a colour, so Bob at index 2 gets civ
            // 12.
            for (int i = 0; i <= names.Length; i++)
            {
                w.Write((byte)0);
                w.Write(sjis.GetBytes(i == 0 ? "GAIA" : names[i - 1]));
                w.Write(new byte[] { 0, 0x16, 0xc6, 0x00, 0x00, 0x00, 0x21 });
                w.Write(new byte[793]);
                w.Write(10f);
                w.Write(20f);
                w.Write(0);
                w.Write(new byte[5]);
                w.Write((byte)(i + 10));
                w.Write(new byte[3]);
                w.Write(i == 0 ? (byte)0 : colors[i - 1]);
            }
            w.Write(new byte[] { 0x9D, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0 });
            w.Write(map_id);
            w.Write(new byte[8]);
            // Nine lobby slots. Slot i from 1 to names.Length holds index i and the name with its
            // length. Every other slot writes 0 and an empty name, which reads back as an empty
            // slot.
            for (int i = 0; i < 9; i++)
            {
                byte[] name = (i > 0 && i <= names.Length) ? sjis.GetBytes(names[i - 1]) : new byte[0];
                w.Write(name.Length > 0 ? i : 0);
                w.Write(0);
                w.Write(name.Length);
                w.Write(name);
            }
            w.Write(new byte[] { 0x00, 0xe0, 0xab, 0x45, 0x9a, 0x99, 0x99, 0x99, 0x99, 0x99, 0xF9, 0x3F, 0 });
            w.Write(0);
            for (int i = 0; i < 8; i++)
            {
                // Teams are stored as team + 1, so team 0 (FFA) becomes 1, and slots beyond
                // teams.Length are also written as 1.
                w.Write((byte)(i < teams.Length ? teams[i] + 1 : 1));
            }
            w.Write(new byte[17 + 1 + 1 + 4]);
            // extra lands after the fixed trailer; the custom map test puts its map type line
            // here.
            w.Write(extra ?? new byte[0]);
            w.Write(new byte[64]);

            MemoryStream cs = new MemoryStream();
            // The DeflateStream must be disposed before cs.ToArray(), or the last compressed block
            // would not be flushed into cs.
            using (DeflateStream ds = new DeflateStream(cs, CompressionMode.Compress))
            {
                ds.Write(hs.ToArray(), 0, (int)hs.Length);
            }
            byte[] comp = cs.ToArray();

            string path = Path.GetTempFileName();
            using (BinaryWriter f = new BinaryWriter(File.Create(path)))
            {
                // The length prefix is the compressed size plus 8, counting the two 4-byte ints
                // that open the file.
                f.Write(8 + comp.Length);
                f.Write(0);
                f.Write(comp);
                f.Write(4);
                f.Write(500);
                f.Write(new byte[20]);
                // 同期 1 回目は 28 バイト多い形、合わせて 30 分
                f.Write(2);
                f.Write(60000);
                f.Write(0);
                f.Write(new byte[28 + 12]);
                // Together with the first sync, these 29 give 30 × 60000 = 1,800,000, which the
                // tests read back as 30 minutes.
                for (int i = 1; i < 30; i++)
                {
                    f.Write(2);
                    f.Write(60000);
                    f.Write(1);
                    f.Write(new byte[12]);
                }
                f.Write(1);
                f.Write(4);
                f.Write(new byte[8]);
                foreach (string chat in chats)
                {
                    // Each chat is Shift_JIS with a trailing zero, preceded by 4, -1 and its byte
                    // length including that zero.
                    byte[] text = sjis.GetBytes(chat + "\0");
                    f.Write(4);
                    f.Write(-1);
                    f.Write(text.Length);
                    f.Write(text);
                }
            }
            return path;
        }
    }
}
