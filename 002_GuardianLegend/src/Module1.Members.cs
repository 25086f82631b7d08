using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GlEdit.Classes;
using GuardianLegend;

internal partial class Module1
{
    /// <summary>
    /// Set by the control window's check boxes.
    /// </summary>
    internal static bool SHOW_COLLISION_BOX;

    internal static bool SHOW_CHILD_TETHERS;

    /// <summary>
    /// The loaded sound datafile; PlayEntitySound indexes its 16-byte entries.
    /// </summary>
    internal unsafe static DATAFILE* SoundData;

    internal unsafe delegate int MainProc(int argc, sbyte** argv);

    private unsafe static readonly MainProc gameMain = GameMain;

    /// <summary>
    /// The game's main, as the native function pointer WinMain hands to _WinMain.
    /// </summary>
    internal static readonly IntPtr gameMainPointer = Marshal.GetFunctionPointerForDelegate(gameMain);

    private unsafe static int GameMain(int argc, sbyte** argv)
    {
        Application.EnableVisualStyles();
        Application.Run(new frmControl());
        return 0;
    }

    // Start-up state. A reason of all bits set is unknown.
    internal static uint __native_dllmain_reason = uint.MaxValue;

    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static __enative_startup_state __native_startup_state;

    // The per-process part (the process exit list) is set up.
    internal static bool hasPerProcess;

    // The native part is started.
    internal static bool hasNative;

    // The native part was started by this module's constructor and is torn down by OnProcessExit.
    internal static bool nativeStartedHere;

    // Count of registered modules.
    internal static int moduleCount;

    // The process exit list: begin, end, capacity. Its entries are delegate*<void>, kept as void*
    // (Mono cannot compile a pointer to a function pointer type).
    internal unsafe static void** __onexitbegin_m;

    internal unsafe static void** __onexitend_m;

    internal static uint __exit_list_size;

    /// <summary>
    /// The per-process part still has to be set up.
    /// </summary>
    internal unsafe static bool PerProcessNeedsInit()
    {
        return __onexitbegin_m == null;
    }

    /// <summary>
    /// The native part still has to be started.
    /// </summary>
    internal static bool NativeNeedsInit()
    {
        return !IsNativeInitialized();
    }

    /// <summary>
    /// Initialises the default domain: starts the native part and sets up the process exit list.
    /// </summary>
    internal static void InitializeDefaultDomain()
    {
        if (DefaultDomainNeedsInit())
        {
            _initatexit_m();
            hasPerProcess = true;
            hasNative = true;
        }
    }

    /// <summary>
    /// The module's registration steps, each with the message used if it throws.
    /// </summary>
    internal unsafe static void InitializeModule(CrtImplementationDetails.LanguageSupport* this_)
    {
        InitializeDefaultDomainStep(this_);
        SetGcHandleTarget((NativeCookie*)this_, "The C++ module failed to load during appdomain initialization.\n");
        _initatexit_app_domain();
        RegisterAtexitCallback();
        exitArmed = 1;
    }

    /// <summary>
    /// The final native teardown, run by the last module to leave.
    /// </summary>
    internal static void TeardownNative()
    {
        _exit_callback();
        __native_startup_state = __enative_startup_state.__uninitialized;
    }

    internal static bool IsNativeInitialized()
    {
        return __native_startup_state == __enative_startup_state.__initialized;
    }

    /// <summary>
    /// Starts the native part; the stand-in library needs no set-up of its own. Entering it again
    /// while it runs is an error.
    /// </summary>
    internal static void InitializeNative()
    {
        if (__native_startup_state == __enative_startup_state.__initializing)
        {
            throw new InvalidOperationException("Native start-up was entered again while it was running.");
        }

        __native_startup_state = __enative_startup_state.__initialized;
    }

    /// <summary>
    /// Registered on the domain's exit list: runs the process exit list when the domain goes.
    /// </summary>
    internal static void OnDomainExit()
    {
        _exit_callback();
    }

    internal unsafe static void _exit_callback()
    {
        RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);
    }

    internal unsafe static void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
    }

    internal unsafe static int _atexit_m(delegate*<void> func)
    {
        return AddExit(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size, func);
    }

    internal unsafe static int _atexit_m_appdomain(delegate*<void> func)
    {
        return AddExit(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain, func);
    }

    /// <summary>
    /// Appends to an exit list, doubling it when full; -1 if the list is not set up.
    /// </summary>
    private unsafe static int AddExit(ref void** begin, ref void** end, ref uint size, delegate*<void> func)
    {
        if (begin == null)
        {
            return -1;
        }

        uint count = (uint)(end - begin);
        if (count == size)
        {
            size *= 2;
            begin = (void**)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(size * sizeof(void*))).ToPointer();
            end = begin + count;
        }

        *end = (void*)func;
        end++;
        return 0;
    }

    /// <summary>
    /// Runs an exit list last-registered first, then frees it.
    /// </summary>
    private unsafe static void RunExitList(ref void** begin, ref void** end, ref uint size)
    {
        while (end != begin)
        {
            end--;
            ((delegate*<void>)*end)();
        }

        if (begin != null)
        {
            Marshal.FreeHGlobal((IntPtr)begin);
        }

        begin = null;
        end = null;
        size = 0;
    }

    // Exit callbacks that RegisterExitCallbackA–Z register: the destructors of the module's global
    // objects. This part of the program holds no such globals, so they have nothing to destroy.
    internal static void ExitCallbackA() { }
    internal static void ExitCallbackB() { }
    internal static void ExitCallbackC() { }
    internal static void ExitCallbackD() { }
    internal static void ExitCallbackE() { }
    internal static void ExitCallbackF() { }
    internal static void ExitCallbackG() { }
    internal static void ExitCallbackH() { }
    internal static void ExitCallbackI() { }
    internal static void ExitCallbackJ() { }
    internal static void ExitCallbackK() { }
    internal static void ExitCallbackL() { }
    internal static void ExitCallbackM() { }
    internal static void ExitCallbackN() { }
    internal static void ExitCallbackO() { }
    internal static void ExitCallbackP() { }
    internal static void ExitCallbackQ() { }
    internal static void ExitCallbackR() { }
    internal static void ExitCallbackS() { }
    internal static void ExitCallbackT() { }
    internal static void ExitCallbackU() { }
    internal static void ExitCallbackV() { }
    internal static void ExitCallbackW() { }
    internal static void ExitCallbackX() { }
    internal static void ExitCallbackY() { }
    internal static void ExitCallbackZ() { }

    /// <summary>
    /// The shared entity update: moves by the speed at 12/16 and the scroll, counts the update at
    /// 100, and reports whether the entity lives on (health at 68 above 0).
    /// </summary>
    internal unsafe static int UpdateEntity(Entity* this_, float deltaTime, float deltaScroll)
    {
        *(float*)((byte*)this_ + 4) += *(float*)((byte*)this_ + 12) * deltaTime;
        *(float*)((byte*)this_ + 8) += *(float*)((byte*)this_ + 16) * deltaTime + deltaScroll;
        *(int*)((byte*)this_ + 100) += 1;
        return *(float*)((byte*)this_ + 68) > 0f ? 1 : 0;
    }

    /// <summary>
    /// The shared entity release.
    /// </summary>
    internal unsafe static void ReleaseEntity(Entity* this_)
    {
        delete(this_);
    }

    /// <summary>
    /// The shared bounds: the box from (x, y) of the width and height scaled.
    /// </summary>
    internal unsafe static BoundingBox* GetEntityBounds(Entity* this_, BoundingBox* _result, float scale)
    {
        *(float*)_result = *(float*)((byte*)this_ + 4);
        *(float*)((byte*)_result + 4) = *(float*)((byte*)this_ + 8);
        *(float*)((byte*)_result + 8) = *(float*)((byte*)this_ + 4) + *(float*)((byte*)this_ + 20) * scale;
        *(float*)((byte*)_result + 12) = *(float*)((byte*)this_ + 8) + *(float*)((byte*)this_ + 24) * scale;
        return _result;
    }

    /// <summary>
    /// Builds an enemy in its 120-byte block: position, a 32×32 box, one hit point, the first two
    /// parameters as its speed in pixels a second, and all four parameters at 104.
    /// </summary>
    private unsafe static Entity* ConstructEnemy(Entity* this_, float x, float y, int param1, int param2, int param3, int param4)
    {
        for (int i = 0; i < 120; i++)
        {
            ((byte*)this_)[i] = 0;
        }

        *(float*)((byte*)this_ + 4) = x;
        *(float*)((byte*)this_ + 8) = y;
        *(float*)((byte*)this_ + 12) = param1;
        *(float*)((byte*)this_ + 16) = param2;
        *(float*)((byte*)this_ + 20) = 32f;
        *(float*)((byte*)this_ + 24) = 32f;
        *(float*)((byte*)this_ + 68) = 1f;
        *(int*)((byte*)this_ + 104) = param1;
        *(int*)((byte*)this_ + 108) = param2;
        *(int*)((byte*)this_ + 112) = param3;
        *(int*)((byte*)this_ + 116) = param4;
        return this_;
    }

    internal unsafe static ShipCurvePathEnemy* ConstructShipCurvePathEnemy(ShipCurvePathEnemy* this_, float x, float y, int param1, int param2, int param3, int param4)
    {
        return (ShipCurvePathEnemy*)ConstructEnemy((Entity*)this_, x, y, param1, param2, param3, param4);
    }

    internal unsafe static MeteorEnemy* ConstructMeteorEnemy(MeteorEnemy* this_, float x, float y, int param1, int param2, int param3, int param4)
    {
        return (MeteorEnemy*)ConstructEnemy((Entity*)this_, x, y, param1, param2, param3, param4);
    }

    internal unsafe static RedShipEnemy* ConstructRedShipEnemy(RedShipEnemy* this_, float x, float y, int param1, int param2, int param3, int param4)
    {
        return (RedShipEnemy*)ConstructEnemy((Entity*)this_, x, y, param1, param2, param3, param4);
    }

    internal unsafe static MetalRingEnemy* ConstructMetalRingEnemy(MetalRingEnemy* this_, float x, float y, int param1, int param2, int param3, int param4)
    {
        return (MetalRingEnemy*)ConstructEnemy((Entity*)this_, x, y, param1, param2, param3, param4);
    }

    /// <summary>
    /// Draws the animation's current frame: bitmap index at 16 of the frame, offset by the ints at
    /// 4 and 8, flipped across by the byte at 12 and upside down by the byte at 13.
    /// </summary>
    internal unsafe static void DrawAnimationFrame(Animation* this_, std.BitmapList* bitmaps, BITMAP* dst, int x, int y)
    {
        AnimFrame* frame = GetAnimationFrameAt(this_);
        if (frame != null)
        {
            BITMAP* bmp = (BITMAP*)*(int*)GetBitmapSlotAt(bitmaps, (uint)(*(int*)((byte*)frame + 16)));
            x += *(int*)((byte*)frame + 4);
            y += *(int*)((byte*)frame + 8);
            bool hFlip = *((byte*)frame + 12) != 0;
            bool vFlip = *((byte*)frame + 13) != 0;
            if (hFlip && vFlip)
            {
                draw_sprite_vh_flip(dst, bmp, x, y);
            }
            else if (hFlip)
            {
                draw_sprite_h_flip(dst, bmp, x, y);
            }
            else if (vFlip)
            {
                draw_sprite_v_flip(dst, bmp, x, y);
            }
            else
            {
                draw_sprite(dst, bmp, x, y);
            }
        }
    }

    /// <summary>
    /// Takes the first entry off the queue (one entry a block) and lowers the count at 16.
    /// </summary>
    internal unsafe static void PopAnimDeque(std.AnimDeque* this_)
    {
        uint count = *(uint*)((byte*)this_ + 16);
        if (count != 0)
        {
            uint block = *(uint*)((byte*)this_ + 12) % *(uint*)((byte*)this_ + 8);
            ReleaseAnimQueueEntry((AnimQueueEntry*)*(int*)(*(int*)((byte*)this_ + 4) + (int)block * 4));
            *(uint*)((byte*)this_ + 16) = count - 1;
            *(uint*)((byte*)this_ + 12) = count == 1 ? 0 : *(uint*)((byte*)this_ + 12) + 1;
        }
    }

    /// <summary>
    /// Releases the queue: its entries, their blocks and the block map.
    /// </summary>
    internal unsafe static void DestroyAnimDeque(std.AnimDeque* this_)
    {
        while (*(int*)((byte*)this_ + 16) != 0)
        {
            PopAnimDeque(this_);
        }

        int map = *(int*)((byte*)this_ + 4);
        for (int i = *(int*)((byte*)this_ + 8); i > 0; i--)
        {
            delete((void*)*(int*)(map + (i - 1) * 4));
        }

        delete((void*)map);
        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    /// <summary>
    /// Empties the frame list and keeps its storage.
    /// </summary>
    internal unsafe static void EraseAnimFrames(std.AnimFrameList* this_)
    {
        ReleaseAnimFrameRange(this_, (AnimFrame*)*(int*)((byte*)this_ + 4), (AnimFrame*)*(int*)((byte*)this_ + 8));
        *(int*)((byte*)this_ + 8) = *(int*)((byte*)this_ + 4);
    }

    internal unsafe static AnimFrame* CopyAnimFrames(AnimFrame* _First, AnimFrame* _Last, AnimFrame* _Dest)
    {
        return CopyAnimFrameRange(_First, _Last, _Dest, default, default, default);
    }

    /// <summary>
    /// Copies frames into raw memory, constructing each, and returns the end of the copies.
    /// </summary>
    internal unsafe static AnimFrame* ConstructAnimFrameCopies(std.AnimFrameList* this_, AnimFrame* _First, AnimFrame* _Last, AnimFrame* _Dest)
    {
        for (; (IntPtr)_First != (IntPtr)_Last; _First = (AnimFrame*)((byte*)_First + 48))
        {
            ConstructAnimFrameAt((std.AnimFrameAllocator*)this_, _Dest, _First);
            _Dest = (AnimFrame*)((byte*)_Dest + 48);
        }

        return _Dest;
    }

    internal static void ThrowAnimFramesTooLong()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal unsafe static AnimFrame* AllocateAnimFrames(std.AnimFrameAllocator* this_, uint _Count)
    {
        return (AnimFrame*)@new(_Count * 48u);
    }

    /// <summary>
    /// Destroys one 60-byte Animation in place: its frame list, then its string at 16.
    /// </summary>
    internal unsafe static void DestroyAnimationAt(std.AnimationAllocator* this_, Animation* _Ptr)
    {
        ClearAnimFrames((std.AnimFrameList*)_Ptr);
        DestroyString((std.basic_string*)((byte*)_Ptr + 16));
    }

    /// <summary>
    /// Copy-constructs an Animation in raw memory, field for field as CopyAnimationRange copies.
    /// </summary>
    internal unsafe static Animation* ConstructAnimationCopy(Animation* this_, Animation* _Right)
    {
        if (ReserveAnimFrames((std.AnimFrameList*)this_, GetAnimFrameCount((std.AnimFrameList*)_Right)))
        {
            *(int*)((byte*)this_ + 8) = (int)ConstructAnimFrameCopies((std.AnimFrameList*)this_, (AnimFrame*)*(int*)((byte*)_Right + 4), (AnimFrame*)*(int*)((byte*)_Right + 8), (AnimFrame*)*(int*)((byte*)this_ + 4));
        }

        ConstructString((std.basic_string*)((byte*)this_ + 16), (std.basic_string*)((byte*)_Right + 16));
        *((byte*)this_ + 44) = *((byte*)_Right + 44);
        *(float*)((byte*)this_ + 48) = *(float*)((byte*)_Right + 48);
        *(int*)((byte*)this_ + 52) = *(int*)((byte*)_Right + 52);
        *((byte*)this_ + 56) = *((byte*)_Right + 56);
        *((byte*)this_ + 57) = *((byte*)_Right + 57);
        return this_;
    }
}
