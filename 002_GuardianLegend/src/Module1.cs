using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[StructLayout(LayoutKind.Sequential)]
internal struct Animation
{
    /// <summary>
    /// Kept as an identifier so an animation can be referred to without its pointer.
    /// </summary>
    Int32 AnimationID; //This can be used to identify an animation, instead of its pointer. There should not be more than 255 animations defined this way though!
    AnimationInstructionSet[] InstructionSet; //The animation will not become corrupt if this array can't be built or is left empty. It just won't animate
    /// <summary>
    /// 0 means not drawn, 1 means a sprite built from Tiles, any other value is a texture id.
    /// </summary>
    UInt32 txtrID; //If this is 0 this animation is not drawn. If it's 1 there is a sprite and the Tiles variable is being used.
                   //Other numbers indicate texture ids
    Tile[] Tiles; //See above
    byte[] TileLookup; //Only used for old animations
}


/// <summary>
/// Sequential layout keeps these eleven fields in declared order, so the byte order matches what
/// readers of this layout expect.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct Tile
{
    byte X;
    byte Y;
    byte Z;
    byte TileIDlookupcoordintatex;
    byte TileIDlookupcoordintatey;
    byte FlipBitAndLayerAndPalette;
    byte SizeBit;
    byte Display;
    byte Tileid;
    byte Z2;
    UInt16 TileIDfull;
}

/// <summary>
/// Field order is fixed by sequential layout; reordering or resizing a field shifts every later
/// field.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct EnemyCreationEntry
{
    /// <summary>
    /// Unsigned 32-bit, so it only holds a 32-bit address.
    /// </summary>
    UInt32 EnemyPtr;            // 32 bit only pointer.  Address of thing to create.
    int ParentPtr;              // Pointer of entity that created this object
    int IDofem;                 // ID assigned by existing engine; needed for certain cutscenes like the Elevator title zoom
    /// <summary>
    /// Packs location, angle and shot; a first byte above 0xF0 switches the entry to event
    /// triggering.
    /// </summary>
    short XYParameters;         // First byte is location, low nybble of second byte is angle, high nybble of second byte is shot.  If first byte > 0xF0, will trigger any behind-the-scenes events until event is met.  Multiplied by 8 and clamped to 9999.
    short ExplosionAndSpecial;  // If combat_enemy_speed = 0, becomes this.  First byte equals byte to set explosion and bullet high-word to, second byte equals byte to set combat_enemy_yAccum to.
    /// <summary>
    /// Only read when the location byte marks a trigger entry.
    /// </summary>
    int TriggerParams;          // If first byte in lower word is == 0xF0, then this byte is counted.  2nd byte of lower word should equal value in CombatScreen.LevelState.
    byte Unknown1;              // Unused?
    byte Unknown2;              // Unused?
    byte Unknown3;              // Something involving Superbombs?
    byte Unknown4;              // Unused?
    int Unknown5;               // Always zero
    int Length;
}
