namespace ZapisovaniKarty
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_ID906H_Port = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_CarovyKod = new System.Windows.Forms.TextBox();
            this.label_Info = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.listBox_History = new System.Windows.Forms.ListBox();
            this.button_NacistKartu = new System.Windows.Forms.Button();
            this.button_ZapsatKartu = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(86, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Port čtečky karet:";
            // 
            // comboBox_ID906H_Port
            // 
            this.comboBox_ID906H_Port.FormattingEnabled = true;
            this.comboBox_ID906H_Port.Location = new System.Drawing.Point(202, 23);
            this.comboBox_ID906H_Port.Name = "comboBox_ID906H_Port";
            this.comboBox_ID906H_Port.Size = new System.Drawing.Size(243, 24);
            this.comboBox_ID906H_Port.TabIndex = 2;
            this.comboBox_ID906H_Port.SelectedValueChanged += new System.EventHandler(this.comboBoxID906H_Port_SelectedValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(62, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(134, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = "Číslo čárového kódu:";
            // 
            // textBox_CarovyKod
            // 
            this.textBox_CarovyKod.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.textBox_CarovyKod.Location = new System.Drawing.Point(202, 73);
            this.textBox_CarovyKod.Name = "textBox_CarovyKod";
            this.textBox_CarovyKod.Size = new System.Drawing.Size(243, 22);
            this.textBox_CarovyKod.TabIndex = 4;
            this.textBox_CarovyKod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_CarovyKod_KeyPress);
            // 
            // label_Info
            // 
            this.label_Info.ForeColor = System.Drawing.Color.Gray;
            this.label_Info.Location = new System.Drawing.Point(211, 104);
            this.label_Info.Name = "label_Info";
            this.label_Info.Size = new System.Drawing.Size(225, 38);
            this.label_Info.TabIndex = 1;
            this.label_Info.Text = "Přiložením karty ke čtečce zapíšete data na kartu.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 195);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(368, 16);
            this.label5.TabIndex = 1;
            this.label5.Text = "Historie čárových kódů, které byly úspěšně zapsány na kartu";
            // 
            // listBox_History
            // 
            this.listBox_History.FormattingEnabled = true;
            this.listBox_History.ItemHeight = 16;
            this.listBox_History.Location = new System.Drawing.Point(12, 221);
            this.listBox_History.Name = "listBox_History";
            this.listBox_History.Size = new System.Drawing.Size(466, 308);
            this.listBox_History.TabIndex = 5;
            // 
            // button_NacistKartu
            // 
            this.button_NacistKartu.Location = new System.Drawing.Point(202, 535);
            this.button_NacistKartu.Name = "button_NacistKartu";
            this.button_NacistKartu.Size = new System.Drawing.Size(243, 30);
            this.button_NacistKartu.TabIndex = 6;
            this.button_NacistKartu.Text = "Načíst data z karty";
            this.button_NacistKartu.UseVisualStyleBackColor = true;
            this.button_NacistKartu.Click += new System.EventHandler(this.button_NacistKartu_Click);
            // 
            // button_ZapsatKartu
            // 
            this.button_ZapsatKartu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.button_ZapsatKartu.Location = new System.Drawing.Point(202, 145);
            this.button_ZapsatKartu.Name = "button_ZapsatKartu";
            this.button_ZapsatKartu.Size = new System.Drawing.Size(243, 30);
            this.button_ZapsatKartu.TabIndex = 6;
            this.button_ZapsatKartu.Text = "Zapsat na kartu";
            this.button_ZapsatKartu.UseVisualStyleBackColor = true;
            this.button_ZapsatKartu.Click += new System.EventHandler(this.button_ZapsatKartu_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 574);
            this.Controls.Add(this.button_ZapsatKartu);
            this.Controls.Add(this.button_NacistKartu);
            this.Controls.Add(this.listBox_History);
            this.Controls.Add(this.textBox_CarovyKod);
            this.Controls.Add(this.comboBox_ID906H_Port);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label_Info);
            this.Controls.Add(this.label3);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Form1";
            this.Text = "Zapisování karty";
            this.Activated += new System.EventHandler(this.Form1_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form1_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_ID906H_Port;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_CarovyKod;
        private System.Windows.Forms.Label label_Info;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListBox listBox_History;
        private System.Windows.Forms.Button button_NacistKartu;
        private System.Windows.Forms.Button button_ZapsatKartu;
    }
}
