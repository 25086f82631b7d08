/*
 * Edits a submap: a 16-by-24 grid of 32-pixel cells over a 512-by-768 background, each cell
 * holding an index into a 256-pixel tileset of 8-by-8 tiles. Mouse handlers on the tileset box
 * pick a start cell and drag out a block of up to 8 by 8 tiles. A click on the submap stamps that
 * block into m_TileMap, while dragging paints its top-left tile cell by cell. Edited cells are
 * redrawn into the submap bitmap through cached Graphics, and only their area is invalidated. The
 * File menu saves the two image names plus the grid as bytes, and reloads them to repaint
 * everything.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using GlEdit.Classes;

namespace GlEdit
{
	/// <summary>
	/// Summary description for submap.
	/// </summary>
	public class frmSubmap : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

        private Panel panel1;
        private PictureBox imgTileSet;
        private Label lblTileset;
        private Button btnTileset;
        private Panel panel2;
        private PictureBox imgTile1;
        private Panel panel3;
        private PictureBox imgSubmap;
        private Label lblBG;
        private Button btnBG;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        /// <summary>
        /// Unmarked source copy of the tileset; imgTileSet.Image is the displayed copy that also
        /// carries red selection and hover rectangles, and PaintTileSet restores it from this one.
        /// </summary>
        private Bitmap m_TileSetImage;
        private Bitmap m_BG;
        /// <summary>
        /// These Graphics draw straight into the picture boxes' own bitmaps, so drawing followed by
        /// Invalidate is what updates the screen.
        /// </summary>
        private Graphics m_Tile1G;
        private Graphics m_TileSetG;
        private Graphics m_SubmapG;
        /// <summary>
        /// True only between a left press on the tileset and its release, or until the pointer
        /// leaves the box.
        /// </summary>
        private bool m_LeftTileSel;
        /// <summary>
        /// The selected block in tile units: X and Y are the start column and row in the tileset,
        /// and W and H its size, kept from 1 to 8 while dragging.
        /// </summary>
        private int m_LeftTileX;
        private int m_LeftTileY;
        private int m_LeftTileW;
        private int m_LeftTileH;
        private bool m_RightTileSel;
        private int m_RightTileX;
        private int m_RightTileY;
        private int m_RightTileW;
        private int m_RightTileH;
        private SaveFileDialog saveFileDialog1;
        /// <summary>
        /// Tile numbers indexed [column, row]: 16 columns by 24 rows of 32-pixel cells make up the
        /// 512-by-768 submap, and a number n means tileset column n % 8, row n / 8.
        /// </summary>
        private int[,] m_TileMap = new int[16, 24];

		public frmSubmap()
		{
			InitializeComponent();
            // Must follow InitializeComponent, because it gives the picture boxes created there
            // their bitmaps.
            CreateMemoryImage();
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

        /// <summary>
        /// The picture box sizes set here, 256 square, 32 square and 512 by 768, match the bitmaps
        /// that CreateMemoryImage assigns.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.imgTileSet = new System.Windows.Forms.PictureBox();
            this.lblTileset = new System.Windows.Forms.Label();
            this.btnTileset = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.imgTile1 = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.imgSubmap = new System.Windows.Forms.PictureBox();
            this.lblBG = new System.Windows.Forms.Label();
            this.btnBG = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTileSet)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTile1)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgSubmap)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.imgTileSet);
            this.panel1.Location = new System.Drawing.Point(597, 114);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(267, 266);
            this.panel1.TabIndex = 1;
            // 
            // imgTileSet
            // 
            this.imgTileSet.Location = new System.Drawing.Point(3, 3);
            this.imgTileSet.Name = "imgTileSet";
            this.imgTileSet.Size = new System.Drawing.Size(256, 256);
            this.imgTileSet.TabIndex = 0;
            this.imgTileSet.TabStop = false;
            this.imgTileSet.MouseLeave += new System.EventHandler(this.imgTileSet_MouseLeave);
            this.imgTileSet.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imgTileSet_MouseMove);
            this.imgTileSet.Click += new System.EventHandler(this.imgTileSet_Click);
            this.imgTileSet.MouseClick += new System.Windows.Forms.MouseEventHandler(this.imgTileSet_MouseClick);
            this.imgTileSet.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imgTileSet_MouseDown);
            this.imgTileSet.MouseUp += new System.Windows.Forms.MouseEventHandler(this.imgTileSet_MouseUp);
            // 
            // lblTileset
            // 
            this.lblTileset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTileset.AutoSize = true;
            this.lblTileset.Location = new System.Drawing.Point(594, 93);
            this.lblTileset.Name = "lblTileset";
            this.lblTileset.Size = new System.Drawing.Size(86, 13);
            this.lblTileset.TabIndex = 2;
            this.lblTileset.Text = "No tileset loaded";
            // 
            // btnTileset
            // 
            this.btnTileset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTileset.Location = new System.Drawing.Point(789, 83);
            this.btnTileset.Name = "btnTileset";
            this.btnTileset.Size = new System.Drawing.Size(75, 23);
            this.btnTileset.TabIndex = 3;
            this.btnTileset.Text = "Browse...";
            this.btnTileset.UseVisualStyleBackColor = true;
            this.btnTileset.Click += new System.EventHandler(this.btnTileset_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.AutoScroll = true;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.imgTile1);
            this.panel2.Location = new System.Drawing.Point(597, 386);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(42, 41);
            this.panel2.TabIndex = 4;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // imgTile1
            // 
            this.imgTile1.Location = new System.Drawing.Point(3, 3);
            this.imgTile1.Name = "imgTile1";
            this.imgTile1.Size = new System.Drawing.Size(32, 32);
            this.imgTile1.TabIndex = 0;
            this.imgTile1.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panel3.AutoScroll = true;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.imgSubmap);
            this.panel3.Location = new System.Drawing.Point(12, 27);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(540, 400);
            this.panel3.TabIndex = 5;
            // 
            // imgSubmap
            // 
            this.imgSubmap.Location = new System.Drawing.Point(3, 8);
            this.imgSubmap.Name = "imgSubmap";
            this.imgSubmap.Size = new System.Drawing.Size(512, 768);
            this.imgSubmap.TabIndex = 0;
            this.imgSubmap.TabStop = false;
            this.imgSubmap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imgSubmap_MouseMove);
            this.imgSubmap.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imgSubmap_MouseDown);
            // 
            // lblBG
            // 
            this.lblBG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBG.AutoSize = true;
            this.lblBG.Location = new System.Drawing.Point(594, 56);
            this.lblBG.Name = "lblBG";
            this.lblBG.Size = new System.Drawing.Size(74, 13);
            this.lblBG.TabIndex = 6;
            this.lblBG.Text = "No BG loaded";
            // 
            // btnBG
            // 
            this.btnBG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBG.Location = new System.Drawing.Point(789, 46);
            this.btnBG.Name = "btnBG";
            this.btnBG.Size = new System.Drawing.Size(75, 23);
            this.btnBG.TabIndex = 7;
            this.btnBG.Text = "Browse...";
            this.btnBG.UseVisualStyleBackColor = true;
            this.btnBG.Click += new System.EventHandler(this.btnBG_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(874, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.openToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.saveToolStripMenuItem.Text = "Save...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.RestoreDirectory = true;
            // 
            // frmSubmap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(874, 467);
            this.Controls.Add(this.btnBG);
            this.Controls.Add(this.lblBG);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.btnTileset);
            this.Controls.Add(this.lblTileset);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmSubmap";
            this.Text = "Submap Editor";
            this.Load += new System.EventHandler(this.frmSubmap_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmSubmap_Paint);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgTileSet)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgTile1)).EndInit();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgSubmap)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Creates the display bitmaps and working images in pixel sizes that match the grids, and
        /// binds the three cached Graphics to the display bitmaps.
        /// </summary>
        private void CreateMemoryImage()
        {
            imgTile1.Image = new Bitmap(32, 32);
            imgTileSet.Image = new Bitmap(256, 256);
            imgSubmap.Image = new Bitmap(512, 768);
            m_TileSetImage = new Bitmap(256, 256);
            m_BG = new Bitmap(512, 768);

            m_SubmapG = Graphics.FromImage(imgSubmap.Image);
            m_Tile1G = Graphics.FromImage(imgTile1.Image);
            m_TileSetG = Graphics.FromImage(imgTileSet.Image);

            // Until a tileset is loaded, the source is pure magenta, which PaintTile keys out, so
            // cells show only background.
            Graphics g = Graphics.FromImage(m_TileSetImage);
            g.FillRectangle(new SolidBrush(Color.Magenta), new Rectangle(0, 0, imgTileSet.Image.Width, imgTileSet.Image.Height));
            m_SubmapG.FillRectangle(new SolidBrush(Color.Black), new Rectangle(0, 0, imgSubmap.Image.Width, imgSubmap.Image.Height));
        }

        /// <summary>
        /// Rebuilds the tileset display and the preview tile on every form paint.
        /// </summary>
        private void frmSubmap_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            PaintTileSet();
            PaintTileSelection();
        }

        private void PaintTileSet()
        {
            Point p1 = new Point(0, 0);
            Point p2 = new Point(256, 0);
            Point p3 = new Point(0, 256);
            Point[] points2 = { p1, p2, p3 };

            // The three points give the destination's top-left, top-right and bottom-left corners,
            // so the 256-pixel source is copied 1:1 over any earlier rectangles.
            m_TileSetG.DrawImage(m_TileSetImage, points2, new Rectangle(0, 0, 256, 256), GraphicsUnit.Pixel);
        }

        private void PaintTileSelection()
        {
            Point p1 = new Point(0, 0);
            Point p2 = new Point(0 + 32, 0);
            Point p3 = new Point(0, 0 + 32);
            Point[] points = { p1, p2, p3 };

            // Copies the selection's start tile from the displayed tileset bitmap into the
            // 32-pixel preview; start (2,1) reads the source square at pixels (64, 32).
            m_Tile1G.DrawImage(imgTileSet.Image, points, new Rectangle(m_LeftTileX * 32, m_LeftTileY * 32, 32, 32), GraphicsUnit.Pixel);
        }

        private void PaintTile(int x, int y)
        {
            Rectangle OriRect;

            int tile = m_TileMap[x, y];

            Point p1 = new Point((x * 32), (y * 32));
            Point p2 = new Point((x * 32) + 32, (y * 32));
            Point p3 = new Point((x * 32), (y * 32) + 32);
            Point[] points = { p1, p2, p3 };

            // Tile 10 lies in tileset column 10 % 8 = 2 and row 10 / 8 = 1, so its source square
            // starts at (64, 32).
            OriRect = new Rectangle((tile % 8) * 32, (tile / 8) * 32, 32, 32);

            // The background for this cell is drawn first so the tile lands on top of it; cell
            // (3,1) covers pixels 96 to 128 across and 32 to 64 down.
            m_SubmapG.DrawImage(m_BG, points, new Rectangle((x * 32), (y * 32), 32, 32), GraphicsUnit.Pixel);

            ImageAttributes imageAttr = new ImageAttributes();
            // The low and high keys are both pure magenta, so exactly that colour becomes
            // transparent and the background shows through.
            imageAttr.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));

            m_SubmapG.DrawImage(imgTileSet.Image, points, OriRect, GraphicsUnit.Pixel, imageAttr);
            imageAttr.Dispose();
        }

        private void btnTileset_Click(object sender, System.EventArgs e)
        {
            // Uses the main form's shared open dialog, so its FileName is read back after OK.
            DialogResult result = clsGlobal.m_frmMain.DoOpenDialog(clsGlobal.TileSetDir, "GL Tileset|*.bmp");
            if (result == DialogResult.OK)
            {
                OpenTileSet(clsGlobal.m_frmMain.openFileDialog1.FileName);

                PaintTileSet();
                PaintTileSelection();
                // The whole submap is repainted because every placed tile now comes from the new
                // tileset.
                clsGlobal.PaintSubmap(m_BG, m_TileSetImage, m_SubmapG, m_TileMap);

                imgTileSet.Invalidate();
                imgSubmap.Invalidate();
            }
        }

        private void OpenTileSet(string fileName)
        {
            lblTileset.Text = Path.GetFileName(fileName);
            Bitmap old = m_TileSetImage;
            // Path.Combine returns fileName unchanged when it is rooted, as the dialog's full path
            // is, and otherwise resolves a bare name under TileSetDir. The new bitmap is built
            // before the old one is disposed, so a failed load leaves m_TileSetImage on the
            // previous image.
            m_TileSetImage = new Bitmap(Path.Combine(clsGlobal.TileSetDir, fileName));
            old.Dispose();
        }

        private void imgTileSet_Click(object sender, System.EventArgs e)
        {
        }

        private void imgTileSet_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void imgTileSet_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The size runs from the start cell to the cell under the pointer, inclusive:
                // start column 2 with e.X of 170 gives 170 / 32 = 5, so W = 5 - 2 + 1 = 4.
                m_LeftTileW = (e.X / 32) - m_LeftTileX + 1;
                m_LeftTileH = (e.Y / 32) - m_LeftTileY + 1;
                // Dragging above or left of the start yields 1, and the block is capped at the
                // tileset's 8 tiles per side.
                if (m_LeftTileW <= 0) m_LeftTileW = 1;
                if (m_LeftTileH <= 0) m_LeftTileH = 1;
                if (m_LeftTileW > 8) m_LeftTileW = 8;
                if (m_LeftTileH > 8) m_LeftTileH = 8;

                //repaint
                m_TileSetG.Dispose();
                m_TileSetG = Graphics.FromImage(imgTileSet.Image);
                // Restoring the clean tileset first erases the previous rectangle before the new
                // one is drawn.
                PaintTileSet();

                Pen pen = new Pen(Color.Red, 2);
                m_TileSetG.DrawRectangle(pen, new Rectangle(m_LeftTileX * 32, m_LeftTileY * 32, m_LeftTileW * 32, m_LeftTileH * 32));
                pen.Dispose();


                imgTileSet.Invalidate();
            }
            else
            {
                //repaint
                m_TileSetG.Dispose();
                m_TileSetG = Graphics.FromImage(imgTileSet.Image);
                PaintTileSet();

                //re draw new rect
                Pen pen = new Pen(Color.Red, 2);
                // Without the left button, a one-tile hover outline snaps to the cell under the
                // pointer.
                m_TileSetG.DrawRectangle(pen, new Rectangle((e.X / 32) * 32, (e.Y / 32) * 32, 32, 32));
                pen.Dispose();

                imgTileSet.Invalidate();
            }
        }

        private void imgSubmap_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int tileX = (e.X / 32);
                int tileY = (e.Y / 32);

                // Stamps the selected block with its top-left at the clicked cell. With selection
                // X=2, Y=1, W=2, H=2 and a click in cell (3,1), cells (3,1), (4,1), (3,2) and
                // (4,2) get 10, 11, 18 and 19.
                for (int y = m_LeftTileY; y < m_LeftTileY + m_LeftTileH; y++)
                {
                    for (int x = m_LeftTileX; x < m_LeftTileX + m_LeftTileW; x++)
                    {
                        int tileNum = (y * 8) + x;

                        // Parts of the block past column 15 or row 23 are skipped, not wrapped.
                        if (tileX < 16 && tileY < 24)
                        {
                            m_TileMap[tileX, tileY] = tileNum;
                            PaintTile(tileX, tileY);
                        }
                        tileX++;
                    }
                    // Each new tileset row restarts at the clicked column, one submap row lower.
                    tileX = (e.X / 32);
                    tileY++;
                }

                // Only the stamped area is invalidated, because PaintTile has already updated the
                // bitmap.
                imgSubmap.Invalidate(new Rectangle((e.X / 32) * 32, (e.Y / 32) * 32, m_LeftTileW * 32, m_LeftTileH * 32));
            }
        }

        private void imgTileSet_MouseLeave(object sender, System.EventArgs e)
        {
            // Leaving the box during a drag drops the block back to one tile at its start cell.
            if (m_LeftTileSel)
            {
                m_LeftTileSel = false;
                m_LeftTileW = 1;
                m_LeftTileH = 1;
            }

            if (m_RightTileSel)
            {
                m_RightTileSel = false;
                m_RightTileW = 1;
                m_RightTileH = 1;
            }

            // Redrawing clears the hover outline left by MouseMove.
            PaintTileSet();
            imgTileSet.Invalidate();

        }

        private void imgSubmap_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int tileX = (e.X / 32);
                int tileY = (e.Y / 32);

                // With the button held, the pointer can move outside the box, so the cell is
                // bounded on both sides before m_TileMap is indexed.
                if (tileX >= 0 && tileY >= 0)
                {
                    if (tileX < 16 && tileY < 24)
                    {
                        // Dragging paints only the selection's start tile, not the whole block.
                        int tileNum = (m_LeftTileY * 8) + m_LeftTileX;

                        m_TileMap[tileX, tileY] = tileNum;
                        PaintTile(tileX, tileY);

                        imgSubmap.Invalidate(new Rectangle((e.X / 32) * 32, (e.Y / 32) * 32, 32, 32));
                    }
                }
            }
        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void frmSubmap_Load(object sender, EventArgs e)
        {

        }

        private void btnBG_Click(object sender, EventArgs e)
        {
            DialogResult result = clsGlobal.m_frmMain.DoOpenDialog(clsGlobal.BGDir, "GL BG|*.bmp");
            if (result == DialogResult.OK)
            {
                OpenBG(clsGlobal.m_frmMain.openFileDialog1.FileName);
                // Every cell's background changes, so the whole submap is repainted.
                clsGlobal.PaintSubmap(m_BG, m_TileSetImage, m_SubmapG, m_TileMap);
                imgSubmap.Invalidate();
            }
        }

        private void OpenBG(string fileName)
        {
            Bitmap old = m_BG;
            // As in OpenTileSet, a rooted path is used as given and a bare name resolves under
            // BGDir.
            m_BG = new Bitmap(Path.Combine(clsGlobal.BGDir, fileName));
            old.Dispose();
            lblBG.Text = Path.GetFileName(fileName);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog1.InitialDirectory = clsGlobal.SubmapDir;
            saveFileDialog1.Filter = "GL Submap|*.gls";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                FileStream fs = new FileStream(saveFileDialog1.FileName, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs);
                // The header holds the two label texts, which are file names without folders, each
                // ended by CR LF as the open handler expects.
                sw.Write(lblBG.Text + "\r\n");
                sw.Write(lblTileset.Text + "\r\n");
                // Closing the writer flushes the text and closes the stream before the file is
                // reopened to append the grid.
                sw.Close();

                fs = new FileStream(saveFileDialog1.FileName, FileMode.Append);
                BinaryWriter bw = new BinaryWriter(fs);

                // Written row by row, with rows outer and columns inner: 24 rows of 16 bytes, 384
                // in all, and the reader uses the same order.
                for (int y = 0; y < 24; ++y)
                {
                    for (int x = 0; x < 16; ++x)
                    {
                        // Each tile number is narrowed to one byte.
                        bw.Write((byte)m_TileMap[x, y]);
                    }
                }

                bw.Close();
            }
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = clsGlobal.m_frmMain.DoOpenDialog(clsGlobal.SubmapDir, "GL Submap|*.gls");
            if (result == DialogResult.OK)
            {
                FileStream fs = new FileStream(clsGlobal.m_frmMain.openFileDialog1.FileName, FileMode.Open);
                BinaryReader br = new BinaryReader(fs);
                string bgFile = "";
                string tileSet = "";
                // The loop below writes straight into m_TileMap, so the catch puts this copy back
                // when the file is too short.
                int[,] tileMap = (int[,])m_TileMap.Clone();
                try
                {
                    char readChar;
                    do
                    {
                        // Characters are read up to and including the line feed.
                        readChar = br.ReadChar();
                        bgFile += readChar;
                    }
                    while (readChar != '\n');
                    // Drops the last two characters, CR and LF: "bg1.bmp" followed by CR LF has
                    // length 9 and keeps the first 7.
                    bgFile = bgFile.Substring(0, bgFile.Length - 2);


                    do
                    {
                        readChar = br.ReadChar();
                        tileSet += readChar;
                    }
                    while (readChar != '\n');
                    tileSet = tileSet.Substring(0, tileSet.Length - 2);


                    for (int y = 0; y < 24; ++y)
                    {
                        for (int x = 0; x < 16; ++x)
                        {
                            m_TileMap[x, y] = br.ReadByte();
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // Restores the previous grid; images and labels are untouched because nothing
                    // read so far has been applied.
                    m_TileMap = tileMap;
                    MessageBox.Show(clsGlobal.m_frmMain.openFileDialog1.SafeFileName + " ends before its whole submap.", "Submap Editor");
                    return;
                }
                finally
                {
                    // Runs on both paths, including the early return, and closes the reader with
                    // its stream.
                    br.Close();
                }

                // Both images are loaded before the full repaint, so clsGlobal.PaintSubmap
                // receives the new tileset, background and grid together.
                OpenTileSet(tileSet);

                PaintTileSet();
                imgTileSet.Invalidate();

                OpenBG(bgFile);

                clsGlobal.PaintSubmap(m_BG, m_TileSetImage, m_SubmapG, m_TileMap);
                imgSubmap.Invalidate();

            }
        }

        private void imgTileSet_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_LeftTileSel = true;
                // Pressing picks the start cell and resets the block to a single tile.
                m_LeftTileX = e.X / 32;
                m_LeftTileY = e.Y / 32;
                m_LeftTileW = 1;
                m_LeftTileH = 1;

                PaintTileSet();
                PaintTileSelection();

                imgTile1.Invalidate();
            }
        }

        private void imgTileSet_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Releasing keeps the block's size and only clears the in-progress flag, so
                // MouseLeave no longer resets it.
                m_LeftTileSel = false;
            }
        }

    }
}
