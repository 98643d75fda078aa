/*
 * xUnit tests that drive Recgame and form_main on synthetic records built by rec_file. They cover
 * header parsing (version, map name, match format, duration and lobby slots), custom map names in
 * several encodings, and the terrain image. They also cover chat colouring, the SHA-1 helper,
 * rejection of unreadable files, and the form showing what it parsed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace aocrecs2.Tests
{
    public class recgame_tests
    {
        /// <summary>
        /// Two players on teams 1 and 2 with colours 2 and 7 on map 9. The middle chat line is a
        /// surrender notice that later tests expect to disappear.
        /// </summary>
        static string write1vs1()
        {
            return rec_file.write(new[] { "太郎", "Bob" }, new[] { 1, 2 }, new byte[] { 2, 7 }, 9, null, "VER 9.4",
                "@#1太郎: こんにちは", "@#2--太郎 は降伏しました--", "@#2Bob: glhf");
        }

        [Fact]
        public void start_opens_main_window()
        {
            string button = null;
            // Runs once the message loop is idle, so the form that Main started is open. Closing
            // that last open form lets Application.Run return.
            EventHandler idle = (s, e) =>
            {
                Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                button = form.Controls["button_open"].Text;
                form.Close();
            };
            Application.Idle += idle;
            // Calls Main through the assembly entry point, as a real launch would; the call blocks
            // until the idle handler closes the form.
            typeof(form_main).Assembly.EntryPoint.Invoke(null, null);
            Application.Idle -= idle;
            Assert.Equal("開く", button);
        }

        [Fact]
        public void reads_summary_of_1vs1()
        {
            Recgame rec = new Recgame();
            Assert.Equal(0, rec.readRecgame(write1vs1()));
            Assert.Equal("VER 9.4", rec.version);
            Assert.Equal("アラビア", rec.getMapName(rec.map_id));
            Assert.Equal("1vs1", rec.vs);
            Assert.Equal(TimeSpan.FromMinutes(30), rec.duration);
            // Slots 0 and 3 are empty, with no name and team 0. Teams written as 2 and 3 read back
            // as 1 and 2.
            Assert.Equal(new[] { "", "太郎", "Bob", "" }, new[] { rec.entry_player_name[0], rec.entry_player_name[1], rec.entry_player_name[2], rec.entry_player_name[3] });
            Assert.Equal(new[] { 0, 1, 2, 0 }, new[] { rec.entry_player_team[0], rec.entry_player_team[1], rec.entry_player_team[2], rec.entry_player_team[3] });
            player_data bob = rec.players[rec.entry_player_data[2]];
            Assert.Equal("Bob", bob.name);
            // 12 is the i + 10 civ byte rec_file writes for player index 2.
            Assert.Equal(12, bob.civ);
            Assert.Equal(7, bob.color);
            // The surrender notice between the two messages is expected to be left out.
            Assert.Equal(new[] { "@#1太郎: こんにちは", "@#2Bob: glhf" }, rec.chat_in_game);
        }

        [Theory]
        [InlineData("Shift_JIS", "マップの種類：", "黒い森")]
        [InlineData("us-ascii", "Map Type: ", "Black Forest")]
        [InlineData("us-ascii", "Tipo de mapa: ", "Selva Negra")]
        [InlineData("gb2312", "地图类型: ", "黑森林")]
        [InlineData("big5", "地圖類別: ", "黑森林")]
        [InlineData("ks_c_5601-1987", "지도 종류: ", "검은 숲")]
        [InlineData("us-ascii", "Kartentyp: ", "Schwarzwald")]
        public void custom_map_is_named_from_its_map_type_line(string encoding, string key, string name)
        {
            // The line is encoded in the given code page and passed as extra, so the name must be
            // found after each language's map type key for map id 44.
            byte[] line = Encoding.GetEncoding(encoding).GetBytes(key + name + "\n");
            Recgame rec = new Recgame();
            Assert.Equal(0, rec.readRecgame(rec_file.write(new[] { "A", "B" }, new[] { 1, 2 }, new byte[] { 0, 1 }, 44, line)));
            Assert.Equal(name, rec.getMapName(44));
        }

        [Fact]
        public void getMapName_scenario_custom_and_unknown()
        {
            Recgame rec = new Recgame();
            // Without a read, 44 and 48 give fixed labels and 49 gives an empty string. Setting
            // gametype 3 overrides the map id.
            Assert.Equal("カスタムマップ", rec.getMapName(44));
            Assert.Equal("ブラインドランダム", rec.getMapName(48));
            Assert.Equal("", rec.getMapName(49));
            rec.gametype = 3;
            Assert.Equal("シナリオ", rec.getMapName(9));
        }

        [Fact]
        public void vs_for_ffa_and_team_games()
        {
            string[] names = { "A", "B", "C", "D", "E", "F", "G", "H" };
            byte[] colors = { 0, 1, 2, 3, 4, 5, 6, 7 };
            Recgame ffa = new Recgame();
            // All teams 0 is expected to give FFA, and teams 1, 1, 2 to give 2vs1. Eight players
            // on two teams give 4vs4, and slot 8 must still resolve to the last player.
            ffa.readRecgame(rec_file.write(new[] { "A", "B", "C" }, new[] { 0, 0, 0 }, colors));
            Assert.Equal("FFA", ffa.vs);
            Recgame three = new Recgame();
            three.readRecgame(rec_file.write(new[] { "A", "B", "C" }, new[] { 1, 1, 2 }, colors));
            Assert.Equal("2vs1", three.vs);
            Recgame eight = new Recgame();
            eight.readRecgame(rec_file.write(names, new[] { 1, 1, 1, 1, 2, 2, 2, 2 }, colors));
            Assert.Equal("4vs4", eight.vs);
            Assert.Equal("H", eight.players[eight.entry_player_data[8]].name);
        }

        [Fact]
        public void map_img_is_drawn_from_terrain()
        {
            Recgame rec = new Recgame();
            rec.readRecgame(write1vs1());
            // One pixel per tile. Tile (3,1) holds terrain 1 and (1,3) holds terrain 0, so each
            // must show its own colour.
            Assert.Equal(new Size(8, 8), rec.map_img.Size);
            Assert.Equal(Color.FromArgb(0x30, 0x5D, 0xB6).ToArgb(), rec.map_img.GetPixel(3, 1).ToArgb());
            Assert.Equal(Color.FromArgb(0x33, 0x99, 0x27).ToArgb(), rec.map_img.GetPixel(1, 3).ToArgb());
        }

        [Fact]
        public void setChat_colours_each_line_by_its_player()
        {
            Recgame rec = new Recgame();
            rec.readRecgame(write1vs1());
            using (RichTextBox rtx = new RichTextBox())
            {
                // Creating the control first means the selection and colour queries below act on a
                // real window handle.
                rtx.CreateControl();
                rec.setChat(rtx);
                // The "@#n" prefix is stripped, each message ends with a newline, and the
                // surrender line is absent.
                Assert.Equal("太郎: こんにちは\nBob: glhf\n", rtx.Text);
                rtx.Select(0, 1);
                // The first line and Bob's line are each expected in the colour tied to their own
                // player.
                Assert.Equal(Color.FromArgb(0x00, 0xC0, 0x00).ToArgb(), rtx.SelectionColor.ToArgb());
                rtx.Select(rtx.Text.IndexOf("Bob"), 1);
                Assert.Equal(Color.FromArgb(0xFF, 0x80, 0x00).ToArgb(), rtx.SelectionColor.ToArgb());
            }
        }

        [Fact]
        public void getsha1_of_known_bytes()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            Recgame rec = new Recgame();
            rec.getsha1(path);
            // The known SHA-1 of "abc", written as lowercase hex with no separators.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", rec.file_hash);
        }

        [Fact]
        public void refuses_files_it_cannot_read()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "this is not a recorded game");
            string empty = Path.GetTempFileName();
            // Plain text, eight zero bytes, and an otherwise valid record marked VER 9.2 must each
            // return 1.
            File.WriteAllBytes(empty, new byte[8]);
            string old_version = rec_file.write(new[] { "A", "B" }, new[] { 1, 2 }, new byte[] { 0, 1 }, 9, null, "VER 9.2", "@#1A: hi");
            foreach (string path in new[] { text, empty, old_version })
            {
                Assert.Equal(1, new Recgame().readRecgame(path));
            }
        }

        [Fact]
        public void form_shows_what_it_opens()
        {
            string path = write1vs1();
            using (form_main form = new form_main())
            {
                form.Show();
                form.openRecgame(path);
                string info = form.Controls["label_info"].Text;
                Assert.Contains("ファイル名: " + Path.GetFileName(path), info);
                Assert.Contains("マップ: アラビア", info);
                Assert.Contains("対戦形式: 1vs1", info);
                Assert.Contains("時間: 00:30:00", info);
                ListView players = (ListView)form.Controls["listview_players"];
                // Items[1] is the second filled slot, Bob, shown as team 2, civ 12 and colour 7.
                Assert.Equal(new[] { "Bob", "2", "12", "7" }, new[] { players.Items[1].SubItems[0].Text, players.Items[1].SubItems[1].Text, players.Items[1].SubItems[2].Text, players.Items[1].SubItems[3].Text });
                Assert.NotNull(((PictureBox)form.Controls["picturebox_map"]).Image);
                Assert.Equal("太郎: こんにちは\nBob: glhf\n", form.Controls["richtextbox_chat"].Text);
            }
        }
    }
}
