/*
 * Plain stand-in for WPF's System.Windows.SystemParameters, which Mono lacks: the members that
 * PrivoNia reads, taken from Windows Forms.
 */
namespace System.Windows
{
    using System.Windows.Forms;

    /// <summary>
    /// Screen settings of this machine.
    /// </summary>
    public static class SystemParameters
    {
        /// <summary>
        /// Gets the width of the primary screen.
        /// </summary>
        public static double PrimaryScreenWidth
        {
            get { return Screen.PrimaryScreen.Bounds.Width; }
        }

        /// <summary>
        /// Gets the height of the primary screen.
        /// </summary>
        public static double PrimaryScreenHeight
        {
            get { return Screen.PrimaryScreen.Bounds.Height; }
        }

        /// <summary>
        /// Gets a value indicating whether high contrast is on.
        /// </summary>
        public static bool HighContrast
        {
            get { return SystemInformation.HighContrast; }
        }
    }
}
