/*
 * A Windows Forms panel that drives the game's native drawing code through Module1. The two
 * checkboxes copy their state into static Module1 flags. At load it lists the .gls files in
 * SubmapDir. The Load button parses the chosen file and loads its background and tileset bitmaps.
 * It then fills a native SubMap block and draws it into a 512×768 frame bitmap. The form owns
 * subMap and frameBitmap across loads, and each new load first frees the previous SubMap through
 * ReleaseSubMap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace GuardianLegend
{
    public partial class frmControl : Form
    {
        private CheckBox chkShowCollision;
        private CheckBox chkTethers;
        private Button cmdLoadLevel;
        public RichTextBox txtLog;
        private Label label1;
        private ListBox lstShooterLevels;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Native block owned by this form: the BG pointer at offset 0, 384 tile bytes from offset
        /// 4, and 64 eight-byte tile entries from offset 392.
        /// </summary>
        internal unsafe SubMap* subMap;
        /// <summary>
        /// Created on the first successful load and reused by later loads.
        /// </summary>
        internal unsafe BITMAP* frameBitmap;

        // The editor's folders, beside the game (both programs build into one folder).
        internal static string SubmapDir = AppDomain.CurrentDomain.BaseDirectory + "Submaps" + Path.DirectorySeparatorChar;
        internal static string BGDir = AppDomain.CurrentDomain.BaseDirectory + "BGs" + Path.DirectorySeparatorChar;
        internal static string TileSetDir = AppDomain.CurrentDomain.BaseDirectory + "TileSets" + Path.DirectorySeparatorChar;

        public frmControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmControl));
            this.chkShowCollision = new CheckBox();
            this.chkTethers = new CheckBox();
            this.cmdLoadLevel = new Button();
            this.txtLog = new RichTextBox();
            this.label1 = new Label();
            this.lstShooterLevels = new ListBox();
            this.SuspendLayout();
            // 
            // chkShowCollision
            // 
            this.chkShowCollision.AutoSize = true;
            this.chkShowCollision.Location = new Point(12, 192);
            this.chkShowCollision.Name = "chkShowCollision";
            this.chkShowCollision.Size = new Size(122, 17);
            this.chkShowCollision.TabIndex = 0;
            this.chkShowCollision.Text = "Draw collision boxes";
            this.chkShowCollision.UseVisualStyleBackColor = true;
            this.chkShowCollision.CheckedChanged += new EventHandler(this.chkShowCollision_CheckedChanged);
            // 
            // chkTethers
            // 
            this.chkTethers.AutoSize = true;
            this.chkTethers.Location = new Point(12, 215);
            this.chkTethers.Name = "chkTethers";
            this.chkTethers.Size = new Size(154, 17);
            this.chkTethers.TabIndex = 1;
            this.chkTethers.Text = "Draw children entity tethers";
            this.chkTethers.UseVisualStyleBackColor = true;
            this.chkTethers.CheckedChanged += new EventHandler(this.chkTethers_CheckedChanged);
            // 
            // cmdLoadLevel
            // 
            this.cmdLoadLevel.Location = new Point(580, 316);
            this.cmdLoadLevel.Name = "cmdLoadLevel";
            this.cmdLoadLevel.Size = new Size(75, 23);
            this.cmdLoadLevel.TabIndex = 2;
            this.cmdLoadLevel.Text = "Load";
            this.cmdLoadLevel.UseVisualStyleBackColor = true;
            this.cmdLoadLevel.Click += new EventHandler(this.cmdLoadLevel_Click);
            // 
            // txtLog
            // 
            this.txtLog.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLog.Font = new Font("Courier New", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtLog.Location = new Point(12, 12);
            this.txtLog.Name = "txtLog";
            this.txtLog.Size = new Size(643, 174);
            this.txtLog.TabIndex = 3;
            this.txtLog.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(440, 196);
            this.label1.Name = "label1";
            this.label1.Size = new Size(69, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Level Select:";
            // 
            // lstShooterLevels
            // 
            this.lstShooterLevels.FormattingEnabled = true;
            this.lstShooterLevels.Location = new Point(443, 215);
            this.lstShooterLevels.Name = "lstShooterLevels";
            this.lstShooterLevels.Size = new Size(212, 95);
            this.lstShooterLevels.TabIndex = 6;
            // 
            // frmControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(667, 350);
            this.Controls.Add(this.lstShooterLevels);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.cmdLoadLevel);
            this.Controls.Add(this.chkTethers);
            this.Controls.Add(this.chkShowCollision);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmControl";
            this.Text = "GL Control";
            this.Load += new EventHandler(this.frmControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void chkShowCollision_CheckedChanged(object sender, EventArgs e)
        {
            Module1.SHOW_COLLISION_BOX = chkShowCollision.Checked;
        }

        private void chkTethers_CheckedChanged(object sender, EventArgs e)
        {
            Module1.SHOW_CHILD_TETHERS = chkTethers.Checked;
        }

        /// <summary>
        /// Lists the shooter levels: the .gls submaps the editor saves.
        /// </summary>
        private void frmControl_Load(object sender, EventArgs e)
        {
            // Directory.GetFiles throws if the Submaps folder is missing. Only bare names are
            // listed, and the click handler prepends SubmapDir again.
            string[] files = Directory.GetFiles(SubmapDir, "*.gls");
            Array.Sort(files);
            foreach (string file in files)
            {
                lstShooterLevels.Items.Add(Path.GetFileName(file));
            }
        }

        /// <summary>
        /// Reads the selected .gls (BG name line, tileset name line, 16×24 tile bytes row by row) into
        /// the game's SubMap and draws it into the frame bitmap.
        /// </summary>
        private unsafe void cmdLoadLevel_Click(object sender, EventArgs e)
        {
            if (lstShooterLevels.SelectedItem == null)
            {
                txtLog.AppendText("No level selected.\n");
                return;
            }

            string level = (string)lstShooterLevels.SelectedItem;
            byte[] data = File.ReadAllBytes(SubmapDir + level);
            int bgEnd = Array.IndexOf(data, (byte)'\n');
            int tileSetEnd = Array.IndexOf(data, (byte)'\n', bgEnd + 1);
            // The length stops one byte short of the newline, so each name line is expected to end
            // in two bytes. For example, "bg.bmp\r\n" gives bgEnd 7 and a length of 6. A file with
            // no newline gives a negative length, and GetString throws.
            string bgFile = Encoding.UTF8.GetString(data, 0, bgEnd - 1);
            string tileSetFile = Encoding.UTF8.GetString(data, bgEnd + 1, tileSetEnd - bgEnd - 2);

            BITMAP* bg = LoadBitmap(BGDir + bgFile);
            BITMAP* tileSet = LoadBitmap(TileSetDir + tileSetFile);
            // Either bitmap may have loaded, so both are released and the current subMap is left
            // untouched.
            if (bg == null || tileSet == null)
            {
                txtLog.AppendText(level + ": cannot load " + (bg == null ? "BG " + bgFile : "tileset " + tileSetFile) + "\n");
                Module1.destroy_bitmap(bg);
                Module1.destroy_bitmap(tileSet);
                return;
            }

            ReleaseSubMap();
            subMap = (SubMap*)Module1.@new((uint)sizeof(SubMap));
            *(int*)subMap = (int)bg;
            // The file stores rows (y*16+x), but the block stores columns (x*24+y). For x=2, y=5,
            // file byte 82 after the header goes to offset 57.
            for (int y = 0; y < 24; ++y)
            {
                for (int x = 0; x < 16; ++x)
                {
                    *((byte*)subMap + 4 + x * 24 + y) = data[tileSetEnd + 1 + y * 16 + x];
                }
            }

            // The tileset is read as an 8-wide grid of 32px tiles, so n=10 copies from (64,32).
            // Each entry holds the tile pointer as a 32-bit int, followed by a zero int.
            for (int n = 0; n < 64; ++n)
            {
                BITMAP* tile = Module1.create_bitmap(32, 32);
                Module1.blit(tileSet, tile, (n % 8) * 32, (n / 8) * 32, 0, 0, 32, 32);
                *(int*)((byte*)subMap + 392 + n * 8) = (int)tile;
                *(int*)((byte*)subMap + 396 + n * 8) = 0;
            }

            // Only the 64 copies are kept, so the sheet can be freed now.
            Module1.destroy_bitmap(tileSet);

            if (frameBitmap == null)
            {
                // 512×768 is 16×24 tiles at 32px each.
                frameBitmap = Module1.create_bitmap(512, 768);
            }

            Module1.DrawSubMapGrid(subMap, frameBitmap, 0, 0);
            txtLog.AppendText("Loaded " + level + ": BG " + bgFile + ", tileset " + tileSetFile + "\n");
        }

        private unsafe static BITMAP* LoadBitmap(string fileName)
        {
            // load_bitmap takes an ANSI char pointer, so the name is copied to unmanaged memory
            // and freed once the call returns. A null result reports failure to the caller.
            IntPtr name = Marshal.StringToHGlobalAnsi(fileName);
            BITMAP* bitmap = Module1.load_bitmap((sbyte*)name, null);
            Marshal.FreeHGlobal(name);
            return bitmap;
        }

        private unsafe void ReleaseSubMap()
        {
            if (subMap != null)
            {
                // Frees everything cmdLoadLevel_Click allocated: the BG, then each of the 64
                // tiles, then the block. The pointer is not cleared, so the caller must reassign
                // it right away.
                Module1.destroy_bitmap((BITMAP*)*(int*)subMap);
                for (int n = 0; n < 64; ++n)
                {
                    Module1.destroy_bitmap((BITMAP*)*(int*)((byte*)subMap + 392 + n * 8));
                }

                Module1.delete(subMap);
            }
        }
    }
}
