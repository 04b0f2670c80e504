/*
 * Places WPF windows on a Windows Forms screen. It works in device pixels and converts to WPF
 * units using the ratio between SystemParameters.WorkArea and the primary screen's WorkingArea.
 * That ratio always comes from the primary screen, even when another screen is passed in.
 */
using Plugin.ZendeNix.App.Enums;
using System.Windows;
using System.Windows.Forms;

namespace Plugin.ZendeNix.App.Helpers
{
    /// <summary>
    /// Работа с окнами WPF
    /// </summary> 
    public static class WindowHelper
    {
        /// <summary>
        /// Центрирование окна
        /// </summary>
        public static void CenterWindow(System.Windows.Window window, Screen screen = null)
        {
            if (screen == null)
                screen = Screen.PrimaryScreen;
            
            var screenWidth = screen.Bounds.Width;
            var screenHeight = screen.Bounds.Height;
            var screenTop = screen.Bounds.Top;
            var screenLeft = screen.Bounds.Left;

            // Window size is turned into pixels before centring. Example: 1920 px screen at left
            // 0, 800-point window at 125% scaling (1000 px): (1920 - 1000) / 2 = 460 px.
            var windowTop = screenTop + (screenHeight - window.Height.PointsToPixels(Direction.Y)) / 2;
            var windowLeft = screenLeft + (screenWidth - window.Width.PointsToPixels(Direction.X)) / 2;
                    
            // The int cast drops fractional pixels before converting back; 460 px with a
            // 1536-point work area becomes 460 * 1536 / 1920 = 368 points.
            window.Top = ((int)windowTop).PixelsToPoints(Direction.Y);
            window.Left = ((int)windowLeft).PixelsToPoints(Direction.X);
        }

        /// <summary>
        /// Заполнение левой области окна
        /// </summary>
        public static void LeftWindow(System.Windows.Window window, Screen screen = null)
        {
            if (screen == null)
                screen = Screen.PrimaryScreen;
            
            var screenWidth = screen.Bounds.Width;
            var screenHeight = screen.Bounds.Height;

            // Position comes from the working area, but height and width come from the full
            // bounds.
            window.Top = screen.WorkingArea.Location.Y.PixelsToPoints(Direction.Y);
            window.Left = screen.WorkingArea.Location.X.PixelsToPoints(Direction.X);
            window.Height  = screenHeight.PixelsToPoints(Direction.Y);
            // Integer division halves the width, so a 1921 px screen gives 960 px.
            window.Width  = (screenWidth/2).PixelsToPoints(Direction.X);
        }

        /// <summary>
        /// Преобразования пикселей в Wpf координаты
        /// </summary>
        public static double PixelsToPoints(this int pixels, Direction direction)
        {
            // Scales by WPF work-area size over pixel work-area size on the chosen axis.
            return direction == Direction.X
                ? pixels * SystemParameters.WorkArea.Width / Screen.PrimaryScreen.WorkingArea.Width
                : pixels * SystemParameters.WorkArea.Height / Screen.PrimaryScreen.WorkingArea.Height;
        }

        /// <summary>
        /// Преобразования Wpf координаты в пиксели
        /// </summary>
        public static double PointsToPixels(this double wpfPoints, Direction direction)
        {
            return direction == Direction.X
                ? wpfPoints * Screen.PrimaryScreen.WorkingArea.Width / SystemParameters.WorkArea.Width
                : wpfPoints * Screen.PrimaryScreen.WorkingArea.Height / SystemParameters.WorkArea.Height;
        }
    }
}
