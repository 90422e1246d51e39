/*
 * Adds two bindable properties to Label, a background colour and a corner radius, read through
 * GetValue so that bindings and styles can set them.
 */
using Xamarin.Forms;

namespace BelriTia.CustomControls
{
    /// <summary>
    /// Label drawn on a background with rounded corners by the platform renderer.
    /// </summary>
    public class CurvedCornersLabel : Label
    {
        /// <summary>
        /// The default is Color.Default, which the (Color) cast in the getter relies on never being
        /// null.
        /// </summary>
        public static readonly BindableProperty CurvedBackgroundColorProperty =
            BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(CurvedCornersLabel), Color.Default);

        /// <summary>
        /// The radius defaults to 12.0, and the default must be a double because the getter casts
        /// the stored value with (double).
        /// </summary>
        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(CurvedCornersLabel), 12.0);

        public Color CurvedBackgroundColor
        {
            get => (Color)GetValue(CurvedBackgroundColorProperty);
            set => SetValue(CurvedBackgroundColorProperty, value);
        }

        public double CurvedCornerRadius
        {
            get => (double)GetValue(CurvedCornerRadiusProperty);
            set => SetValue(CurvedCornerRadiusProperty, value);
        }
    }
}
