/*
 * Hosts the editor's main window: a menu whose one item opens a new submap editor window on each
 * click, and a single open-file dialog that other windows reuse through DoOpenDialog, which points
 * it at a folder and filter before showing it.
 */
using System;
using System.Windows.Forms;

namespace GlEdit
{
	/// <summary>
	/// The editor's main window: opens the editors and holds the open dialog they share.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

        private MenuStrip menuStrip1;
        private ToolStripMenuItem submapEditorToolStripMenuItem;
        public OpenFileDialog openFileDialog1;

		public frmMain()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.submapEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.submapEditorToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(484, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // submapEditorToolStripMenuItem
            // 
            this.submapEditorToolStripMenuItem.Name = "submapEditorToolStripMenuItem";
            this.submapEditorToolStripMenuItem.Size = new System.Drawing.Size(92, 20);
            this.submapEditorToolStripMenuItem.Text = "Submap Editor";
            this.submapEditorToolStripMenuItem.Click += new System.EventHandler(this.submapEditorToolStripMenuItem_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 261);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.Text = "GlEdit";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public DialogResult DoOpenDialog(string dir, string filter)
        {
            openFileDialog1.InitialDirectory = dir;
            openFileDialog1.Filter = filter;
            // Cleared so that a name picked in an earlier call is not offered again.
            openFileDialog1.FileName = "";
            return openFileDialog1.ShowDialog();
        }

        private void submapEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmSubmap().Show();
        }

	}
}
