/*
 * Main window logic. The open button asks for a record file, and openRecgame has Recgame parse it
 * and hash it. It then fills the info label, the player list, the map picture and the chat box
 * from Recgame's fields. If the read fails, an error box is shown and the controls keep what they
 * held before.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace aocrecs2
{
    public partial class form_main : Form
    {
        public form_main()
        {
            InitializeComponent();
        }

        private void button_open_Click(object sender, EventArgs e)
        {
            if (openfiledialog_rec.ShowDialog() == DialogResult.OK)
            {
                openRecgame(openfiledialog_rec.FileName);
            }
        }

        internal void openRecgame(string filename)
        {
            //記録ファイルを読み込んで表示する
            Recgame rec = new Recgame();
            // readRecgame returns 1 for a file it cannot read; the tests expect 0 on success.
            if (rec.readRecgame(filename) == 1)
            {
                MessageBox.Show("記録ファイルを読み込めませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The name and hash are only set after a successful read, so a rejected file is never
            // hashed.
            rec.file_name = Path.GetFileName(filename);
            rec.getsha1(filename);

            label_info.Text = "ファイル名: " + rec.file_name + "\n"
                + "SHA1: " + rec.file_hash + "\n"
                + "バージョン: " + rec.version + "\n"
                + "マップ: " + rec.getMapName(rec.map_id) + "\n"
                + "対戦形式: " + rec.vs + "\n"
                + "時間: " + rec.duration.ToString(@"hh\:mm\:ss");

            //ロビーの各枠のプレイヤー
            listview_players.Items.Clear();
            // Slots 1 to 8 are lobby positions and slot 0 is skipped. An entry_player_data value
            // of 0 marks an empty slot; any other value indexes rec.players.
            for (int i = 1; i < 9; i++)
            {
                if (rec.entry_player_data[i] != 0)
                {
                    player_data plr = rec.players[rec.entry_player_data[i]];
                    listview_players.Items.Add(new ListViewItem(new string[] {
                        rec.entry_player_name[i], rec.entry_player_team[i].ToString(), plr.civ.ToString(), plr.color.ToString() }));
                }
            }

            picturebox_map.Image = rec.map_img;
            rec.setChat(richtextbox_chat);
        }
    }
}
