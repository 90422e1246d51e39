/*
 * Caches the platform's named text sizes for a Label as plain doubles, so layout code can set font
 * sizes without calling Device.GetNamedSize each time.
 */
using Xamarin.Forms;

namespace BelriTia.Constants
{
    static class NamedFontSize
    {

        /// <summary>
        /// Each size is read once, before the first field is used; the fields are not readonly, so
        /// an assignment changes the size for every later reader.
        /// </summary>
        public static double Default = Device.GetNamedSize(NamedSize.Default, typeof(Label));
        public static double Micro = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        public static double Small = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        public static double Medium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        public static double Large = Device.GetNamedSize(NamedSize.Large, typeof(Label));

        public static double Body = Device.GetNamedSize(NamedSize.Body, typeof(Label));
        public static double Header = Device.GetNamedSize(NamedSize.Header, typeof(Label));
        public static double Title = Device.GetNamedSize(NamedSize.Title, typeof(Label));
        public static double Subtitle = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
        public static double Caption = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
    }
}
