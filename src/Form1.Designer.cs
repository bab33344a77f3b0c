namespace eddyRemoApp1
{
    partial class Form1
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
            this.components = new System.ComponentModel.Container();
            this.label_port = new System.Windows.Forms.Label();
            this.comboBox_port = new System.Windows.Forms.ComboBox();
            this.button_connect = new System.Windows.Forms.Button();
            this.button_disconnect = new System.Windows.Forms.Button();
            this.label_connect = new System.Windows.Forms.Label();
            this.button_logget = new System.Windows.Forms.Button();
            this.groupBox_setting = new System.Windows.Forms.GroupBox();
            this.label_serno = new System.Windows.Forms.Label();
            this.textBox_serno = new System.Windows.Forms.TextBox();
            this.label_pin = new System.Windows.Forms.Label();
            this.textBox_pin = new System.Windows.Forms.TextBox();
            this.label_mac = new System.Windows.Forms.Label();
            this.textBox_mac = new System.Windows.Forms.TextBox();
            this.button_setting_read = new System.Windows.Forms.Button();
            this.button_setting_write = new System.Windows.Forms.Button();
            this.groupBox_setup = new System.Windows.Forms.GroupBox();
            this.dataGridView_setup = new System.Windows.Forms.DataGridView();
            this.Column_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_comment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_unit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button_setup_read = new System.Windows.Forms.Button();
            this.button_setup_write = new System.Windows.Forms.Button();
            this.textBox_filename = new System.Windows.Forms.TextBox();
            this.button_file_save = new System.Windows.Forms.Button();
            this.button_file_load = new System.Windows.Forms.Button();
            this.label_status = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox_setting.SuspendLayout();
            this.groupBox_setup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_setup)).BeginInit();
            this.SuspendLayout();
            // 
            // label_port
            // 
            this.label_port.AutoSize = true;
            this.label_port.Location = new System.Drawing.Point(12, 15);
            this.label_port.Name = "label_port";
            this.label_port.Size = new System.Drawing.Size(35, 12);
            this.label_port.TabIndex = 0;
            this.label_port.Text = "ポート";
            // 
            // comboBox_port
            // 
            this.comboBox_port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_port.FormattingEnabled = true;
            this.comboBox_port.Location = new System.Drawing.Point(60, 12);
            this.comboBox_port.Name = "comboBox_port";
            this.comboBox_port.Size = new System.Drawing.Size(100, 20);
            this.comboBox_port.TabIndex = 1;
            this.comboBox_port.DropDown += new System.EventHandler(this.comboBox_port_DropDown);
            // 
            // button_connect
            // 
            this.button_connect.Location = new System.Drawing.Point(170, 10);
            this.button_connect.Name = "button_connect";
            this.button_connect.Size = new System.Drawing.Size(75, 23);
            this.button_connect.TabIndex = 2;
            this.button_connect.Text = "接続";
            this.button_connect.UseVisualStyleBackColor = true;
            this.button_connect.Click += new System.EventHandler(this.button_connect_Click);
            // 
            // button_disconnect
            // 
            this.button_disconnect.Enabled = false;
            this.button_disconnect.Location = new System.Drawing.Point(251, 10);
            this.button_disconnect.Name = "button_disconnect";
            this.button_disconnect.Size = new System.Drawing.Size(75, 23);
            this.button_disconnect.TabIndex = 3;
            this.button_disconnect.Text = "切断";
            this.button_disconnect.UseVisualStyleBackColor = true;
            this.button_disconnect.Click += new System.EventHandler(this.button_disconnect_Click);
            // 
            // label_connect
            // 
            this.label_connect.AutoSize = true;
            this.label_connect.Location = new System.Drawing.Point(340, 15);
            this.label_connect.Name = "label_connect";
            this.label_connect.Size = new System.Drawing.Size(41, 12);
            this.label_connect.TabIndex = 4;
            this.label_connect.Text = "未接続";
            // 
            // button_logget
            // 
            this.button_logget.Enabled = false;
            this.button_logget.Location = new System.Drawing.Point(12, 45);
            this.button_logget.Name = "button_logget";
            this.button_logget.Size = new System.Drawing.Size(100, 23);
            this.button_logget.TabIndex = 5;
            this.button_logget.Text = "ログ取得";
            this.button_logget.UseVisualStyleBackColor = true;
            this.button_logget.Click += new System.EventHandler(this.button_logget_Click);
            // 
            // groupBox_setting
            // 
            this.groupBox_setting.Controls.Add(this.label_serno);
            this.groupBox_setting.Controls.Add(this.textBox_serno);
            this.groupBox_setting.Controls.Add(this.label_pin);
            this.groupBox_setting.Controls.Add(this.textBox_pin);
            this.groupBox_setting.Controls.Add(this.label_mac);
            this.groupBox_setting.Controls.Add(this.textBox_mac);
            this.groupBox_setting.Controls.Add(this.button_setting_read);
            this.groupBox_setting.Controls.Add(this.button_setting_write);
            this.groupBox_setting.Location = new System.Drawing.Point(12, 80);
            this.groupBox_setting.Name = "groupBox_setting";
            this.groupBox_setting.Size = new System.Drawing.Size(360, 110);
            this.groupBox_setting.TabIndex = 6;
            this.groupBox_setting.TabStop = false;
            this.groupBox_setting.Text = "通信設定";
            // 
            // label_serno
            // 
            this.label_serno.AutoSize = true;
            this.label_serno.Location = new System.Drawing.Point(10, 22);
            this.label_serno.Name = "label_serno";
            this.label_serno.Size = new System.Drawing.Size(53, 12);
            this.label_serno.TabIndex = 0;
            this.label_serno.Text = "製造番号";
            // 
            // textBox_serno
            // 
            this.textBox_serno.Location = new System.Drawing.Point(90, 19);
            this.textBox_serno.Name = "textBox_serno";
            this.textBox_serno.Size = new System.Drawing.Size(150, 19);
            this.textBox_serno.TabIndex = 1;
            // 
            // label_pin
            // 
            this.label_pin.AutoSize = true;
            this.label_pin.Location = new System.Drawing.Point(10, 50);
            this.label_pin.Name = "label_pin";
            this.label_pin.Size = new System.Drawing.Size(55, 12);
            this.label_pin.TabIndex = 2;
            this.label_pin.Text = "PINコード";
            // 
            // textBox_pin
            // 
            this.textBox_pin.Location = new System.Drawing.Point(90, 47);
            this.textBox_pin.Name = "textBox_pin";
            this.textBox_pin.Size = new System.Drawing.Size(150, 19);
            this.textBox_pin.TabIndex = 3;
            // 
            // label_mac
            // 
            this.label_mac.AutoSize = true;
            this.label_mac.Location = new System.Drawing.Point(10, 78);
            this.label_mac.Name = "label_mac";
            this.label_mac.Size = new System.Drawing.Size(71, 12);
            this.label_mac.TabIndex = 4;
            this.label_mac.Text = "MACアドレス";
            // 
            // textBox_mac
            // 
            this.textBox_mac.Location = new System.Drawing.Point(90, 75);
            this.textBox_mac.Name = "textBox_mac";
            this.textBox_mac.Size = new System.Drawing.Size(150, 19);
            this.textBox_mac.TabIndex = 5;
            // 
            // button_setting_read
            // 
            this.button_setting_read.Enabled = false;
            this.button_setting_read.Location = new System.Drawing.Point(260, 17);
            this.button_setting_read.Name = "button_setting_read";
            this.button_setting_read.Size = new System.Drawing.Size(75, 23);
            this.button_setting_read.TabIndex = 6;
            this.button_setting_read.Text = "読込";
            this.button_setting_read.UseVisualStyleBackColor = true;
            this.button_setting_read.Click += new System.EventHandler(this.button_setting_read_Click);
            // 
            // button_setting_write
            // 
            this.button_setting_write.Enabled = false;
            this.button_setting_write.Location = new System.Drawing.Point(260, 45);
            this.button_setting_write.Name = "button_setting_write";
            this.button_setting_write.Size = new System.Drawing.Size(75, 23);
            this.button_setting_write.TabIndex = 7;
            this.button_setting_write.Text = "書込";
            this.button_setting_write.UseVisualStyleBackColor = true;
            this.button_setting_write.Click += new System.EventHandler(this.button_setting_write_Click);
            // 
            // groupBox_setup
            // 
            this.groupBox_setup.Controls.Add(this.dataGridView_setup);
            this.groupBox_setup.Controls.Add(this.button_setup_read);
            this.groupBox_setup.Controls.Add(this.button_setup_write);
            this.groupBox_setup.Controls.Add(this.textBox_filename);
            this.groupBox_setup.Controls.Add(this.button_file_save);
            this.groupBox_setup.Controls.Add(this.button_file_load);
            this.groupBox_setup.Location = new System.Drawing.Point(12, 200);
            this.groupBox_setup.Name = "groupBox_setup";
            this.groupBox_setup.Size = new System.Drawing.Size(740, 400);
            this.groupBox_setup.TabIndex = 7;
            this.groupBox_setup.TabStop = false;
            this.groupBox_setup.Text = "設定パラメータ";
            this.groupBox_setup.Visible = false;
            // 
            // dataGridView_setup
            // 
            this.dataGridView_setup.AllowUserToAddRows = false;
            this.dataGridView_setup.AllowUserToDeleteRows = false;
            this.dataGridView_setup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_setup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_name,
            this.Column_comment,
            this.Column_value,
            this.Column_unit});
            this.dataGridView_setup.Location = new System.Drawing.Point(10, 20);
            this.dataGridView_setup.Name = "dataGridView_setup";
            this.dataGridView_setup.RowHeadersVisible = false;
            this.dataGridView_setup.RowTemplate.Height = 21;
            this.dataGridView_setup.Size = new System.Drawing.Size(720, 330);
            this.dataGridView_setup.TabIndex = 0;
            // 
            // Column_name
            // 
            this.Column_name.HeaderText = "名称";
            this.Column_name.Name = "Column_name";
            this.Column_name.ReadOnly = true;
            this.Column_name.Width = 160;
            // 
            // Column_comment
            // 
            this.Column_comment.HeaderText = "説明";
            this.Column_comment.Name = "Column_comment";
            this.Column_comment.ReadOnly = true;
            this.Column_comment.Width = 260;
            // 
            // Column_value
            // 
            this.Column_value.HeaderText = "設定値";
            this.Column_value.Name = "Column_value";
            this.Column_value.Width = 150;
            // 
            // Column_unit
            // 
            this.Column_unit.HeaderText = "単位";
            this.Column_unit.Name = "Column_unit";
            this.Column_unit.ReadOnly = true;
            this.Column_unit.Width = 120;
            // 
            // button_setup_read
            // 
            this.button_setup_read.Enabled = false;
            this.button_setup_read.Location = new System.Drawing.Point(10, 362);
            this.button_setup_read.Name = "button_setup_read";
            this.button_setup_read.Size = new System.Drawing.Size(85, 23);
            this.button_setup_read.TabIndex = 1;
            this.button_setup_read.Text = "本体読込";
            this.button_setup_read.UseVisualStyleBackColor = true;
            this.button_setup_read.Click += new System.EventHandler(this.button_setup_read_Click);
            // 
            // button_setup_write
            // 
            this.button_setup_write.Enabled = false;
            this.button_setup_write.Location = new System.Drawing.Point(101, 362);
            this.button_setup_write.Name = "button_setup_write";
            this.button_setup_write.Size = new System.Drawing.Size(85, 23);
            this.button_setup_write.TabIndex = 2;
            this.button_setup_write.Text = "本体書込";
            this.button_setup_write.UseVisualStyleBackColor = true;
            this.button_setup_write.Click += new System.EventHandler(this.button_setup_write_Click);
            // 
            // textBox_filename
            // 
            this.textBox_filename.Location = new System.Drawing.Point(220, 364);
            this.textBox_filename.Name = "textBox_filename";
            this.textBox_filename.Size = new System.Drawing.Size(300, 19);
            this.textBox_filename.TabIndex = 3;
            // 
            // button_file_save
            // 
            this.button_file_save.Location = new System.Drawing.Point(530, 362);
            this.button_file_save.Name = "button_file_save";
            this.button_file_save.Size = new System.Drawing.Size(95, 23);
            this.button_file_save.TabIndex = 4;
            this.button_file_save.Text = "ファイル保存";
            this.button_file_save.UseVisualStyleBackColor = true;
            this.button_file_save.Click += new System.EventHandler(this.button_file_save_Click);
            // 
            // button_file_load
            // 
            this.button_file_load.Location = new System.Drawing.Point(635, 362);
            this.button_file_load.Name = "button_file_load";
            this.button_file_load.Size = new System.Drawing.Size(95, 23);
            this.button_file_load.TabIndex = 5;
            this.button_file_load.Text = "ファイル読込";
            this.button_file_load.UseVisualStyleBackColor = true;
            this.button_file_load.Click += new System.EventHandler(this.button_file_load_Click);
            // 
            // label_status
            // 
            this.label_status.AutoSize = true;
            this.label_status.Location = new System.Drawing.Point(12, 612);
            this.label_status.Name = "label_status";
            this.label_status.Size = new System.Drawing.Size(0, 12);
            this.label_status.TabIndex = 8;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 636);
            this.Controls.Add(this.label_port);
            this.Controls.Add(this.comboBox_port);
            this.Controls.Add(this.button_connect);
            this.Controls.Add(this.button_disconnect);
            this.Controls.Add(this.label_connect);
            this.Controls.Add(this.button_logget);
            this.Controls.Add(this.groupBox_setting);
            this.Controls.Add(this.groupBox_setup);
            this.Controls.Add(this.label_status);
            this.Name = "Form1";
            this.Text = "eddyRemoApp1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox_setting.ResumeLayout(false);
            this.groupBox_setting.PerformLayout();
            this.groupBox_setup.ResumeLayout(false);
            this.groupBox_setup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_setup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Label label_port;
        internal System.Windows.Forms.ComboBox comboBox_port;
        internal System.Windows.Forms.Button button_connect;
        internal System.Windows.Forms.Button button_disconnect;
        internal System.Windows.Forms.Label label_connect;
        internal System.Windows.Forms.Button button_logget;
        internal System.Windows.Forms.GroupBox groupBox_setting;
        internal System.Windows.Forms.Label label_serno;
        internal System.Windows.Forms.TextBox textBox_serno;
        internal System.Windows.Forms.Label label_pin;
        internal System.Windows.Forms.TextBox textBox_pin;
        internal System.Windows.Forms.Label label_mac;
        internal System.Windows.Forms.TextBox textBox_mac;
        internal System.Windows.Forms.Button button_setting_read;
        internal System.Windows.Forms.Button button_setting_write;
        internal System.Windows.Forms.GroupBox groupBox_setup;
        internal System.Windows.Forms.DataGridView dataGridView_setup;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column_name;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column_comment;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column_value;
        internal System.Windows.Forms.DataGridViewTextBoxColumn Column_unit;
        internal System.Windows.Forms.Button button_setup_read;
        internal System.Windows.Forms.Button button_setup_write;
        internal System.Windows.Forms.TextBox textBox_filename;
        internal System.Windows.Forms.Button button_file_save;
        internal System.Windows.Forms.Button button_file_load;
        internal System.Windows.Forms.Label label_status;
        internal System.Windows.Forms.Timer timer1;
    }
}
