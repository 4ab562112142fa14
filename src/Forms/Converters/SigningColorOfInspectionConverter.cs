/*
 * Maps an inspection's SignatureState to a color. NotSet gives transparent, Unknown light yellow,
 * NotExist primary and Exist light green. A value that is not a SignatureState is also
 * transparent.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Forms.Converters
{
    public class SigningColorOfInspectionConverter : IValueConverter
    {
        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            // The three resources are looked up without fallbacks, so a missing key makes the
            // matching case return null.
            Application.Current.Resources.TryGetValue("lightYellow", out var lightYellow);
            Application.Current.Resources.TryGetValue("lightGreen", out var lightGreen);
            Application.Current.Resources.TryGetValue("primary", out var primary);

            // A boxed enum is matched by type, so an int with the same numeric value does not
            // match and gets transparent.
            if (bindng is SignatureState)
            {
                switch ((SignatureState) bindng)
                {
                    case SignatureState.NotSet:
                        return MauiConsts.Colors.Transparent;
                    case SignatureState.Unknown:
                        return lightYellow;
                    case SignatureState.NotExist:
                        return primary;
                    case SignatureState.Exist:
                        return lightGreen;
                    default:
                        // A SignatureState outside the four named members, such as an integer cast
                        // to the enum, throws instead of falling back to transparent.
                        throw new ArgumentOutOfRangeException(nameof(SigningColorOfInspectionConverter), (SignatureState) bindng, null);
                }
            }
            
            return MauiConsts.Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
