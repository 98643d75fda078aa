/*
 * Opens a recorded game file, decodes its compressed header and walks the uncompressed body that
 * follows it, filling the public fields of one Recgame instance. readRecgame reads a length
 * prefix, inflates the raw-deflate block that follows it and passes the bytes to analyzeHeader.
 * analyzeHeader moves a byte cursor through version, AI, map, player, team and game-type data and
 * draws the minimap. analyzeBody then reads the remaining command stream from the same reader to
 * sum elapsed time and collect in-game chat. getMapName and setChat only read fields set by that
 * analysis, so they are meaningful only after readRecgame has returned 0; getsha1 is independent
 * and fills file_hash.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System.Drawing;
using System.Windows.Forms;

namespace aocrecs2
{
    /// <summary>
    /// Holds the parsed state of one recording in public fields that are filled in place; only
    /// chat_in_game is cleared at the start of a load, so every other field keeps its earlier value
    /// until a later load overwrites it.
    /// </summary>
    class Recgame
    {
        public string file_name;
        public long file_size;
        public FileAttributes file_attr;
        /// <summary>
        /// Lowercase hexadecimal SHA-1 of the whole file, 40 characters long, written by getsha1.
        /// </summary>
        public string file_hash;
        /// <summary>
        /// Set to true together with map_load_flg, and only when header analysis returns 0 and no
        /// exception occurs.
        /// </summary>
        public bool rec_load_flg;
        public bool map_load_flg;
        public string version = "";
        public int ai_exist;
        public string map_name = "";
        public string vs = "";
        public byte num_player;
        public short rec_player;
        /// <summary>
        /// A value of 3 makes getMapName return the scenario label whatever the map id.
        /// </summary>
        public byte gametype;
        /// <summary>
        /// The value 44 triggers the search for a custom map name at the end of analyzeHeader.
        /// </summary>
        public int map_id;
        public List<string> chat_b4_game = new List<string>();
        public List<string> chat_in_game = new List<string>();
        /// <summary>
        /// Nine slots, filled only for entries whose entry_player_data value is nonzero.
        /// </summary>
        public string[] entry_player_name = { "", "", "", "", "", "", "", "", "" };
        /// <summary>
        /// Each value is used by setChat as an index into players, so a nonzero value must be below
        /// num_player.
        /// </summary>
        public int[] entry_player_data = new int[9];
        /// <summary>
        /// Only slots 1 to 8 are written, each holding the raw team byte minus one; slot 0 stays 0.
        /// </summary>
        public int[] entry_player_team = new int[9];
        /// <summary>
        /// Only indices below num_player get a player_data object; the others stay null.
        /// </summary>
        public player_data[] players = new player_data[9];
        /// <summary>
        /// One pixel per map tile, mapsize_x by mapsize_y, coloured from the terrain byte of each
        /// tile.
        /// </summary>
        public Bitmap map_img;
        public int mapsize_x;
        public int mapsize_y;
        /// <summary>
        /// Sum of the millisecond values from body command 2; assigned only when the body ends at
        /// the end of the stream.
        /// </summary>
        public TimeSpan duration;

        public Recgame()
        {
        }

        /// <summary>
        /// The parameter map_id hides the field of the same name, while gametype and map_name are
        /// read from the fields. Precedence is scenario first, then a found custom name, then the
        /// table, which has 49 entries so ids 0 to 48 are valid. For example, id 44 with an empty
        /// map_name falls through to the table entry at index 44, and id 9 gives the first named
        /// entry.
        /// </summary>
        public string getMapName(int map_id)
        {
            // マップIDからマップ名を取得
            string[] mapList ={
                        "","","",
                        "","","",
                        "","","",
                        "アラビア","列島","バルト海",
                        "深い森","沿岸","大陸",
                        "カルデラ湖","要塞","金鉱",
                        "高地","島々","地中海",
                        "移住","流域","チームごとの島",
                        "(ランダム)","スカンディナビア","モンゴリア",
                        "ユカタン","海辺の沼地","アリーナ",
                        "キングオブザヒル","オアシス",
                        "凍結湖","遊牧",
                        "","","","","","","","","","",
                        "カスタムマップ","","","","ブラインドランダム"
                    };

            // The scenario check comes first, so a scenario recording never shows a map name.
            if (gametype == 3)
            {
                return "シナリオ";
            }
            else if (map_id == 44 && map_name != "")
            {
                return map_name;
            }
            else if (map_id >= 0 && map_id <= 48)
            {
                // Blank table entries give an empty string, the same as an out-of-range id.
                return mapList[map_id];
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        /// The whole file is read into memory in one call, hashed, and each hash byte is appended
        /// as two hex digits. Closing the reader also closes the underlying FileStream.
        /// </summary>
        public void getsha1(string filename)
        {
            //SHA1でファイルハッシュを取得
            FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read);
            BinaryReader rd = new BinaryReader(fs);

            byte[] br = rd.ReadBytes((int)fs.Length);
            byte[] res;
            SHA1 sha1 = new SHA1Managed();
            res = sha1.ComputeHash(br); //ハッシュを計算

            StringBuilder sb = new StringBuilder();
            foreach (byte bt in res)
            {
                // "x2" pads to two lowercase digits, so 0x0A becomes "0a" and the result is always
                // twice the hash length.
                sb.Append(bt.ToString("x2"));                
            }
            this.file_hash = sb.ToString();

            rd.Close();
            
       }
        /// <summary>
        /// Returns 0 on success and 1 on any failure, including exceptions. The first Int32 is the
        /// file offset where the compressed header ends and the body begins; eight prefix bytes are
        /// already consumed, so the block read is rec_length - 8 bytes. For example, rec_length
        /// 1000 means bytes 8 to 999 are compressed and the body starts at offset 1000.
        /// </summary>
        public int readRecgame(string filename)
        {
            //記録ファイル読み込み
            FileStream fs = null;
            try
            {
            
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader rd = new BinaryReader(fs);

 
                int rec_length = rd.ReadInt32();
                // The second prefix Int32 is read so that the reader moves past it to the start of
                // the compressed block.
                int isDE = rd.ReadInt32();                
                byte[] buffer;

                // A zero or negative length is rejected before anything is allocated or inflated.
                if (rec_length <= 0)
                {
                    return 1;
                }

                // ZLIB部分読み込み
                buffer = readBlock(rd, rec_length - 8);
           
                //ストリームに展開して、zlib解凍
                MemoryStream ms = new MemoryStream();
           		// inflate takes a stream and seeks to the start itself, so the position left by
           		// Write does not matter.
           		ms.Write (buffer, 0, buffer.Length);
                byte[] dData = inflate(ms);
                ms.Close();
				ms.Dispose();

                //input解凍データ解析
                if (analyzeHeader(dData) == 1)
                {
                    // A version mismatch or a missing marker returns 1 here, before the body is
                    // read, and both load flags stay unchanged.
                    return 1;
                }
                // The body is read from the reader position right after the compressed block, so
                // readBlock must have consumed exactly rec_length - 8 bytes. The return value is
                // not checked, so a body that stops at an unrecognised command still counts as
                // loaded.
                analyzeBody(rd);

                rd.Close();
                map_load_flg = true;
                rec_load_flg = true;
                return 0;
            }
            catch (Exception)
            {
                // Out-of-range indexes from a malformed header, a missing file or a bad encoding
                // all end here as 1.
                return 1;
            }
            finally
            {
                //途中で戻っても記録ファイルを閉じる
                if (fs != null)
                {
                    // Runs on every path, including the early returns, so the file handle is
                    // released.
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Each chat string holds a player number as a single digit at index 2 and the text from
        /// index 3 on. That text is appended and coloured through the chain entry_player_data, then
        /// players, then color, then the eight-entry table below. pt tracks where each line starts
        /// in the box: the appended text is Length - 3 characters plus one newline, so pt advances
        /// by Length - 2; a 10-character string adds 7 characters plus a newline and moves pt by 8.
        /// </summary>
        public void setChat(RichTextBox rtx)
        {
            //プレイ中チャットを記録する
            Color[] teamcolor = { Color.FromArgb(0x00, 0x00, 0xC0), Color.FromArgb(0xE0, 0x00, 0x00), Color.FromArgb(0x00, 0xC0, 0x00), Color.FromArgb(0xC0, 0xC0, 0x00), Color.FromArgb(0x00, 0xC0, 0xC0), Color.FromArgb(0xC0, 0x00, 0x80), Color.FromArgb(0x80, 0x80, 0x80), Color.FromArgb(0xFF, 0x80, 0x00) };

            // Clearing first keeps pt, which starts at 0, in step with the actual text offsets.
            rtx.Clear();
            int pt = 0;
            int plrpt;
            foreach (string st in chat_in_game)
            {
                // int.Parse throws on a non-digit, and the digit must be below 9 to index
                // entry_player_data.
                plrpt = int.Parse(st.Substring(2, 1));
                rtx.AppendText(st.Substring(3));
                rtx.Select(pt, st.Length - 3);
                // The player's color byte must be below 8 to index teamcolor.
                rtx.SelectionColor = teamcolor[players[entry_player_data[plrpt]].color];
                rtx.AppendText("\n");
                pt += st.Length - 2;
            }
        }
        /// <summary>
        /// Inflater(true) expects raw deflate data without the zlib header and checksum. Each Read
        /// writes at pos into the space still left, so blockSize shrinks as pos grows, and the loop
        /// stops when Read returns 0. The whole 5,000,000-byte buffer is returned rather than a
        /// trimmed copy, so bytes after the decompressed data stay zero.
        /// </summary>
        private byte[] inflate(MemoryStream ms)
        {
            //zlibの解凍
            ms.Seek(0, SeekOrigin.Begin);

            Inflater inflater = new Inflater(true);

            // 第一引数は圧縮データを読み出すストリーム
            // 第二引数は解凍するInflaterクラスのオブジェクト
            InflaterInputStream iis = new InflaterInputStream(ms, inflater);

            byte[] buffer = new byte[5000000]; //5MB解凍用バッファ
            int pos = 0;
            int blockSize = buffer.Length;

            while (true)
            {
                int size = iis.Read(buffer, pos, blockSize);

                if (size <= 0)
                {
                    break;
                }

                pos += size;
                blockSize -= size;
            }

            return buffer;
        }
        /// <summary>
        /// Moves one cursor, pt, forward through the decompressed header, skipping fixed-size and
        /// length-prefixed regions and reading fields at known offsets. Returns 1 on a version
        /// mismatch or when a marker search fails, and 0 otherwise. colorlist has 42 entries
        /// indexed by a tile's terrain byte, and the last one is fully transparent; a larger byte
        /// throws, and readRecgame turns that into 1.
        /// </summary>
        private int analyzeHeader(byte[] hData)
        {
            //ヘッダー部分の解析
            int pt = 0;
            int subpt = 0;
            //色のリスト
            Color[] colorlist = {
                Color.FromArgb(0x33,0x99,0x27),Color.FromArgb(0x30,0x5D,0xB6),Color.FromArgb(0xE8,0xB4,0x78),Color.FromArgb(0xE4,0xA2,0x52),
                Color.FromArgb(0x54,0x92,0xB0),Color.FromArgb(0x33,0x99,0x27),Color.FromArgb(0xE4,0xA2,0x52),Color.FromArgb(0x82,0x88,0x4D),
                Color.FromArgb(0x82,0x88,0x4D),Color.FromArgb(0x33,0x99,0x27),Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0xE4,0xA2,0x52),
                Color.FromArgb(0x33,0x99,0x27),Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0xE8,0xB4,0x78),Color.FromArgb(0x30,0x5D,0xB6),
                Color.FromArgb(0x33,0x99,0x27),Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0x15,0x76,0x15),
                Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0x15,0x76,0x15),Color.FromArgb(0x00,0x4A,0xBB),Color.FromArgb(0x00,0x4A,0xBB),
                Color.FromArgb(0xE4,0xA2,0x52),Color.FromArgb(0xE4,0xA2,0x52),Color.FromArgb(0xFF,0xEC,0x49),Color.FromArgb(0xE4,0xA2,0x52),
                Color.FromArgb(0x30,0x5D,0xB6),Color.FromArgb(0x82,0x88,0x4D),Color.FromArgb(0x82,0x88,0x4D),Color.FromArgb(0x82,0x88,0x4D),
                Color.FromArgb(0xC8,0xD8,0xFF),Color.FromArgb(0xC8,0xD8,0xFF),Color.FromArgb(0xC8,0xD8,0xFF),Color.FromArgb(0x98,0xC0,0xF0),
                Color.FromArgb(0xC8,0xD8,0xFF),Color.FromArgb(0x98,0xC0,0xF0),Color.FromArgb(0xC8,0xD8,0xFF),Color.FromArgb(0xC8,0xD8,0xFF),
                Color.FromArgb(0xE4,0xA2,0x52),Color.FromArgb(0x00,0x00,0x00,0x00)
            };

            // Seven ASCII characters are compared exactly, and the cursor then moves 8, past one
            // extra byte after the text.
            this.version = Encoding.ASCII.GetString(hData, pt, 7);            
            pt += 8;
            if (this.version != "VER 9.4")
            {
                return 1;
            }

            pt += 4;
            // Only the low byte of a 4-byte field is read; a value of exactly 1 means an AI block
            // follows and must be skipped.
            this.ai_exist = hData[pt];
            pt += 4;
            if (this.ai_exist == 1)
            {
                pt += 2;
                short num_ai_files = BitConverter.ToInt16(hData, pt);
                pt += 2;
                pt += 4;
                // Each AI file is length-prefixed; a file_size of 1200 moves the cursor 1204
                // bytes.
                for (int i = 0; i < num_ai_files; i++)
                {
                    int file_size = BitConverter.ToInt32(hData, pt);
                    pt += 4;
                    pt += file_size;
                }
                pt += 6;
                // Eight fixed records follow, each sized by its own variable count times 400
                // bytes.
                for (int i = 0; i < 8; i++)
                {
                    pt += 10;
                    short ai_variables = BitConverter.ToInt16(hData, pt);
                    pt += 2;
                    pt += 4;
                    pt += 400 * ai_variables;
                }
                pt += 5544;
            }

            pt += 45;
            // num_player is a single byte; the team logic below compares num_player - 1, so this
            // count includes one entry beyond the players it labels.
            this.rec_player = BitConverter.ToInt16(hData, pt);
            pt += 2;
            this.num_player = hData[pt];
            pt += 1;
            pt += 62;
            // These dimensions size the minimap and the tile grids skipped below; a non-positive
            // value makes the Bitmap constructor throw.
            this.mapsize_x = BitConverter.ToInt32(hData, pt);
            pt += 4;
            this.mapsize_y = BitConverter.ToInt32(hData, pt);
            pt += 4;
            int informations = BitConverter.ToInt32(hData, pt);
            pt += 4;
            // Each pass skips a fixed block, a one-byte-per-tile grid and a length-prefixed array
            // of 4-byte values; on a 120 by 120 map with tmplen 3, one pass moves 1275 + 14400 + 4
            // + 12 + 4 = 15695 bytes.
            for (int i = 0; i < informations; i++)
            {
                pt += 1275;
                pt += this.mapsize_x * this.mapsize_y;
                int tmplen = BitConverter.ToInt32(hData, pt);
                pt += 4;
                pt += 4 * tmplen;
                pt += 4;
            }

            pt += 2;

            this.map_img = new Bitmap(mapsize_x, mapsize_y);
            for (int y = 0; y < mapsize_y; y++)
            {
                for (int x = 0; x < mapsize_x; x++)
                {

                    // Tiles take two bytes each, and the first byte of a pair is the terrain
                    // index; on a 120 by 120 map, tile (x 3, y 1) is read at pt + 240 + 6.
                    Color tmpcol = colorlist[hData[pt + (y * mapsize_y * 2) + x * 2]];
                    this.map_img.SetPixel(x, y, tmpcol);
                }
            }

            // Skips the tile grid just drawn, a fixed 128 bytes, a second grid of the same size
            // and 15 more bytes.
            pt += this.mapsize_x * this.mapsize_y * 2;
            pt += 128;
            pt += this.mapsize_x * this.mapsize_y * 2;
            pt += 15;

            // プレイヤー名取得
            byte[] keyData = { 0x16, 0xc6, 0x00, 0x00, 0x00, 0x21 };
            // Each player record is found by a forward search from the current cursor, so the
            // records must appear in order. The name is the bytes before the marker back to a zero
            // byte, leaving out the byte just before the marker: for bytes 00 'A' 'B' 'C' 00
            // followed by the marker, j reaches 4 and the name is "ABC". If no zero byte appears
            // within 255 bytes, the name is left unset.
            for (int i = 0; i < this.num_player; i++)
            {
                players[i] = new player_data();
                pt = seekData(pt, hData, keyData);
                if (pt == -1)
                {
                    return 1;
                }
                for (int j = 1; j < 256; j++)
                {
                    if (hData[pt - 1 - j] == 0)
                    {
                        players[i].name = Encoding.GetEncoding("Shift_JIS").GetString(hData, pt - j, j - 1);
                        break;
                    }
                }
                pt += 6;
                pt += 792;

                pt += 1;

                players[i].pos_x = BitConverter.ToSingle(hData, pt);
                pt += 4;
                players[i].pos_y = BitConverter.ToSingle(hData, pt);
                pt += 4;
                int unit_num = BitConverter.ToInt32(hData, pt);
                // Clamping a negative count to 0 keeps the 8-byte-per-unit skip from moving the
                // cursor backwards.
                if (unit_num < 0)
                {
                    unit_num = 0;
                }
                pt += 4;
                pt += unit_num * 8;
                pt += 5;
                players[i].civ = hData[pt];
                pt += 1;
                pt += 3;
                // This byte later indexes setChat's eight-entry colour table.
                players[i].color = hData[pt];
                pt += 1;
            }
            // The position after the last player record is kept as the starting point for the
            // custom map name searches.
            subpt = pt;
            // ゲームスタートフラグ探し
            byte[] keyData2 = { 0x00, 0xe0, 0xab, 0x45, 0x9a, 0x99, 0x99, 0x99, 0x99, 0x99, 0xF9, 0x3F };

            // After the game-start marker is found, the cursor moves past its 12 bytes and the
            // later sections are read from there.
            pt = seekData(pt, hData, keyData2);
            if (pt == -1)
            {
                return 1;
            }

            pt += 12;

            //gaiaプレイヤー数
            byte[] keyData3 = { 0x9D, 0xFF, 0xFF, 0xFF };
            // A separate cursor searches backward for the entry table, so pt stays just after the
            // start marker; reverseSeekData returns -1 if the search reaches offset 0.
            int entrypt = reverseSeekData(pt, hData, keyData3);
            if (entrypt == -1)
            {
                return 1;
            }

            entrypt += 4;
            entrypt += 8; //ここ意味不明

            this.map_id = BitConverter.ToInt32(hData, entrypt);
            entrypt += 4;

            entrypt += 8;
            // Each of the nine entries is a 4-byte value, 4 skipped bytes and a length-prefixed
            // name. The cursor always skips the name even when it is not decoded, so a tmp_len of
            // 6 makes the entry 18 bytes long.
            for (int i = 0; i < 9; i++)
            {
                this.entry_player_data[i] = BitConverter.ToInt32(hData, entrypt);
                entrypt += 4;
                entrypt += 4;
                int tmp_len = BitConverter.ToInt32(hData, entrypt);
                entrypt += 4;
                if (this.entry_player_data[i] != 0)
                {
                    this.entry_player_name[i] = Encoding.GetEncoding("Shift_JIS").GetString(hData, entrypt, tmp_len);
                } 
                entrypt += tmp_len;
            }

            pt += 1;
            // Each of the chatlen outer entries is 18 fixed bytes, two length-prefixed fields,
            // stlen1 sub-entries and stlen3 records of 72 bytes, followed by trailing 4-byte
            // arrays. For example, one sub-entry with stlen2 -1 and two empty fields takes 24 + 4
            // + 72 + 4 + 4 = 108 bytes.
            int chatlen = BitConverter.ToInt32(hData, pt);
            pt += 4;
            for (int i = 0; i < chatlen; i++)
            {
                pt += 18;
                int tmp_len = BitConverter.ToInt32(hData, pt);
                pt += 4;
                pt += tmp_len;
                tmp_len = BitConverter.ToInt32(hData, pt);
                pt += 4;
                pt += tmp_len;

                int stlen1 = BitConverter.ToInt32(hData, pt);
                pt += 4;
                for (int j = 0; j < stlen1; j++)
                {
                    pt += 24;
                    int stlen2 = BitConverter.ToInt32(hData, pt);
                    // A count of -1 is treated as 0 so that the 4 * stlen2 skip cannot go
                    // backwards.
                    if (stlen2 == -1)
                    {
                        stlen2 = 0;
                    }
                    pt += 4;
                    pt += 72;
                    tmp_len = BitConverter.ToInt32(hData, pt);
                    pt += 4;
                    pt += tmp_len;
                    tmp_len = BitConverter.ToInt32(hData, pt);
                    pt += 4;
                    pt += tmp_len;
                    pt += 4 * stlen2;
                }
                pt += 4 * stlen1;

                int stlen3 = BitConverter.ToInt32(hData, pt);
                pt += 4;
                for (int j = 0; j < stlen3; j++)
                {
                    pt += 72;
                }
                pt += 4 * stlen3;

            }

            pt += 4 * chatlen;


            for (int i = 1; i < 9; i++)
            {
                // The raw byte minus one is stored, so a raw 1 becomes team 0, which the FFA test
                // below treats as no team.
                this.entry_player_team[i] = hData[pt] - 1;
                pt++;
            }


            //Vs判断
            if (this.num_player - 1 == 2)
            {
                // This check comes before the FFA test, so a game with num_player 3 is always
                // labelled 1vs1.
                this.vs = "1vs1";
            }
            else if (this.entry_player_team[1] == 0 && this.entry_player_team[2] == 0 && this.entry_player_team[3] == 0 &&
                this.entry_player_team[4] == 0 && this.entry_player_team[5] == 0 && this.entry_player_team[6] == 0 &&
                this.entry_player_team[7] == 0 && this.entry_player_team[8] == 0)
            {
                // This label applies when slots 1 to 8 all hold 0. Otherwise the label comes from
                // the count: num_player 5 gives 4 and "2vs2". A count outside 2 to 8 leaves vs
                // unchanged.
                this.vs = "FFA";
            }
            else if (this.num_player - 1 == 3)
            {
                this.vs = "2vs1";
            }
            else if (this.num_player - 1 == 4)
            {
                this.vs = "2vs2";
            }
            else if (this.num_player - 1 == 5)
            {
                this.vs = "3vs2";
            }
            else if (this.num_player - 1 == 6)
            {
                this.vs = "3vs3";
            }
            else if (this.num_player - 1 == 7)
            {
                this.vs = "4vs3";
            }
            else if (this.num_player - 1 == 8)
            {
                this.vs = "4vs4";
            }

            pt += 17;
            // Read after a 17-byte skip; the value 3 later makes getMapName report a scenario.
            this.gametype = hData[pt];
            pt += 1;
            pt += 1;
            int file_num = BitConverter.ToInt32(hData, pt);
            pt += 4;
            for (int i = 0; i < file_num; i++)
            {
                int length = BitConverter.ToInt32(hData, pt);
                pt += 4;
                pt += length;
            }

            // For a custom map, a map-type label is searched from subpt in several languages, each
            // encoded with the same code page used to decode the result so the bytes match, and
            // the first hit wins. The name starts 2 bytes after the label and ends before the
            // first byte 10 within 256 bytes; label, two bytes, then "Foo" and a newline gives
            // "Foo".
            if (map_id == 44)
            {
                // カスタムマップ名
                byte[] key_ja = Encoding.GetEncoding("Shift_JIS").GetBytes("マップの種類");
                // A failed search leaves pt at -1, and because every later search restarts from
                // subpt, the -1 does no harm.
                pt = seekData(subpt, hData, key_ja);
                if (pt > -1)
                {
                    pt += key_ja.Length;
                    pt += 2;
                    for (int i = 0; i < 256; i++)
                    {
                        if (hData[pt + i] == 10)
                        {
                            this.map_name = Encoding.GetEncoding("Shift_JIS").GetString(hData, pt, i);
                            break;
                        }
                    }
                }
                // Each fallback label is tried only while no name has been found.
                if (this.map_name == "")
                {
                    byte[] key_en = Encoding.ASCII.GetBytes("Map Type");
                    pt = seekData(subpt, hData, key_en);
                    if (pt > -1)
                    {
                        pt += key_en.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.ASCII.GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }
                if (this.map_name == "")
                {
                    byte[] key_es = Encoding.ASCII.GetBytes("Tipo de mapa");
                    pt = seekData(subpt, hData, key_es);
                    if (pt > -1)
                    {
                        pt += key_es.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.ASCII.GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }

                if (this.map_name == "")
                {
                    byte[] key_zh_cn = Encoding.GetEncoding("gb2312").GetBytes("地图类型");
                    pt = seekData(subpt, hData, key_zh_cn);
                    if (pt > -1)
                    {
                        pt += key_zh_cn.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.GetEncoding("gb2312").GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }
                if (this.map_name == "")
                {
                    byte[] key_zh_tw = Encoding.GetEncoding("big5").GetBytes("地圖類別");
                    pt = seekData(subpt, hData, key_zh_tw);
                    if (pt > -1)
                    {
                        pt += key_zh_tw.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.GetEncoding("big5").GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }
                if (this.map_name == "")
                {
                    byte[] key_ko = Encoding.GetEncoding("ks_c_5601-1987").GetBytes("지도 종류");
                    pt = seekData(subpt, hData, key_ko);
                    if (pt > -1)
                    {
                        pt += key_ko.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.GetEncoding("ks_c_5601-1987").GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }
                if (this.map_name == "")
                {
                    byte[] key_de = Encoding.ASCII.GetBytes("Kartentyp");
                    pt = seekData(subpt, hData, key_de);
                    if (pt > -1)
                    {
                        pt += key_de.Length;
                        pt += 2;
                        for (int i = 0; i < 256; i++)
                        {
                            if (hData[pt + i] == 10)
                            {
                                this.map_name = Encoding.ASCII.GetString(hData, pt, i);
                                break;
                            }
                        }
                    }
                }
            }
            
            // Returns 0 even if no custom name was found; getMapName then falls back to its table
            // entry for 44.
            return 0;
        }
        /// <summary>
        /// Scans forward one byte at a time from pt and returns the first offset where the key
        /// matches, or -1. With 100 data bytes and a 6-byte key, the loop stops at offset 94, and
        /// reaching that offset gives -1.
        /// </summary>
        private static int seekData(int pt, byte[] data, byte[] keyData)
        {
            do
            {
                if (matchData(pt, data, keyData))
                {
                    break;
                }
                pt += 1;
            } while (pt < data.Length - keyData.Length);
            if (pt == data.Length - keyData.Length)
            {
                pt = -1;
            }
            return pt;
        }
        /// <summary>
        /// Scans backward from pt and returns the first offset where the key matches; reaching
        /// offset 0 returns -1, so a match at offset 0 is never reported.
        /// </summary>
        private static int reverseSeekData(int pt, byte[] data, byte[] keyData)
        {

            do
            {
                if (matchData(pt, data, keyData))
                {
                    break;
                }
                pt -= 1;
            } while (pt > 0);
            if (pt == 0)
            {
                pt = -1;
            }
            return pt;
        }
        /// <summary>
        /// True only if every key byte matches in order. The loop stops at the first mismatch or at
        /// the end of the data, so a key that runs past the end never matches, while an empty key
        /// always matches.
        /// </summary>
        private static bool matchData(int pt, byte[] data, byte[] keyData)
        {
            int counter = 0;
            bool flg = false;

            for (int i = 0; i < keyData.Length; i++)
            {
                if ((pt + i) < data.Length) {
                    if (keyData[i] == data[pt + i])
                    {
                        counter++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
                
            }
            if (counter == keyData.Length)
            {
                flg = true;
            }
            return flg;
        }
        /// <summary>
        /// Reads 4-byte command codes until PeekChar reports the end of the stream. Command 1 skips
        /// a length-prefixed block plus 4 bytes. Command 2 adds elapsed milliseconds. Command 4
        /// carries chat when its subtype is -1 and is skipped when its subtype is 500. Any other
        /// chat subtype returns 0 and any other command returns 1; both return before duration is
        /// assigned.
        /// </summary>
        private int analyzeBody(BinaryReader br)
        {
            int length;
            int duration_num = 0;
            this.chat_in_game.Clear();
            while (br.PeekChar() > -1)
            {
                int command = br.ReadInt32();
                switch (command)
                {
                    case 0x01:
                        length = br.ReadInt32();
                        readBlock(br, length);
                        br.ReadBytes(4);
                        break;
                    case 0x02:
                        // Elapsed times accumulate in milliseconds, so steps of 100, 100 and 200
                        // give 400 and a duration of 0.4 seconds.
                        duration_num += br.ReadInt32();
                        int temp = br.ReadInt32();
                        // A second value of 0 means 28 extra bytes come before the common 12.
                        if (temp == 0)
                        {
                            br.ReadBytes(28);
                        }
                        br.ReadBytes(12);
                        break;
                    case 0x04: // Player Chat
                        temp = br.ReadInt32();
                        if (temp == -1)
                        {
                            int tmplen = br.ReadInt32();
                            Encoding enc = Encoding.GetEncoding("Shift_JIS");
                            // The message is decoded as Shift_JIS and NUL characters are removed
                            // before the checks that follow.
                            string tmp = enc.GetString(readBlock(br, tmplen)).Replace("\0", "");
                            // Messages with "--" at positions 3 and 4 that also end in "--" are
                            // dropped. Substring throws on a message shorter than 5 characters,
                            // and readRecgame turns that into 1.
                            if (!(tmp.Substring(3, 2) == "--" && tmp.EndsWith("--")))
                            {
                                chat_in_game.Add(tmp);
                            }
                        }
                        else if (temp == 500)
                        {
                            br.ReadBytes(20);
                        }
                        else
                        {
                            // Unknown Chat Type 
                            return 0;
                        }
                        break;

                    default:
                        return 1;
                }

            }
            // The five-argument TimeSpan constructor takes the total as milliseconds.
            this.duration = new TimeSpan(0, 0, 0, 0, duration_num);
            return 0;
        }
        /// <summary>
        /// Clamps the requested count to the bytes left in the stream, so a length beyond the end
        /// returns fewer bytes instead of allocating the full size; a negative count makes
        /// ReadBytes throw.
        /// </summary>
        private static byte[] readBlock(BinaryReader br, int count)
        {
            // ファイルの残りより多くは確保しない
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            return br.ReadBytes(count > remaining ? (int)remaining : count);
        }
    }
}
