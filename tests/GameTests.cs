/*
 * Exercises Module1's native game routines by laying out their structures byte by byte in zeroed
 * memory from Module1.@new, poking fields at fixed offsets, calling a routine and reading the
 * offsets back. Block, SetList and Frames build the raw objects: a list header of begin, end and
 * capacity pointers at offsets 4, 8 and 12, and 48-byte frames whose strings come from
 * ConstructString. Count and Text read them back. Pointers are written and read as 4-byte ints,
 * matching the 4-byte spacing of those header fields. Parallel runs are disabled for the assembly
 * because the last test changes Module1's static startup state.
 */
using System;
using System.Runtime.InteropServices;
using GlEdit.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Module1's routines run on native memory from the game's own @new, through the stand-in library.
public unsafe class GameTests
{
    /// <summary>
    /// Reads back pixels that Module1's drawing routines wrote, so each drawing test can check
    /// exact colours.
    /// </summary>
    [DllImport("glnative")]
    internal static extern int getpixel(BITMAP* bmp, int x, int y);

    /// <summary>
    /// Every byte is zeroed, so any field a test does not set reads as 0 or null; an untouched list
    /// header therefore has count 0.
    /// </summary>
    internal static byte* Block(int size)
    {
        byte* p = (byte*)Module1.@new((uint)size);
        for (int i = 0; i < size; i++)
        {
            p[i] = 0;
        }

        return p;
    }

    // A list: begin at 4, end at 8, end of capacity at 12.
    static void SetList(byte* list, byte* begin, int count, int capacity, int stride)
    {
        *(int*)(list + 4) = (int)begin;
        *(int*)(list + 8) = (int)(begin + count * stride);
        *(int*)(list + 12) = (int)(begin + capacity * stride);
    }

    /// <summary>
    /// Divides the bytes between begin and end by the element size; two 48-byte frames give 96 / 48
    /// = 2.
    /// </summary>
    static int Count(byte* list, int stride)
    {
        return (*(int*)(list + 8) - *(int*)(list + 4)) / stride;
    }

    /// <summary>
    /// The text is copied to a temporary ANSI buffer, which is freed once the string has been
    /// constructed in the slot; later reads through Text must not depend on that buffer.
    /// </summary>
    static void MakeString(byte* slot, string text)
    {
        IntPtr chars = Marshal.StringToHGlobalAnsi(text);
        Module1.ConstructString((std.basic_string*)slot, (sbyte*)chars);
        Marshal.FreeHGlobal(chars);
    }

    /// <summary>
    /// Reads the string's characters up to their terminating zero into a managed string.
    /// </summary>
    static string Text(byte* slot)
    {
        return new string(Module1.GetStringChars((std.basic_string*)slot));
    }

    // 48-byte frames: a float at 0, a bitmap index at 16, a string at 20.
    static byte* Frames(int capacity, params float[] values)
    {
        byte* p = Block(capacity * 48);
        // Slots beyond the given values get -1 and the string "f-1", so every slot up to the
        // capacity holds a constructed string, not only the live ones.
        for (int i = 0; i < capacity; i++)
        {
            *(float*)(p + i * 48) = i < values.Length ? values[i] : -1f;
            // The string is "f" followed by the float, so 6f gives "f6"; later tests use these
            // strings to tell which frame was copied.
            MakeString(p + i * 48 + 20, "f" + (i < values.Length ? values[i] : -1f));
        }

        return p;
    }

    /// <summary>
    /// The rectangle's corners are inclusive, so w - 1 and h - 1 cover the whole bitmap.
    /// </summary>
    static BITMAP* Filled(int w, int h, int color)
    {
        BITMAP* bmp = Module1.create_bitmap(w, h);
        Module1.rectfill(bmp, 0, 0, w - 1, h - 1, color);
        return bmp;
    }

    /// <summary>
    /// The limit at offset 24 is 1000. 990 + 25 = 1015 is clamped to 1000, and 10 - 25 = -15 is
    /// clamped to 0, but setting 2000 directly keeps 2000. The stream pointer at 104 and flag at
    /// 108 must both be zero after two stops in a row, with the second stop doing no harm.
    /// </summary>
    [Fact]
    public void EngineScrollClampsOnAddNotOnSetAndStopsItsStreamOnce()
    {
        GameEngine* engine = (GameEngine*)Block(112);
        *(float*)((byte*)engine + 24) = 1000f;
        Module1.SetEngineScroll(engine, 990f);
        Module1.AddEngineScroll(engine, 25f);
        Assert.Equal(1000f, Module1.GetEngineScroll(engine));
        Module1.SetEngineScroll(engine, 10f);
        Module1.AddEngineScroll(engine, -25f);
        Assert.Equal(0f, Module1.GetEngineScroll(engine));
        Module1.SetEngineScroll(engine, 2000f);
        Assert.Equal(2000f, Module1.GetEngineScroll(engine));

        *(int*)((byte*)engine + 104) = (int)Block(16);
        *((byte*)engine + 108) = 1;
        Module1.StopEngineStream(engine);
        Module1.StopEngineStream(engine);
        Assert.Equal(0, *(int*)((byte*)engine + 104));
        Assert.Equal(0, *((byte*)engine + 108));
    }

    /// <summary>
    /// Health is at 68 and the shown value at 120. With dt 0.5 the step is 24, larger than the gap
    /// from 80 to 70, so it stops at 70. With dt 0.25, 50 moves by 12 to 62. With dt 1, a step of
    /// 48 from 62 would pass 70, so it stops at 70.
    /// </summary>
    [Fact]
    public void DisplayedHealthMoves48ASecondTowardsTheRealOneAndStopsThere()
    {
        PlayerEntity* player = (PlayerEntity*)Block(124);
        float* health = (float*)((byte*)player + 68);
        float* shown = (float*)((byte*)player + 120);
        *health = 70f;
        *shown = 80f;
        Assert.Equal(1, Module1.UpdatePlayerEntity(player, 0.5f, 0f));
        Assert.Equal(70f, *shown);
        *shown = 50f;
        Module1.UpdatePlayerEntity(player, 0.25f, 0f);
        Assert.Equal(62f, *shown);
        Module1.UpdatePlayerEntity(player, 1f, 0f);
        Assert.Equal(70f, *shown);
    }

    /// <summary>
    /// Taking 3 from a new meteor leaves -2, so it starts at 1. There is no floor at zero, and the
    /// next update returns 0 to report the entity gone.
    /// </summary>
    [Fact]
    public void HealthMayGoNegativeAndTheEntityIsThenGone()
    {
        Entity* entity = Module1.CreateMeteorEnemy(0f, 0f, 0, 0, 0, 0);
        Module1.ReduceEntityHealth(entity, 3f);
        Assert.Equal(-2f, *(float*)((byte*)entity + 68));
        Assert.Equal(0, Module1.UpdateMeteorEnemy((MeteorEnemy*)entity, 0.1f, 0f));
        Module1.ReleaseEnemyEntity((EnemyEntity*)entity);
    }

    /// <summary>
    /// At (10,20) the box ends at (26,36), which is 16 wide and 16 high. Setting the status at
    /// offset 84 to 2 makes the same call write an all-zero box.
    /// </summary>
    [Fact]
    public void ShooterBoundsAreEmptyWithStatus2AndTheBoxOtherwise()
    {
        Entity* entity = Module1.CreateRedShipEnemy(10f, 20f, 0, 0, 0, 0);
        float* box = (float*)Block(16);
        Module1.GetShooterBounds((ShooterPlayer*)entity, (BoundingBox*)box, 0.5f);
        Assert.Equal(new[] { 10f, 20f, 26f, 36f }, new[] { box[0], box[1], box[2], box[3] });
        *(int*)((byte*)entity + 84) = 2;
        Module1.GetShooterBounds((ShooterPlayer*)entity, (BoundingBox*)box, 0.5f);
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { box[0], box[1], box[2], box[3] });
    }

    /// <summary>
    /// All four kinds get the same creation arguments and the same update. Each must end at
    /// (25,42), keep 1 at offset 100 and the last creation argument, 6, at offset 116, and return
    /// 1.
    /// </summary>
    [Fact]
    public void TheFourEnemiesAreCreatedAndUpdated()
    {
        Entity*[] enemies =
        {
            Module1.CreateShipCurvePathEnemy(10f, 20f, 30, 40, 5, 6),
            Module1.CreateMeteorEnemy(10f, 20f, 30, 40, 5, 6),
            Module1.CreateRedShipEnemy(10f, 20f, 30, 40, 5, 6),
            Module1.CreateMetalRingEnemy(10f, 20f, 30, 40, 5, 6),
        };
        int[] alive =
        {
            Module1.UpdateEnemyEntity((EnemyEntity*)enemies[0], 0.5f, 2f),
            Module1.UpdateMeteorEnemy((MeteorEnemy*)enemies[1], 0.5f, 2f),
            Module1.UpdateRedShipEnemy((RedShipEnemy*)enemies[2], 0.5f, 2f),
            Module1.UpdateMetalRingEnemy((MetalRingEnemy*)enemies[3], 0.5f, 2f),
        };
        foreach (Entity* enemy in enemies)
        {
            Assert.Equal(25f, *(float*)((byte*)enemy + 4));
            Assert.Equal(42f, *(float*)((byte*)enemy + 8));
            Assert.Equal(1, *(int*)((byte*)enemy + 100));
            Assert.Equal(6, *(int*)((byte*)enemy + 116));
            Module1.ReleaseEnemyEntity((EnemyEntity*)enemy);
        }

        Assert.Equal(new[] { 1, 1, 1, 1 }, alive);
    }

    /// <summary>
    /// Entries are 32 bytes, so index 2 is at entries + 64. Index 3 equals the count, and the call
    /// still returns begin + 3 * 32 = entries + 96. The same header read with strides 12 and 48
    /// gives the touch and frame counts.
    /// </summary>
    [Fact]
    public void ListCountsAndIndexingInAndOutOfRange()
    {
        byte* list = Block(16);
        Assert.Equal(0u, Module1.GetEnemyCreationCount((std.EnemyCreationList*)list));
        byte* entries = Block(3 * 32);
        SetList(list, entries, 3, 3, 32);
        Assert.Equal(3u, Module1.GetEnemyCreationCount((std.EnemyCreationList*)list));
        Assert.Equal((IntPtr)(entries + 64), (IntPtr)Module1.GetEnemyCreationAt((std.EnemyCreationList*)list, 2));
        Assert.Equal((IntPtr)(entries + 96), (IntPtr)Module1.GetEnemyCreationAt((std.EnemyCreationList*)list, 3));
        SetList(list, entries, 5, 5, 12);
        Assert.Equal(5u, Module1.GetTouchEntryCount((std.TouchEntryList*)list));
        SetList(list, entries, 2, 2, 48);
        Assert.Equal(2u, Module1.GetAnimFrameCount((std.AnimFrameList*)list));

        // An animation is 60 bytes, with its frame list header at 4 to 12 and its current index at
        // 52. With no frames the lookup gives null; with index 1 it gives the second frame, whose
        // float is 2.
        byte* animation = Block(60);
        Assert.True(Module1.GetAnimationFrameAt((Animation*)animation) == null);
        SetList(animation, Frames(2, 1f, 2f), 2, 2, 48);
        *(int*)(animation + 52) = 1;
        Assert.Equal(2f, *(float*)Module1.GetAnimationFrameAt((Animation*)animation));
    }

    /// <summary>
    /// Clearing must destroy each entry's string, which then reads back empty, and must zero all
    /// three header pointers.
    /// </summary>
    [Fact]
    public void ClearingDestroysEachEntryAndEmptiesTheList()
    {
        byte* list = Block(16);
        byte* entries = Block(2 * 32);
        MakeString(entries, "a");
        MakeString(entries + 32, "b");
        SetList(list, entries, 2, 2, 32);
        Module1.ClearEnemyCreationList((std.EnemyCreationList*)list);
        Assert.Equal("", Text(entries + 32));
        Assert.Equal(0, *(int*)(list + 4) | *(int*)(list + 8) | *(int*)(list + 12));

        // The animation's name string is at offset 16. Clearing the animation list destroys that
        // name, releases the animation's own frame list so its begin at 4 reads 0, and empties the
        // outer list.
        byte* animations = Block(60);
        SetList(animations, Frames(1, 1f), 1, 1, 48);
        MakeString(animations + 16, "walk");
        SetList(list, animations, 1, 1, 60);
        Module1.ClearAnimationList((std.AnimationList*)list);
        Assert.Equal("", Text(animations + 16));
        Assert.Equal(0, *(int*)(animations + 4));
        Assert.Equal(0, *(int*)(list + 4));
    }

    /// <summary>
    /// A count of 0 returns the start unchanged. A count of 3 writes 7 into slots 0 to 2, returns
    /// slots + 3 and leaves slots[3] at its zero.
    /// </summary>
    [Fact]
    public void FillWritesCountSlotsAndMovesKeepOverlappingRanges()
    {
        int* slots = (int*)Block(6 * 4);
        int value = 7;
        Assert.Equal((IntPtr)slots, (IntPtr)Module1.FillSpritePointers(null, (Sprite**)slots, 0, (Sprite**)&value));
        Assert.Equal((IntPtr)(slots + 3), (IntPtr)Module1.FillSpritePointers(null, (Sprite**)slots, 3, (Sprite**)&value));
        Assert.Equal(new[] { 7, 7, 7, 0 }, new[] { slots[0], slots[1], slots[2], slots[3] });

        for (int i = 0; i < 6; i++)
        {
            slots[i] = i;
        }

        // The range 0,1,2 moves so that it ends at slot 5, which overlaps its own source. Copying
        // from the back gives 0,1,0,1,2,5; a front-to-back copy would overwrite slot 2 before
        // reading it.
        Module1.MoveEntityRangeRight((Entity**)slots, (Entity**)(slots + 3), (Entity**)(slots + 5));
        Assert.Equal(new[] { 0, 1, 0, 1, 2, 5 }, new[] { slots[0], slots[1], slots[2], slots[3], slots[4], slots[5] });
        // Moving left onto an overlapping range copies front to back: slots 2 to 4 hold 0,1,2 and
        // land in slots 0 to 2.
        Module1.MoveEntityRangeLeft(null, (Entity**)(slots + 2), (Entity**)(slots + 5), (Entity**)slots);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { slots[0], slots[1], slots[2] });
    }

    [Fact]
    public void CopiesForwardAndBackAssignStringsAndFields()
    {
        // Each 32-byte entry has its string at 0 and an int at 28.
        byte* entries = Block(4 * 32);
        for (int i = 0; i < 4; i++)
        {
            MakeString(entries + i * 32, "e" + i);
            *(int*)(entries + i * 32 + 28) = i;
        }

        // Entries 0 and 1 are assigned to entries 2 and 3, so entry 3 gets "e1", and its int at 96
        // + 28 = 124 becomes 1.
        Module1.CopyEnemyCreationRange((EnemyCreationEntry*)entries, (EnemyCreationEntry*)(entries + 64), (EnemyCreationEntry*)(entries + 64));
        Assert.Equal("e1", Text(entries + 96));
        Assert.Equal(1, *(int*)(entries + 124));
        // The entries are now e0,e1,e0,e1. Copying 0 to 2 backwards so the copy ends at entry 4
        // sets entry 3 = e0, then 2 = e1, then 1 = e0, giving e0,e0,e1,e0.
        Module1.CopyEnemyCreationRangeBack((EnemyCreationEntry*)entries, (EnemyCreationEntry*)(entries + 96), (EnemyCreationEntry*)(entries + 128));
        Assert.Equal(new[] { "e0", "e0", "e1", "e0" }, new[] { Text(entries), Text(entries + 32), Text(entries + 64), Text(entries + 96) });

        byte* frames = Frames(4, 1f, 2f, 3f, 4f);
        // Frames 0 and 1 (1f, 2f) are assigned to frames 2 and 3, so frame 3 at 144 gets 2f and
        // "f2", and the frames become 1,2,1,2.
        Module1.CopyAnimFrames((AnimFrame*)frames, (AnimFrame*)(frames + 96), (AnimFrame*)(frames + 96));
        Assert.Equal(2f, *(float*)(frames + 144));
        Assert.Equal("f2", Text(frames + 144 + 20));
        // Frames 0 and 1 move so that they end at frame 3, back to front, which gives 1,1,2 in the
        // first three frames.
        Module1.MoveAnimFrameRangeBack((AnimFrame*)frames, (AnimFrame*)(frames + 96), (AnimFrame*)(frames + 144), default, default, default);
        Assert.Equal(new[] { 1f, 1f, 2f }, new[] { *(float*)frames, *(float*)(frames + 48), *(float*)(frames + 96) });
    }

    /// <summary>
    /// The three branches depend on the left list's live count and capacity against the two frames
    /// on the right, which hold 5 and 6. The string of frame 1 is at 48 + 20 = 68.
    /// </summary>
    [Fact]
    public void AssignAnimFrameListReusesCopiesIntoCapacityOrReallocates()
    {
        byte* right = Block(16);
        SetList(right, Frames(2, 5f, 6f), 2, 2, 48);
        byte* left = Block(16);

        // Enough live frames: copied over, the tail destroyed.
        SetList(left, Frames(3, 1f, 2f, 3f), 3, 3, 48);
        Module1.AssignAnimFrameList((std.AnimFrameList*)left, (std.AnimFrameList*)right);
        Assert.Equal(2, Count(left, 48));
        Assert.Equal("f6", Text((byte*)*(int*)(left + 4) + 68));

        // Room in the capacity: one copied over, one constructed.
        SetList(left, Frames(3, 1f), 1, 3, 48);
        Module1.AssignAnimFrameList((std.AnimFrameList*)left, (std.AnimFrameList*)right);
        Assert.Equal(2, Count(left, 48));
        Assert.Equal(6f, *(float*)((byte*)*(int*)(left + 4) + 48));
        Assert.Equal("f6", Text((byte*)*(int*)(left + 4) + 68));

        // No room: freed and reallocated.
        byte* small = Frames(1, 1f);
        SetList(left, small, 1, 1, 48);
        Module1.AssignAnimFrameList((std.AnimFrameList*)left, (std.AnimFrameList*)right);
        Assert.NotEqual((int)small, *(int*)(left + 4));
        Assert.Equal(2, Count(left, 48));
        Assert.Equal("f5", Text((byte*)*(int*)(left + 4) + 20));

        // An empty right-hand list empties this one.
        Module1.AssignAnimFrameList((std.AnimFrameList*)left, (std.AnimFrameList*)Block(16));
        Assert.Equal(0, Count(left, 48));

        // Reserving zero frames on the now-empty list returns false, and all three header pointers
        // read zero.
        Assert.False(Module1.ReserveAnimFrames((std.AnimFrameList*)left, 0));
        Assert.Equal(0, *(int*)(left + 4) | *(int*)(left + 8) | *(int*)(left + 12));
    }

    [Fact]
    public void StarsAreTheSpriteOrA2x2Rectangle()
    {
        // 816 bytes hold 100 stars as x,y float pairs from offset 8, followed by the sprite
        // pointer at 8 + 100 * 8 = 808 and its flag at 812. Every star except the first is moved
        // to (-10,-10), off the bitmap.
        StarField* stars = (StarField*)Block(816);
        for (int i = 0; i < 100; i++)
        {
            *(float*)((byte*)stars + 8 + i * 8) = -10f;
            *(float*)((byte*)stars + 12 + i * 8) = -10f;
        }

        *(float*)((byte*)stars + 8) = 3f;
        *(float*)((byte*)stars + 12) = 4f;
        BITMAP* dst = Module1.create_bitmap(16, 16);
        Module1.DrawStarField(stars, dst);
        int color = Module1.makecol(35, 0, 133);
        // Without a sprite the star is a 2x2 rectangle covering (3,4) to (4,5), so (5,6) stays 0.
        Assert.Equal(new[] { color, color, 0 }, new[] { getpixel(dst, 3, 4), getpixel(dst, 4, 5), getpixel(dst, 5, 6) });

        Module1.clear_bitmap(dst);
        *(int*)((byte*)stars + 808) = (int)Filled(1, 1, 0x123456);
        *((byte*)stars + 812) = 1;
        Module1.DrawStarField(stars, dst);
        // With the 1x1 sprite set and its flag on, only (3,4) is coloured.
        Assert.Equal(new[] { 0x123456, 0 }, new[] { getpixel(dst, 3, 4), getpixel(dst, 4, 5) });
        Module1.DestroyStarField(stars);
    }

    [Fact]
    public void SubMapGridDrawsTheBGThenTileNAtItsCell()
    {
        // The BG bitmap is at 0 and tile 0's and tile 1's bitmaps are at 392 and 400.
        byte* map = Block(904);
        *(int*)map = (int)Filled(512, 768, 0x0000FF);
        *(int*)(map + 392) = (int)Filled(32, 32, 0xFF00FF);
        *(int*)(map + 400) = (int)Filled(32, 32, 0x00FF00);
        // Grid bytes start at 4 with 24 per column, so cell (2,5) is at 4 + 2 * 24 + 5.
        map[4 + 2 * 24 + 5] = 1;
        BITMAP* dst = Module1.create_bitmap(512, 768);
        Module1.DrawSubMapGrid((SubMap*)map, dst, 0, 0);
        // Tile 1 covers x 64 to 95 and y 160 to 191, so x 96 shows the BG again. Cell (0,0) holds
        // tile 0, yet the test expects the BG colour there.
        Assert.Equal(0x00FF00, getpixel(dst, 2 * 32, 5 * 32));
        Assert.Equal(0x00FF00, getpixel(dst, 2 * 32 + 31, 5 * 32 + 31));
        Assert.Equal(0x0000FF, getpixel(dst, 2 * 32 + 32, 5 * 32));
        Assert.Equal(0x0000FF, getpixel(dst, 0, 0));
    }

    [Fact]
    public void SpriteDrawsItsAnimationElseItsFirstBitmapElseNothing()
    {
        // An 84-byte sprite with no bitmap list and no animation draws nothing.
        byte* sprite = Block(84);
        BITMAP* dst = Module1.create_bitmap(16, 16);
        Module1.DrawSpriteAt((Sprite*)sprite, dst, 1, 1);
        Assert.Equal(0, getpixel(dst, 1, 1));

        byte* bitmaps = Block(16);
        int* slots = (int*)Block(8);
        slots[0] = (int)Filled(2, 2, 0x111111);
        slots[1] = (int)Filled(2, 2, 0x222222);
        // The bitmap list holds two 4-byte bitmap pointers, and its header's address goes into the
        // sprite at offset 36. With no animation, the first bitmap is drawn.
        SetList(bitmaps, (byte*)slots, 2, 2, 4);
        *(int*)(sprite + 36) = (int)bitmaps;
        Module1.DrawSpriteAt((Sprite*)sprite, dst, 1, 1);
        Assert.Equal(0x111111, getpixel(dst, 1, 1));

        byte* animation = Block(60);
        // The frame's int 3 at offset 4 moves the draw from x 1 to x 4, and its index 1 at offset
        // 16 picks the second bitmap.
        byte* frame = Frames(1, 0f);
        *(int*)(frame + 4) = 3;
        *(int*)(frame + 16) = 1;
        SetList(animation, frame, 1, 1, 48);
        *(int*)(sprite + 60) = (int)animation;
        Module1.DrawSpriteAt((Sprite*)sprite, dst, 1, 1);
        Assert.Equal(0x222222, getpixel(dst, 4, 1));
    }

    [Fact]
    public void ClearSpriteQueueTakesEveryEntryOff()
    {
        byte* sprite = Block(84);
        // Each of the four 28-byte blocks begins with a string. The queue at sprite + 64 has its
        // block map at 68, map size 4 at 72, start 3 at 76 and count 2 at 80.
        int* map = (int*)Block(4 * 4);
        for (int i = 0; i < 4; i++)
        {
            map[i] = (int)Block(28);
            MakeString((byte*)map[i], "anim" + i);
        }

        *(int*)(sprite + 64 + 4) = (int)map;
        *(int*)(sprite + 64 + 8) = 4;
        *(int*)(sprite + 64 + 12) = 3;
        *(int*)(sprite + 64 + 16) = 2;
        // With start 3 and count 2 in a 4-slot map, the entries sit in slots 3 and 0, wrapping
        // round. The test expects both emptied, slots 1 and 2 kept, and the start and count set to
        // zero.
        Module1.ClearSpriteQueue((Sprite*)sprite);
        Assert.Equal(0, *(int*)(sprite + 80));
        Assert.Equal(0, *(int*)(sprite + 76));
        Assert.Equal(new[] { "anim1", "anim2", "", "" }, new[] { Text((byte*)map[1]), Text((byte*)map[2]), Text((byte*)map[3]), Text((byte*)map[0]) });
        // Releasing the queue frees its map and zeroes the map pointer.
        Module1.ReleaseSpriteQueue((std.AnimQueue*)(sprite + 64));
        Assert.Equal(0, *(int*)(sprite + 68));
    }

    [Fact]
    public void FileSeeksReturnMinusOneForANullFile()
    {
        // Each of the eight seek variants must return -1 when given no file.
        Assert.Equal(new[] { -1, -1, -1, -1, -1, -1, -1, -1 }, new[]
        {
            Module1.SeekFileSafe(null, 0, 0), Module1.SeekFileSafeAlt(null, 0, 0), Module1.SeekFileSafeB(null, 0, 0),
            Module1.SeekFileSafeC(null, 0, 0), Module1.SeekFileSafeD(null, 0, 0), Module1.SeekFileSafeE(null, 0, 0),
            Module1.SeekFileSafeF(null, 0, 0), Module1.SeekFileSafeG(null, 0, 0),
        });
    }

    [Fact]
    public void ModuleRegistrationKeepsItsCountBalancedWhenAStepThrows()
    {
        // Forcing the startup state to __initializing makes RegisterCppModule throw. The test only
        // needs the module count to be the same after the throw.
        CrtImplementationDetails.LanguageSupport languageSupport;
        Module1.AllocHandleStorage(&languageSupport);
        __enative_startup_state state = Module1.__native_startup_state;
        int count = Module1.moduleCount;
        Module1.__native_startup_state = __enative_startup_state.__initializing;
        Exception thrown = null;
        try
        {
            Module1.RegisterCppModule(&languageSupport);
        }
        catch (Exception e)
        {
            thrown = e;
        }

        // The state and handle storage are restored before the assertions, so a failing assertion
        // does not leave Module1 mid-initialization for other tests.
        Module1.__native_startup_state = state;
        Module1.FreeHandleStorage(&languageSupport);
        Assert.NotNull(thrown);
        Assert.Equal(count, Module1.moduleCount);
    }
}
