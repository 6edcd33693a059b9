namespace ExtendedWebBrowser2
{
    internal partial class FavoritesSelector 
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavoritesSelector));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mTSMenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.CabinetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 24);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(152, 392);
            this.treeView1.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mTSMenuAdd,
            this.CabinetToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(152, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "mMenuStrip";
            // 
            // mTSMenuAdd
            // 
            this.mTSMenuAdd.Name = "mTSMenuAdd";
            this.mTSMenuAdd.Size = new System.Drawing.Size(41, 20);
            this.mTSMenuAdd.Text = "Add";
            this.mTSMenuAdd.Click += new System.EventHandler(this.mTSMenuAdd_Click);
            // 
            // CabinetToolStripMenuItem
            // 
            this.CabinetToolStripMenuItem.Name = "CabinetToolStripMenuItem";
            this.CabinetToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            this.CabinetToolStripMenuItem.Text = "Cabinet";
            this.CabinetToolStripMenuItem.Click += new System.EventHandler(this.mTSMenuOrganize_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Teal;
            this.imageList1.Images.SetKeyName(0, "standardOrange Folder Closed.ico");
            this.imageList1.Images.SetKeyName(1, "standardOrange Folder Opened.ico");
            this.imageList1.Images.SetKeyName(2, "ie.ico");
            // 
            // FavoritesSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.menuStrip1);
            this.Name = "FavoritesSelector";
            this.Size = new System.Drawing.Size(152, 416);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
