using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Native C++ types Module1 works on through pointers: opaque blocks of the size the code's offsets
// imply. The fields are reached by raw offsets in Module1; what each offset holds is noted beside
// the type.

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    [NativeCppClass]
    internal struct basic_string { } // string; the stand-in library lays out its 28 bytes

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    [NativeCppClass]
    internal struct exception { }

    [StructLayout(LayoutKind.Sequential, Size = 40)]
    [NativeCppClass]
    internal struct logic_error { } // exception, then its message string at 12

    [NativeCppClass] internal struct ios_base { }
    [NativeCppClass] internal struct istream { }
    [NativeCppClass] internal struct streambuf { }
    [NativeCppClass] internal struct ios { }
    [NativeCppClass] internal struct locale { }
    [NativeCppClass] internal struct ifstream { }
    [NativeCppClass] internal struct ofstream { }
    [NativeCppClass] internal struct forward_iterator_tag { }
    [NativeCppClass] internal struct _Nonscalar_ptr_iterator_tag { }
    [NativeCppClass] internal struct _Range_checked_iterator_tag { }

    // Allocators: nothing but the type.
    [NativeCppClass] internal struct AnimFrameAllocator { }
    [NativeCppClass] internal struct EntityAllocator { }
    [NativeCppClass] internal struct TouchEntryAllocator { }
    [NativeCppClass] internal struct StringAllocator { }
    [NativeCppClass] internal struct SubMapAllocator { }
    [NativeCppClass] internal struct AnimationAllocator { }
    [NativeCppClass] internal struct BitmapAllocator { }
    [NativeCppClass] internal struct EnemyCreationAllocator { }
    [NativeCppClass] internal struct SpriteAllocator { }
    [NativeCppClass] internal struct SpeedChangeAllocator { }

    // Lists: begin at 4, end at 8, end of capacity at 12.
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct AnimFrameList { } // AnimFrame, 48 bytes each
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct TouchEntryList { } // TouchEntry, 12
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct EntityList { } // Entity*
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct EnemyCreationList { } // EnemyCreationEntry, 32
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct SpriteList { } // Sprite*
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct StringList { } // string, 28
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct StreamList { } // 8-byte entries
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct SubMapList { } // SubMap*
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct BitmapList { } // BITMAP*
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct AnimationList { } // Animation, 60

    // Iterator: the owning list at 0, the position at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct AnimFrameIterator { }

    // Queue of AnimQueueEntry: block map at 4, map size at 8, offset of the first entry at 12,
    // count at 16; one entry a block.
    [StructLayout(LayoutKind.Sequential, Size = 20)] [NativeCppClass] internal struct AnimDeque { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] [NativeCppClass] internal struct AnimQueue { }
}

namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct LanguageSupport { } // the GC handle of its error message at 0

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct HandleSlot { } // a GC handle at 0

    internal class Progress
    {
        internal enum State
        {
            NoData
        }
    }

    internal class ThisModule
    {
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct NativeCookie { } // a GC handle at 0

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal enum EntityStatus
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct AnimationInstructionSet
{
}

// Entity: x 4, y 8, speed x 12, speed y 16, width 20, height 24 (floats), health 68 (float),
// status 84, sound index 88, update counter 100; enemies keep their four parameters at 104..116.
[StructLayout(LayoutKind.Sequential, Size = 104)] [NativeCppClass] internal struct Entity { }
[StructLayout(LayoutKind.Sequential, Size = 104)] [NativeCppClass] internal struct BulletEntity { }
[StructLayout(LayoutKind.Sequential, Size = 104)] [NativeCppClass] internal struct EnemyEntity { }
[StructLayout(LayoutKind.Sequential, Size = 104)] [NativeCppClass] internal struct SimpleEntity { }
[StructLayout(LayoutKind.Sequential, Size = 104)] [NativeCppClass] internal struct ShooterPlayer { }
[StructLayout(LayoutKind.Sequential, Size = 124)] [NativeCppClass] internal struct PlayerEntity { } // displayed health at 120
[StructLayout(LayoutKind.Sequential, Size = 120)] [NativeCppClass] internal struct ShipCurvePathEnemy { }
[StructLayout(LayoutKind.Sequential, Size = 120)] [NativeCppClass] internal struct MeteorEnemy { }
[StructLayout(LayoutKind.Sequential, Size = 120)] [NativeCppClass] internal struct RedShipEnemy { }
[StructLayout(LayoutKind.Sequential, Size = 120)] [NativeCppClass] internal struct MetalRingEnemy { }

// left, top, right, bottom
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct BoundingBox { }

[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct TouchEntry { }
[StructLayout(LayoutKind.Sequential, Size = 28)] [NativeCppClass] internal struct AnimQueueEntry { } // a string
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct CreationTable { } // a std.EnemyCreationList

// Sprite: bitmap list (std.BitmapList*) at 36, Animation* at 60, queue (std.AnimDeque) at 64, its count at 80.
[StructLayout(LayoutKind.Sequential, Size = 84)] [NativeCppClass] internal struct Sprite { }

// Scroll 20, upper bound 24, lower bound 28, min 32, max 36, stream 104, stream owned 108.
[StructLayout(LayoutKind.Sequential, Size = 112)] [NativeCppClass] internal struct GameEngine { }

// 100 stars (x, y floats) from 8, star bitmap at 808, use-the-bitmap flag at 812.
[StructLayout(LayoutKind.Sequential, Size = 816)] [NativeCppClass] internal struct StarField { }

// BG bitmap at 0, 16×24 tile bytes column by column from 4, 64 tile entries of 8 bytes from 392
// (the first 4 bytes the tile's bitmap).
[StructLayout(LayoutKind.Sequential, Size = 904)] [NativeCppClass] internal struct SubMap { }

// Allegro, its OGG add-on and the C runtime, handled by the native side only.
[NativeCppClass] internal struct BITMAP { }
[NativeCppClass] internal struct RGB { }
[NativeCppClass] internal struct FONT { }
[NativeCppClass] internal struct SAMPLE { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct DATAFILE { } // dat, type, size, prop
[NativeCppClass] internal struct LOGG_Stream { }
[NativeCppClass] internal struct _iobuf { }
[NativeCppClass] internal struct tagMSG { }
[NativeCppClass] internal struct type_info { }
[NativeCppClass] internal struct __type_info_node { }
[NativeCppClass] internal struct _s__ThrowInfo { }
[NativeCppClass] internal struct _SECURITY_ATTRIBUTES { }
[NativeCppClass] internal struct _EXCEPTION_POINTERS { }
