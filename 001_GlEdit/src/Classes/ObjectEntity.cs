/*
 * Holds one placed object: a name that defaults to "none", a float X and Y position, four integer
 * parameters and an image index, all public fields starting at zero.
 */
namespace GlEdit.Classes
{
    public class ObjectEntity
    {
        public string EntityName = "none";
        public float X = 0;
        public float Y = 0;
        public int Param1 = 0;
        public int Param2 = 0;
        public int Param3 = 0;
        public int Param4 = 0;
        public int ObjectImageIndex = 0;
    }
}
