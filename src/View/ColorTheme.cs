/*
 * Maps the host's COLORTHEME system variable to a palette style dictionary URI: 0 gives
 * PaletteThemeDark.xaml and any other value gives PaletteThemeLight.xaml.
 */
using System;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BelbeRio.View
{
    /// <summary>
    /// 自定义面板的主题类
    /// </summary>
    public class ColorTheme
    {
        public static String GetColorThemePath()
        {
            // The variable is unboxed as short, so it must come back as a boxed short.
            short mode = (short)Application.GetSystemVariable("COLORTHEME");
            if (0 == mode)
            {
                return "pack://application:,,,/BelbeRio;component/Styles/PaletteThemeDark.xaml";
            }
            else
            {
                return "pack://application:,,,/BelbeRio;component/Styles/PaletteThemeLight.xaml";
            }
        }
    }
}
