/*
 * A list of AnimFrame items; it adds nothing to List beyond an empty constructor.
 */
using System.Collections.Generic;

namespace GlEdit.Classes
{
    class Animation : List<AnimFrame>
    {
        public Animation()
        {
        }


    }
}
