using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;

namespace Common.UI.Themes
{
    public class NCheckTheme : CustomColorTheme
    {
        protected override void ApplyTheme(Theme theme)
        {
            ResourceDictionary resourceDictionary = this;
            BaseTheme? baseTheme = base.BaseTheme;
            BaseTheme? baseTheme2 = baseTheme;
            BaseTheme valueOrDefault = BaseTheme.Inherit;
            if ((baseTheme2.GetValueOrDefault() == valueOrDefault) & baseTheme2.HasValue)
            {
                baseTheme = Theme.GetSystemTheme();
            }

            if (baseTheme!.GetValueOrDefault() != BaseTheme.Dark)
            {
                SetGradientColor(resourceDictionary,
                    "NCheck.Card.Background.Gradient_Color",
                    Color.FromArgb(255, 224, 242, 241));
                SetSolidColorBrush(resourceDictionary,
                    "NCheck.Icon.Active_Color",
                    Color.FromArgb(255, 78, 78, 78));
                SetSolidColorBrush(resourceDictionary,
                    "NCheck.Icon.Inactive_Color",
                    Color.FromArgb(128, 78, 78, 78));
            }
            else
            {
                SetGradientColor(resourceDictionary, "NCheck.Card.Background.Gradient_Color",
                    Color.FromArgb(255, 178, 223, 219));
                SetSolidColorBrush(resourceDictionary, "NCheck.Icon.Active_Color",
                    Color.FromArgb(255, 168, 168, 168));
                SetSolidColorBrush(resourceDictionary, "NCheck.Icon.Inactive_Color",
                    Color.FromArgb(128, 78, 78, 78));
            }

            base.ApplyTheme(theme);
        }

        /// <summary>
        /// Sets a dynamic resource Color
        /// </summary>
        /// <param name="sourceDictionary">Source dictionary</param>
        /// <param name="name">Name of the Color</param>
        /// <param name="value">new value for the Color</param>
        internal static void SetGradientColor(ResourceDictionary sourceDictionary, string name, Color value)
        {
            if (sourceDictionary == null)
                throw new ArgumentNullException(nameof(sourceDictionary));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (sourceDictionary[name] is Color color)
                // nothing to do. The dynamic resource has the same value as the one wed like to set.
                if (color == value)
                    return;

            sourceDictionary[name] = value;
        }

        /// <summary>
        /// Sets a dynamic resource SolidColorBrush
        /// </summary>
        /// <param name="sourceDictionary">Source dictionary</param>
        /// <param name="name">Name of the SolidColorBrush</param>
        /// <param name="value">new color value for the SolidColorBrush</param>
        internal static void SetSolidColorBrush(ResourceDictionary sourceDictionary, string name, Color value)
        {
            if (sourceDictionary == null)
                throw new ArgumentNullException(nameof(sourceDictionary));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (sourceDictionary[name] is SolidColorBrush brush)
            {
                // nothing to do. The dynamic resource has the same value as the one wed like to set.
                if (brush.Color == value)
                    return;

                // Dynamic Resource is frozen: It can't be edited any more. So we have to replace it.
                if (brush.IsFrozen == false)
                {
                    brush.Color = value;
                    return;
                }
            }

            var newBrush = new SolidColorBrush(value);
            newBrush.Freeze();

            sourceDictionary[name] = newBrush;
        }
    }
}
