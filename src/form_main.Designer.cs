namespace aocrecs2
{
    partial class form_main
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.button_open = new System.Windows.Forms.Button();
            this.label_info = new System.Windows.Forms.Label();
            this.listview_players = new System.Windows.Forms.ListView();
            this.columnheader_name = new System.Windows.Forms.ColumnHeader();
            this.columnheader_team = new System.Windows.Forms.ColumnHeader();
            this.columnheader_civ = new System.Windows.Forms.ColumnHeader();
            this.columnheader_color = new System.Windows.Forms.ColumnHeader();
            this.picturebox_map = new System.Windows.Forms.PictureBox();
            this.richtextbox_chat = new System.Windows.Forms.RichTextBox();
            this.openfiledialog_rec = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.picturebox_map)).BeginInit();
            this.SuspendLayout();
            // 
            // button_open
            // 
            this.button_open.Location = new System.Drawing.Point(12, 12);
            this.button_open.Name = "button_open";
            this.button_open.Size = new System.Drawing.Size(75, 23);
            this.button_open.TabIndex = 0;
            this.button_open.Text = "開く";
            this.button_open.UseVisualStyleBackColor = true;
            this.button_open.Click += new System.EventHandler(this.button_open_Click);
            // 
            // label_info
            // 
            this.label_info.Location = new System.Drawing.Point(12, 44);
            this.label_info.Name = "label_info";
            this.label_info.Size = new System.Drawing.Size(440, 100);
            this.label_info.TabIndex = 1;
            // 
            // listview_players
            // 
            this.listview_players.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnheader_name,
            this.columnheader_team,
            this.columnheader_civ,
            this.columnheader_color});
            this.listview_players.Location = new System.Drawing.Point(12, 150);
            this.listview_players.Name = "listview_players";
            this.listview_players.Size = new System.Drawing.Size(440, 180);
            this.listview_players.TabIndex = 2;
            this.listview_players.UseCompatibleStateImageBehavior = false;
            this.listview_players.View = System.Windows.Forms.View.Details;
            // 
            // columnheader_name
            // 
            this.columnheader_name.Text = "名前";
            this.columnheader_name.Width = 200;
            // 
            // columnheader_team
            // 
            this.columnheader_team.Text = "チーム";
            // 
            // columnheader_civ
            // 
            this.columnheader_civ.Text = "文明";
            // 
            // columnheader_color
            // 
            this.columnheader_color.Text = "色";
            // 
            // picturebox_map
            // 
            this.picturebox_map.Location = new System.Drawing.Point(464, 12);
            this.picturebox_map.Name = "picturebox_map";
            this.picturebox_map.Size = new System.Drawing.Size(318, 318);
            this.picturebox_map.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picturebox_map.TabIndex = 3;
            this.picturebox_map.TabStop = false;
            // 
            // richtextbox_chat
            // 
            this.richtextbox_chat.Location = new System.Drawing.Point(12, 342);
            this.richtextbox_chat.Name = "richtextbox_chat";
            this.richtextbox_chat.ReadOnly = true;
            this.richtextbox_chat.Size = new System.Drawing.Size(770, 208);
            this.richtextbox_chat.TabIndex = 4;
            this.richtextbox_chat.Text = "";
            // 
            // openfiledialog_rec
            // 
            this.openfiledialog_rec.Filter = "記録ファイル (*.mgx)|*.mgx|すべてのファイル (*.*)|*.*";
            // 
            // form_main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(794, 562);
            this.Controls.Add(this.richtextbox_chat);
            this.Controls.Add(this.picturebox_map);
            this.Controls.Add(this.listview_players);
            this.Controls.Add(this.label_info);
            this.Controls.Add(this.button_open);
            this.Name = "form_main";
            this.Text = "aocrecs2";
            ((System.ComponentModel.ISupportInitialize)(this.picturebox_map)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button_open;
        private System.Windows.Forms.Label label_info;
        private System.Windows.Forms.ListView listview_players;
        private System.Windows.Forms.ColumnHeader columnheader_name;
        private System.Windows.Forms.ColumnHeader columnheader_team;
        private System.Windows.Forms.ColumnHeader columnheader_civ;
        private System.Windows.Forms.ColumnHeader columnheader_color;
        private System.Windows.Forms.PictureBox picturebox_map;
        private System.Windows.Forms.RichTextBox richtextbox_chat;
        private System.Windows.Forms.OpenFileDialog openfiledialog_rec;
    }
}
