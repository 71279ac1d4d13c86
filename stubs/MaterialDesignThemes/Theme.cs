// Stand-in for MaterialDesignThemes' theme types (BaseTheme, Theme, CustomColorTheme in MaterialDesignThemes.Wpf),
// which are not served here: a resource dictionary that sets the theme's colours as brushes.
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace MaterialDesignThemes.Wpf
{
    public enum BaseTheme { Inherit, Light, Dark }

    public class Theme
    {
        public Color PrimaryMid { get; set; }

        public Color SecondaryMid { get; set; }

        /// <summary>The Windows app theme (light or dark) from the user's personalisation settings, or null where it is not set.</summary>
        public static BaseTheme? GetSystemTheme()
        {
            var value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", null);
            if (value is int light) return light == 0 ? BaseTheme.Dark : BaseTheme.Light;
            return null;
        }
    }

    public class CustomColorTheme : ResourceDictionary
    {
        private BaseTheme _baseTheme;
        private Color? _primaryColor;
        private Color? _secondaryColor;

        public BaseTheme BaseTheme
        {
            get => _baseTheme;
            set { _baseTheme = value; SetTheme(); }
        }

        public Color? PrimaryColor
        {
            get => _primaryColor;
            set { _primaryColor = value; SetTheme(); }
        }

        public Color? SecondaryColor
        {
            get => _secondaryColor;
            set { _secondaryColor = value; SetTheme(); }
        }

        private void SetTheme()
        {
            if (_primaryColor is Color primary && _secondaryColor is Color secondary)
                ApplyTheme(new Theme { PrimaryMid = primary, SecondaryMid = secondary });
        }

        protected virtual void ApplyTheme(Theme theme)
        {
            this["PrimaryHueMidBrush"] = new SolidColorBrush(theme.PrimaryMid);
            this["SecondaryHueMidBrush"] = new SolidColorBrush(theme.SecondaryMid);
        }
    }
}
