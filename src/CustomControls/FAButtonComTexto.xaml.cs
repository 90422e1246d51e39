/*
 * Wraps a caption and an icon in a Frame-based control by forwarding three string bindable
 * properties to child labels declared in the XAML. Text goes to LabelTextButton.Text, Icon to
 * LabelFontAwesome.Text, and FontType to LabelFontAwesome.Tipo, which then picks that label's font
 * family. The change callbacks are static, so each one first recovers the instance from the
 * sender, and each ignores null values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FAButtonComTexto : Frame
    {
		/// <summary>
		/// The default is null, and a callback fires only when the value changes, so the caption
		/// label shows whatever its XAML sets until Text is given a value.
		/// </summary>
		public static readonly BindableProperty TextProperty =
	  	   BindableProperty.Create(propertyName: nameof(Text),
			   returnType: typeof(string),
			   declaringType: typeof(FAButtonComTexto),
			   defaultValue: default(string),
			   propertyChanged: TextUpdated);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

        public static readonly BindableProperty IconProperty =
               BindableProperty.Create(propertyName: nameof(Icon),
        returnType: typeof(string),
        declaringType: typeof(FAButtonComTexto),
        defaultValue: default(string),
        propertyChanged: IconUpdate);

        public string Icon
		{
			get { return (string)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

        public static readonly BindableProperty FontTypeProperty =
                     BindableProperty.Create(propertyName: nameof(FontType),
              returnType: typeof(string),
              declaringType: typeof(FAButtonComTexto),
              defaultValue: default(string),
              propertyChanged: FontTypeUpdate);

        public string FontType
        {
            get { return (string)GetValue(FontTypeProperty); }
            set { SetValue(FontTypeProperty, value); }
        }

        /// <summary>
        /// A null or non-string new value returns early, so clearing Text leaves the previous
        /// caption on screen rather than blanking it.
        /// </summary>
        static void TextUpdated(object sender, object oldValue, object newValue)
		{
            var bindableFAButtonComTexto = sender as FAButtonComTexto;

            if (bindableFAButtonComTexto == null)
                return;
            
            var newText = newValue as string;

            if (newText == null)
                return;
            
            bindableFAButtonComTexto.LabelTextButton.Text = newText;
        }

        /// <summary>
        /// Icon holds the glyph text itself; the icon's font is chosen separately through FontType,
        /// so both must be set for the icon to render as intended.
        /// </summary>
        static void IconUpdate(object sender, object oldValue, object newValue)
        {
            var bindableFAButtonComTexto = sender as FAButtonComTexto;

            if (bindableFAButtonComTexto == null)
                return;

            var newText = newValue as string;

            if (newText == null)
                return;

            bindableFAButtonComTexto.LabelFontAwesome.Text = newText;
        }

        /// <summary>
        /// FontTypeUpdate hands the string on unchanged, so it must be one of the values
        /// LabelFontAwesome.TipoUpdate recognises; for example, "brands" gives the icon label the
        /// brands font.
        /// </summary>
        static void FontTypeUpdate(BindableObject sender, object oldValue, object newValue)
        {
            var bindableFAButtonComTexto = sender as FAButtonComTexto;

            if (bindableFAButtonComTexto == null)
                return;

            var newText = newValue as string;

            if (newText == null)
                return;

            bindableFAButtonComTexto.LabelFontAwesome.Tipo = newText;
        }

        /// <summary>
        /// InitializeComponent creates the named child labels that the callbacks write to, so it
        /// must run before any property value reaches them.
        /// </summary>
        public FAButtonComTexto()
		{
			InitializeComponent();
		}
	}
}
