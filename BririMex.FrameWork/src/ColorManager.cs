using System.Drawing;

namespace BririMex.FrameWork
{
    /// <summary>
    /// The colours of the licensing dialogs.
    /// </summary>
    public class ColorManager
    {
        public static readonly Color YellowBackgroundColor = Color.FromArgb(255, 255, 225);
        public static readonly Color HeavyForegroundColor = Color.DarkRed;
        public static readonly Color ForegroundColor = Color.Black;
    }
}
