namespace timeRemaining
{
    partial class fPrinc
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fPrinc));
            this.lTime = new System.Windows.Forms.Label();
            this.menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.changeLeavingTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setTransparencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iconInTrayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripLanguage = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.niIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.titleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // lTime
            // 
            this.lTime.AutoSize = true;
            this.lTime.BackColor = System.Drawing.Color.Transparent;
            this.lTime.ContextMenuStrip = this.menu;
            this.lTime.Location = new System.Drawing.Point(1, 0);
            this.lTime.Name = "lTime";
            this.lTime.Size = new System.Drawing.Size(49, 13);
            this.lTime.TabIndex = 0;
            this.lTime.Text = "00:00:00";
            this.lTime.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lTime_MouseDown);
            this.lTime.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lTime_MouseMove);
            this.lTime.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lTime_MouseUp);
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.titleToolStripMenuItem,
            this.changeLeavingTimeToolStripMenuItem,
            this.setTransparencyToolStripMenuItem,
            this.iconInTrayToolStripMenuItem,
            this.toolStripLanguage,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(182, 167);
            // 
            // changeLeavingTimeToolStripMenuItem
            // 
            this.changeLeavingTimeToolStripMenuItem.Name = "changeLeavingTimeToolStripMenuItem";
            this.changeLeavingTimeToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.changeLeavingTimeToolStripMenuItem.Text = "Change leaving time";
            this.changeLeavingTimeToolStripMenuItem.Click += new System.EventHandler(this.changeLeavingTimeToolStripMenuItem_Click);
            // 
            // setTransparencyToolStripMenuItem
            // 
            this.setTransparencyToolStripMenuItem.Name = "setTransparencyToolStripMenuItem";
            this.setTransparencyToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.setTransparencyToolStripMenuItem.Text = "Set Transparency";
            this.setTransparencyToolStripMenuItem.Click += new System.EventHandler(this.setTransparencyToolStripMenuItem_Click);
            // 
            // iconInTrayToolStripMenuItem
            // 
            this.iconInTrayToolStripMenuItem.Name = "iconInTrayToolStripMenuItem";
            this.iconInTrayToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.iconInTrayToolStripMenuItem.Text = "Icon in Tray";
            this.iconInTrayToolStripMenuItem.Click += new System.EventHandler(this.iconInTrayToolStripMenuItem_Click);
            // 
            // toolStripLanguage
            // 
            this.toolStripLanguage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.toolStripLanguage.Name = "toolStripLanguage";
            this.toolStripLanguage.Size = new System.Drawing.Size(121, 21);
            this.toolStripLanguage.SelectedIndexChanged += new System.EventHandler(this.toolStripLanguage_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(178, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // niIcon
            // 
            this.niIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.niIcon.BalloonTipTitle = "Time Remaining";
            this.niIcon.ContextMenuStrip = this.menu;
            this.niIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("niIcon.Icon")));
            this.niIcon.Text = "Time Remaining";
            this.niIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.niIcon_MouseClick);
            this.niIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.niIcon_MouseDoubleClick);
            // 
            // titleToolStripMenuItem
            // 
            this.titleToolStripMenuItem.Enabled = false;
            this.titleToolStripMenuItem.Name = "titleToolStripMenuItem";
            this.titleToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.titleToolStripMenuItem.Text = "Time Remaining";
            // 
            // fPrinc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(189, 117);
            this.Controls.Add(this.lTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "fPrinc";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fPrinc_FormClosing);
            this.Load += new System.EventHandler(this.fPrinc_Load);
            this.menu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lTime;
        private System.Windows.Forms.ContextMenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeLeavingTimeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTransparencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem iconInTrayToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon niIcon;
        private System.Windows.Forms.ToolStripComboBox toolStripLanguage;
        private System.Windows.Forms.ToolStripMenuItem titleToolStripMenuItem;


    }
}
