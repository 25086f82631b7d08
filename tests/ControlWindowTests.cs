/*
 * Drives the game's start and its control window as a user would, each test against its own
 * temporary folders of submaps, backgrounds and tilesets, which the constructor creates and
 * Dispose deletes. Private controls are reached by reflection through Field, and levels and
 * bitmaps are written in the editor's formats. Load selects a level and clicks the load button,
 * then returns the log for assertions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GuardianLegend;
using Xunit;

// The game's start and its control window, as a user drives them.
public unsafe class ControlWindowTests : IDisposable
{
    /// <summary>
    /// Set only by ExitCallback, so the start-up test can see that running the exit list called the
    /// function it registered.
    /// </summary>
    static bool exitCallbackRan;

    readonly string dir = Path.Combine(Path.GetTempPath(), "glcontrol" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
    readonly frmControl form;

    public ControlWindowTests()
    {
        // The folders are static, so each test points them at its own directory before building
        // the form.
        frmControl.SubmapDir = dir + "Submaps" + Path.DirectorySeparatorChar;
        frmControl.BGDir = dir + "BGs" + Path.DirectorySeparatorChar;
        frmControl.TileSetDir = dir + "TileSets" + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(frmControl.SubmapDir);
        Directory.CreateDirectory(frmControl.BGDir);
        Directory.CreateDirectory(frmControl.TileSetDir);
        form = new frmControl();
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(dir, true);
    }

    static T Field<T>(object o, string name)
    {
        // GetField returns null for a wrong name, which makes GetValue throw, so a renamed control
        // fails the test here.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static void ExitCallback()
    {
        exitCallbackRan = true;
    }

    // A level in the editor's .gls layout: BG line, tileset line, 16×24 tile bytes row by row.
    void SaveLevel(string name, string bg, string tileSet, int x, int y, byte tile)
    {
        byte[] tiles = new byte[16 * 24];
        // Row by row: the cell at (2, 5) lands at index 5 * 16 + 2 = 82.
        tiles[y * 16 + x] = tile;
        using (FileStream fs = new FileStream(frmControl.SubmapDir + name, FileMode.Create))
        {
            byte[] names = Encoding.UTF8.GetBytes(bg + "\r\n" + tileSet + "\r\n");
            fs.Write(names, 0, names.Length);
            fs.Write(tiles, 0, tiles.Length);
        }
    }

    static void SaveBitmap(string path, int w, int h, Color color, Rectangle part, Color partColor)
    {
        using (Bitmap bmp = new Bitmap(w, h))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(color);
            // With Rectangle.Empty nothing is painted over, which gives a plain single-colour
            // image.
            g.FillRectangle(new SolidBrush(partColor), part);
            bmp.Save(path, ImageFormat.Bmp);
        }
    }

    string Load(string level)
    {
        form.Show();
        // Setting null clears the selection, which is how the test reaches the nothing-selected
        // message.
        Field<ListBox>(form, "lstShooterLevels").SelectedItem = level;
        Field<Button>(form, "cmdLoadLevel").PerformClick();
        return form.txtLog.Text;
    }

    [Fact]
    public void StartRegistersTheModuleOpensTheControlWindowAndRunsTheExitListsAtTheEnd()
    {
        string title = null;
        Icon icon = null;
        EventHandler idle = null;
        // Once the message loop goes idle, the handler unhooks itself and closes the first open
        // window, which ends Application.Run so that the entry point returns its result.
        idle = (s, e) =>
        {
            Application.Idle -= idle;
            Form window = Application.OpenForms[0];
            title = window.Text;
            icon = window.Icon;
            window.Close();
        };
        Application.Idle += idle;
        object result = typeof(frmControl).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        Assert.Equal(0, result);
        Assert.Equal("GL Control", title);
        Assert.Equal(16, icon.Width);
        Assert.Equal(1, Module1.exitArmed);

        // Taking the static method's address registers it on the process exit list, and the flag
        // checks that OnDomainUnload reached it.
        Module1._atexit_m(&ExitCallback);
        Module1.OnDomainUnload(null, EventArgs.Empty);
        Assert.True(exitCallbackRan);
    }

    [Fact]
    public void LevelSelectListsTheSubmapsTheEditorSaved()
    {
        SaveLevel("b.gls", "bg.bmp", "ts.bmp", 0, 0, 0);
        SaveLevel("a.gls", "bg.bmp", "ts.bmp", 0, 0, 0);
        File.WriteAllText(frmControl.SubmapDir + "notes.txt", "");
        form.Show();
        ListBox levels = Field<ListBox>(form, "lstShooterLevels");
        Assert.Equal(new object[] { "a.gls", "b.gls" }, new object[] { levels.Items[0], levels.Items[1] });
        Assert.Equal(2, levels.Items.Count);
    }

    [Fact]
    public void LoadDrawsTheBGAndEachTileAtIts32PixelCell()
    {
        SaveBitmap(frmControl.BGDir + "bg.bmp", 512, 768, Color.Blue, Rectangle.Empty, Color.Blue);
        // The sheet is 256 / 32 = 8 tiles wide, so tile 9 sits at column 9 % 8 = 1 and row 9 / 8 =
        // 1, which is the lime square at (32, 32); the magenta elsewhere is the colour key.
        SaveBitmap(frmControl.TileSetDir + "ts.bmp", 256, 256, Color.Magenta, new Rectangle(32, 32, 32, 32), Color.Lime);
        SaveLevel("level.gls", "bg.bmp", "ts.bmp", 2, 5, 9);
        Assert.Contains("Loaded level.gls", Load("level.gls"));
        Assert.Equal(0x00FF00, GameTests.getpixel(form.frameBitmap, 2 * 32, 5 * 32));
        Assert.Equal(0x00FF00, GameTests.getpixel(form.frameBitmap, 2 * 32 + 31, 5 * 32 + 31));
        // The next cell to the right shows blue, so only the copied tile covers the background.
        Assert.Equal(0x0000FF, GameTests.getpixel(form.frameBitmap, 3 * 32, 5 * 32));
        Assert.Equal(0x0000FF, GameTests.getpixel(form.frameBitmap, 0, 0));
    }

    [Fact]
    public void LoadSaysWhyWithNothingSelectedOrAMissingBG()
    {
        SaveLevel("level.gls", "missing.bmp", "ts.bmp", 0, 0, 0);
        Assert.Contains("No level selected", Load(null));
        Assert.Contains("cannot load BG missing.bmp", Load("level.gls"));
        // A failed load leaves no frame bitmap behind.
        Assert.True(form.frameBitmap == null);
    }

    [Fact]
    public void CheckBoxesSetTheDrawingFlags()
    {
        Field<CheckBox>(form, "chkShowCollision").Checked = true;
        Field<CheckBox>(form, "chkTethers").Checked = true;
        Assert.True(Module1.SHOW_COLLISION_BOX && Module1.SHOW_CHILD_TETHERS);
        Field<CheckBox>(form, "chkShowCollision").Checked = false;
        Assert.False(Module1.SHOW_COLLISION_BOX);
    }
}
