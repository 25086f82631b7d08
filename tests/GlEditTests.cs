/*
 * Drives the Submap Editor form by calling its event handlers through reflection, using temporary
 * data folders built once by the static constructor. Those folders hold a tileset of 64 distinctly
 * coloured tiles, a BG with one marked cell, and a separate folder of single-colour images under
 * the same names. Choose runs a handler that opens a real file dialog, then, on a timer tick
 * inside the dialog's modal loop, records the folder the dialog opened in and confirms a path;
 * Open, Loaded and Select build on it. Results are read from the editor's fields, such as the
 * selection and m_TileMap, and from pixels of its picture boxes.
 */
extern alias GlEditApp;

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GlEditApp::GlEdit;
using Xunit;

// The Submap Editor through its own handlers (reached by reflection), with the real (Mono) file dialogs
// under Xvfb. The data folders are a fresh temp dir holding bg.bmp and tiles.bmp.
public class GlEditTests
{
    /// <summary>
    /// Lets reflection find instance handlers and fields whether public or not.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Each of these colours has a nonzero green, and every TileColor has green 0, so none can be
    /// mistaken for a tile.
    /// </summary>
    static readonly Color Bg = Color.FromArgb(0, 128, 0), Mark = Color.FromArgb(200, 200, 0), Other = Color.FromArgb(90, 30, 160);
    static readonly string Elsewhere;   // another folder holding a bg.bmp and a tiles.bmp of one colour, Other

    // Tile n's colour (never magenta); tile 1's left half is magenta.
    static Color TileColor(int n) => Color.FromArgb(n * 4, 0, 255 - n * 4);

    /// <summary>
    /// A GUID-named root keeps runs apart. Every folder path ends in a separator because the tests
    /// compare dialog folders and build file paths against them.
    /// </summary>
    static GlEditTests()
    {
        string root = Path.Combine(Path.GetTempPath(), "GlEditTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        clsGlobal.TileSetDir = Directory.CreateDirectory(root + "TileSets").FullName + Path.DirectorySeparatorChar;
        clsGlobal.BGDir = Directory.CreateDirectory(root + "BGs").FullName + Path.DirectorySeparatorChar;
        clsGlobal.SubmapDir = Directory.CreateDirectory(root + "Submaps").FullName + Path.DirectorySeparatorChar;
        using (var ts = new Bitmap(256, 256, PixelFormat.Format24bppRgb))
        using (var g = Graphics.FromImage(ts))
        {
            // Tile n fills column n % 8 and row n / 8 of 32-pixel cells, so pixel (40,40) lies in
            // tile 9. Red reaches at most 252 and blue at least 3, so no tile is magenta.
            for (int n = 0; n < 64; n++) g.FillRectangle(new SolidBrush(TileColor(n)), n % 8 * 32, n / 8 * 32, 32, 32);
            // Paints x 32 to 47 of row 0, the left half of tile 1.
            g.FillRectangle(Brushes.Magenta, 32, 0, 16, 32);
            ts.Save(clsGlobal.TileSetDir + "tiles.bmp", ImageFormat.Bmp);
        }
        using (var bg = new Bitmap(512, 768, PixelFormat.Format24bppRgb))
        using (var g = Graphics.FromImage(bg))
        {
            g.Clear(Bg);
            // Cell (2,3) covers pixels 64 to 95 across and 96 to 127 down.
            g.FillRectangle(new SolidBrush(Mark), 2 * 32, 3 * 32, 32, 32);   // BG cell (2,3)
            bg.Save(clsGlobal.BGDir + "bg.bmp", ImageFormat.Bmp);
        }
        // The files here share the real ones' names, so the labels stay the same and only the
        // colours show which folder was used.
        Elsewhere = Directory.CreateDirectory(root + "Elsewhere").FullName + Path.DirectorySeparatorChar;
        using (var other = new Bitmap(512, 768, PixelFormat.Format24bppRgb))
        using (var g = Graphics.FromImage(other))
        {
            g.Clear(Other);
            other.Save(Elsewhere + "bg.bmp", ImageFormat.Bmp);
            other.Save(Elsewhere + "tiles.bmp", ImageFormat.Bmp);
        }
    }

    /// <summary>
    /// Get returns a field's value by name, Call invokes a method by name, and Click and Mouse pass
    /// a null sender with the event arguments the handler expects.
    /// </summary>
    static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);
    static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);
    static void Click(object o, string handler) => Call(o, handler, null, EventArgs.Empty);
    static void Mouse(object o, string handler, MouseButtons b, int x, int y) => Call(o, handler, null, new MouseEventArgs(b, 1, x, y, 0));
    static Color Pixel(object f, string box, int x, int y) => ((Bitmap)((PictureBox)Get(f, box)).Image).GetPixel(x, y);
    /// <summary>
    /// Colours are compared as ARGB values because Color equality also compares whether a colour
    /// was named.
    /// </summary>
    static void Same(Color want, Color got) => Assert.Equal(want.ToArgb(), got.ToArgb());
    static string Text(object f, string label) => ((Label)Get(f, label)).Text;
    /// <summary>
    /// Returns the tileset selection as x, y, width and height in tiles.
    /// </summary>
    static int[] Selection(object f) => new[] { "m_LeftTileX", "m_LeftTileY", "m_LeftTileW", "m_LeftTileH" }.Select(n => (int)Get(f, n)).ToArray();

    // Runs a handler that shows `dialog`; once it is up, notes the folder it opened in, types `path` and presses its button.
    static string Choose(FileDialog dialog, object f, string handler, string path)
    {
        // Stays null if the dialog never ticked.
        string folder = null;
        // A Windows Forms timer ticks on the UI thread, which the dialog's modal loop keeps
        // pumping, so the tick runs while the handler is still blocked showing the dialog.
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                // Stopping first makes the tick act only once, even while DoEvents pumps messages
                // below.
                timer.Stop();
                object view = typeof(FileDialog).GetField("mwfFileView", Any).GetValue(dialog);
                folder = (string)view.GetType().GetProperty("CurrentFolder").GetValue(view);
                // Mono's dialog makes thumbnails of the .bmp files on a thread that calls this one while it holds
                // a lock that closing the dialog takes: stop it and let its last call through first
                object thumbs = view.GetType().GetField("thumbCreator", Any).GetValue(view);
                thumbs.GetType().GetField("stopped", Any).SetValue(thumbs, true);
                // Pumps messages for about 200 ms in 10 ms steps.
                for (var until = DateTime.Now.AddMilliseconds(200); DateTime.Now < until; System.Threading.Thread.Sleep(10)) Application.DoEvents();
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
            };
            // The timer must start before the click, because the click does not return until the
            // dialog closes.
            timer.Start();
            Click(f, handler);
        }
        return folder;
    }

    /// <summary>
    /// The BG, tileset and open handlers are driven through the main window's openFileDialog1.
    /// </summary>
    static string Open(object f, string handler, string path) => Choose(clsGlobal.m_frmMain.openFileDialog1, f, handler, path);

    /// <summary>
    /// The editor reaches its main window through clsGlobal, so a fresh frmMain is set there before
    /// the editor is built, giving each test its own dialogs.
    /// </summary>
    static frmSubmap Editor()
    {
        clsGlobal.m_frmMain = new frmMain();
        return new frmSubmap();
    }

    /// <summary>
    /// Loads the BG before the tileset.
    /// </summary>
    static frmSubmap Loaded()
    {
        var f = Editor();
        Open(f, "btnBG_Click", clsGlobal.BGDir + "bg.bmp");
        Open(f, "btnTileset_Click", clsGlobal.TileSetDir + "tiles.bmp");
        return f;
    }

    // Presses on the tileset at (x0,y0), drags to (x1,y1), lets go and leaves it (as the mouse does on its way to the map).
    static void Select(object f, int x0, int y0, int x1, int y1)
    {
        Mouse(f, "imgTileSet_MouseDown", MouseButtons.Left, x0, y0);
        Mouse(f, "imgTileSet_MouseMove", MouseButtons.Left, x1, y1);
        Mouse(f, "imgTileSet_MouseUp", MouseButtons.Left, x1, y1);
        // MouseLeave takes plain EventArgs, so it goes through Click.
        Click(f, "imgTileSet_MouseLeave");
    }

    /// <summary>
    /// Encodes the map image as PNG so that two editors' maps can be compared byte for byte.
    /// </summary>
    static byte[] Png(object f)
    {
        var ms = new MemoryStream();
        ((PictureBox)Get(f, "imgSubmap")).Image.Save(ms, ImageFormat.Png);
        return ms.ToArray();
    }

    /// <summary>
    /// The app's entry point blocks in its message loop. The timer clicks the menu item from inside
    /// it, notes whether a visible Submap Editor appeared, and closes every window so the entry
    /// point returns.
    /// </summary>
    [Fact]
    public void EditorStartsAndItsMainWindowOpensTheSubmapEditor()
    {
        bool opened = false;
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            clsGlobal.m_frmMain.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Submap Editor").PerformClick();
            opened = Application.OpenForms.OfType<frmSubmap>().Any(w => w.Visible);
            foreach (Form w in Application.OpenForms.OfType<frmSubmap>().ToList()) w.Close();
            clsGlobal.m_frmMain.Close();
        };
        timer.Start();
        typeof(clsGlobal).Assembly.EntryPoint.Invoke(null, null);
        timer.Dispose();
        Assert.True(opened);
    }

    /// <summary>
    /// Pixel (69,101) lies inside the marked cell (2,3), while (300,700) shows plain BG.
    /// </summary>
    [Fact]
    public void BrowseBGOpensInTheBGFolderAndShowsItUnderTheMap()
    {
        var f = Editor();
        Assert.Equal(clsGlobal.BGDir, Open(f, "btnBG_Click", clsGlobal.BGDir + "bg.bmp"));
        Assert.Equal("bg.bmp", Text(f, "lblBG"));
        Same(Mark, Pixel(f, "imgSubmap", 2 * 32 + 5, 3 * 32 + 5));
        Same(Bg, Pixel(f, "imgSubmap", 300, 700));
        Open(f, "btnBG_Click", Elsewhere + "bg.bmp");   // a BG from another folder
        Assert.Equal("bg.bmp", Text(f, "lblBG"));
        Same(Other, Pixel(f, "imgSubmap", 2 * 32 + 5, 3 * 32 + 5));
    }

    /// <summary>
    /// Once a tileset is loaded, the empty cells show tile 0 over the BG at (300,700).
    /// </summary>
    [Fact]
    public void BrowseTilesetOpensInTheTilesetFolderShowsItAndRepaintsTheMap()
    {
        var f = Editor();
        Open(f, "btnBG_Click", clsGlobal.BGDir + "bg.bmp");
        Assert.Equal(clsGlobal.TileSetDir, Open(f, "btnTileset_Click", clsGlobal.TileSetDir + "tiles.bmp"));
        Assert.Equal("tiles.bmp", Text(f, "lblTileset"));
        Same(TileColor(9), Pixel(f, "imgTileSet", 40, 40));
        Same(TileColor(0), Pixel(f, "imgSubmap", 300, 700));
        Open(f, "btnTileset_Click", Elsewhere + "tiles.bmp");   // a tileset from another folder
        Assert.Equal("tiles.bmp", Text(f, "lblTileset"));
        Same(Other, Pixel(f, "imgTileSet", 40, 40));
    }

    /// <summary>
    /// The press at (40,40) picks tile 9 at column 1, row 1. The drag to (100,70) reaches column 3
    /// and row 2, giving x 1, y 1, width 3 and height 2. Hovering at (200,200) is tile 54 = 6 * 8 +
    /// 6, with red on its left edge at x 192 and the tile's own colour inside.
    /// </summary>
    [Fact]
    public void PressSelectsATileDragWidensAndHoverHighlights()
    {
        var f = Loaded();
        Mouse(f, "imgTileSet_MouseDown", MouseButtons.Left, 40, 40);
        Same(TileColor(9), Pixel(f, "imgTile1", 16, 16));
        Mouse(f, "imgTileSet_MouseMove", MouseButtons.Left, 100, 70);
        Assert.Equal(new[] { 1, 1, 3, 2 }, Selection(f));
        Mouse(f, "imgTileSet_MouseMove", MouseButtons.None, 200, 200);
        Same(Color.Red, Pixel(f, "imgTileSet", 192, 208));
        Same(TileColor(54), Pixel(f, "imgTileSet", 208, 208));
    }

    /// <summary>
    /// Dragging above and left of the press keeps a 1x1 selection instead of a negative one, and
    /// dragging far past the tileset stops at 8x8.
    /// </summary>
    [Fact]
    public void SelectionStaysBetweenOneAndEightTiles()
    {
        var f = Editor();
        Mouse(f, "imgTileSet_MouseDown", MouseButtons.Left, 40, 40);
        Mouse(f, "imgTileSet_MouseMove", MouseButtons.Left, 5, 5);
        Assert.Equal(new[] { 1, 1, 1, 1 }, Selection(f));
        Mouse(f, "imgTileSet_MouseMove", MouseButtons.Left, 1000, 1000);
        Assert.Equal(new[] { 1, 1, 8, 8 }, Selection(f));
    }

    /// <summary>
    /// Selecting (40,40) to (70,70) gives the 2x2 block 9,10,17,18, indexed [x,y] and stamped from
    /// cell (3,4). Dragging on with the button down paints only the block's first tile, 9, at
    /// (10,20).
    /// </summary>
    [Fact]
    public void ClickStampsTheBlockAndDragPaintsItsFirstTile()
    {
        var f = Loaded();
        Select(f, 40, 40, 70, 70);
        Mouse(f, "imgSubmap_MouseDown", MouseButtons.Left, 3 * 32 + 5, 4 * 32 + 5);
        Mouse(f, "imgSubmap_MouseMove", MouseButtons.Left, 10 * 32 + 5, 20 * 32 + 5);
        var map = (int[,])Get(f, "m_TileMap");
        Assert.Equal(new[] { 9, 10, 17, 18, 9 }, new[] { map[3, 4], map[4, 4], map[3, 5], map[4, 5], map[10, 20] });
        Same(TileColor(18), Pixel(f, "imgSubmap", 4 * 32 + 16, 5 * 32 + 16));
        Same(TileColor(9), Pixel(f, "imgSubmap", 10 * 32 + 16, 20 * 32 + 16));
    }

    /// <summary>
    /// Stamping at the last cell (15,23) writes only 9 there, because the block's other three cells
    /// fall outside the 16x24 grid, and dragging to (16,24) writes nothing.
    /// </summary>
    [Fact]
    public void CellsPast16By24AreLeftAlone()
    {
        var f = Editor();
        Select(f, 40, 40, 70, 70);
        Mouse(f, "imgSubmap_MouseDown", MouseButtons.Left, 15 * 32 + 5, 23 * 32 + 5);
        Mouse(f, "imgSubmap_MouseMove", MouseButtons.Left, 16 * 32 + 5, 24 * 32 + 5);
        var map = (int[,])Get(f, "m_TileMap");
        Assert.Equal(9, map[15, 23]);
        Assert.Equal(1, map.Cast<int>().Count(n => n != 0));
    }

    [Fact]
    public void SaveWritesTheNamesThenTheTileBytesRowByRow()
    {
        var f = Loaded();
        var map = (int[,])Get(f, "m_TileMap");
        // Cell (x,y) gets (x + 16y) % 61, so byte i of the file must be cell (i % 16, i / 16),
        // with rows written in order and x varying fastest.
        for (int i = 0; i < 384; i++) map[i % 16, i / 16] = i % 61;
        Assert.Equal(clsGlobal.SubmapDir, Choose((FileDialog)Get(f, "saveFileDialog1"), f, "saveToolStripMenuItem_Click", clsGlobal.SubmapDir + "save.gls"));
        // The file begins with both file names, each ending in CRLF, followed by one byte per
        // cell.
        byte[] head = Encoding.ASCII.GetBytes("bg.bmp\r\ntiles.bmp\r\n");
        byte[] file = File.ReadAllBytes(clsGlobal.SubmapDir + "save.gls");
        Assert.Equal(head.Concat(Enumerable.Range(0, 384).Select(i => (byte)(i % 61))), file);
    }

    [Fact]
    public void OpenReadsASavedMapBackAsItWasPainted()
    {
        var painted = Loaded();
        // The press at tile (1,0) and drag to (2,1) select tiles 1,2,9,10. That block is then
        // stamped over the marked BG cell (2,3), so tile 1's magenta half is included in the round
        // trip.
        Select(painted, 40, 5, 70, 40);
        Mouse(painted, "imgSubmap_MouseDown", MouseButtons.Left, 2 * 32 + 5, 3 * 32 + 5);
        Mouse(painted, "imgSubmap_MouseMove", MouseButtons.Left, 15 * 32 + 5, 23 * 32 + 5);
        Choose((FileDialog)Get(painted, "saveFileDialog1"), painted, "saveToolStripMenuItem_Click", clsGlobal.SubmapDir + "trip.gls");

        var f = new frmSubmap();   // a second Submap Editor from the same main window
        Assert.Equal(clsGlobal.SubmapDir, Open(f, "openToolStripMenuItem_Click", clsGlobal.SubmapDir + "trip.gls"));
        Assert.Equal(new[] { "bg.bmp", "tiles.bmp" }, new[] { Text(f, "lblBG"), Text(f, "lblTileset") });
        Assert.Equal((int[,])Get(painted, "m_TileMap"), (int[,])Get(f, "m_TileMap"));
        // Comparing the PNGs checks that the reopened editor also reloads the images and repaints
        // them the same way.
        Assert.Equal(Png(painted), Png(f));
    }

    [Fact]
    public void PaintSubmapKeysMagentaOutOverTheBGCell()
    {
        var map = new int[16, 24];
        // Tile 1 sits on the marked cell, so its magenta left half shows the Mark BG at x 69, and
        // its right half shows tile 1's colour at x 89. Unset cells stay tile 0, which (0,0)
        // shows.
        map[2, 3] = 1;
        map[15, 23] = 63;
        var shown = new Bitmap(512, 768);
        using (var g = Graphics.FromImage(shown))
            clsGlobal.PaintSubmap(new Bitmap(clsGlobal.BGDir + "bg.bmp"), new Bitmap(clsGlobal.TileSetDir + "tiles.bmp"), g, map);
        Same(Mark, shown.GetPixel(2 * 32 + 5, 3 * 32 + 5));
        Same(TileColor(1), shown.GetPixel(2 * 32 + 25, 3 * 32 + 5));
        Same(TileColor(63), shown.GetPixel(511, 767));
        Same(TileColor(0), shown.GetPixel(0, 0));
    }
}
