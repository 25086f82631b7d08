using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace GlEdit
{
	/// <summary>
	/// The main window, the data folders and the submap painting the editor's windows share.
	/// </summary>
	public static class clsGlobal
	{
        public static frmMain m_frmMain;
        public static string TileSetDir = AppDomain.CurrentDomain.BaseDirectory + "TileSets" + Path.DirectorySeparatorChar;
        public static string BGDir = AppDomain.CurrentDomain.BaseDirectory + "BGs" + Path.DirectorySeparatorChar;
        public static string SubmapDir = AppDomain.CurrentDomain.BaseDirectory + "Submaps" + Path.DirectorySeparatorChar;

        public static void PaintSubmap(Bitmap bg, Bitmap tileSet, Graphics g, int[,] tileMap)
        {
            ImageAttributes imageAttr = new ImageAttributes();
            imageAttr.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));

            // drawn from a 32-bit ARGB copy: Mono's libgdiplus paints the keyed pixels of a bitmap
            // without alpha (a tileset loaded from a .bmp) white instead of leaving them out
            Bitmap tiles = new Bitmap(tileSet);

            for (int y = 0; y < 24; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    int tile = tileMap[x, y];

                    Point p1 = new Point((x * 32), (y * 32));
                    Point p2 = new Point((x * 32) + 32, (y * 32));
                    Point p3 = new Point((x * 32), (y * 32) + 32);
                    Point[] points = { p1, p2, p3 };

                    g.DrawImage(bg, points, new Rectangle((x * 32), (y * 32), 32, 32), GraphicsUnit.Pixel);
                    g.DrawImage(tiles, points, new Rectangle((tile % 8) * 32, (tile / 8) * 32, 32, 32), GraphicsUnit.Pixel, imageAttr);
                }
            }

            tiles.Dispose();
            imageAttr.Dispose();
        }
	}
}
