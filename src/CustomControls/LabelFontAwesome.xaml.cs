/*
 * Makes a Label's font family follow its Tipo string, chosen per runtime platform. TipoUpdate maps
 * "solid", "regular" or "brands" to an Android font reference or an iOS font name. Null,
 * non-string and unmatched values leave FontFamily as it was. The label's Text, set elsewhere, is
 * the glyph drawn in that font.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelFontAwesome : Label
	{
        public static readonly BindableProperty TipoProperty =
                        BindableProperty.Create(propertyName: nameof(Tipo),
                       returnType: typeof(string),
                       declaringType: typeof(LabelFontAwesome),
                       defaultValue: default(string),
                       propertyChanged: TipoUpdate);

        static void TipoUpdate(BindableObject sender, object oldValue, object newValue)
        {

            var labelFontAwesome = sender as LabelFontAwesome;

            if (labelFontAwesome == null)
                return;

            var newText = newValue as string;

            if (newText == null)
                return;

            // Matching is exact and case-sensitive: "Solid" or "SOLID" hits no case and keeps the
            // previous font.
            switch (newText)
            {
                case "solid":
                    // The Android value names a font file, then '#', then a family name, while iOS
                    // takes the font name alone; each platform-specific string must match the
                    // fonts bundled for that platform.
                    labelFontAwesome.FontFamily = (Device.RuntimePlatform == Device.Android) ? "fa-solid-900.ttf#Font Awesome 5 Free Regular" : ((Device.RuntimePlatform == Device.iOS) ? "FontAwesome5Free-Solid" : "");
                    break;
                case "regular":
                    labelFontAwesome.FontFamily = (Device.RuntimePlatform == Device.Android) ? "fa-regular-400.ttf#Font Awesome 5 Free Regular" : ((Device.RuntimePlatform == Device.iOS) ? "FontAwesome5Free-Regular" : "");
                    break;
                case "brands":
                    labelFontAwesome.FontFamily = (Device.RuntimePlatform == Device.Android) ? "fa-brands-400.ttf#Font Awesome 5 Free Regular" : ((Device.RuntimePlatform == Device.iOS) ? "FontAwesome5Brands-Regular" : "");
                    break;
            }


        }

        public string Tipo
        {
            get { return (string)GetValue(TipoProperty); }
            set { SetValue(TipoProperty, value); }
        }

        public LabelFontAwesome()
		{
			InitializeComponent();
		}
	}
}
