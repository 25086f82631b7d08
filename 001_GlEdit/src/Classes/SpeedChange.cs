/*
 * Pairs an integer speed with a Point location built from the constructor's x and y.
 */
using System.Drawing;

namespace GlEdit.Classes
{
    class SpeedChange
    {
        public Point m_Location;
        public int m_Speed;
        public SpeedChange(int speed, int x, int y)
        {
            m_Location = new Point(x, y);
            m_Speed = speed;
        }
    }
}
