namespace GlEdit.Classes
{
    /// <summary>
    /// One frame of an Animation.
    /// </summary>
    public class AnimFrame
    {
    }
}
