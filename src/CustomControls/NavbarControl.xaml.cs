/*
 * Provides a Grid-based navigation bar whose bindable Text property is copied into the
 * XAML-defined Title element each time the property value changes through TextUpdated.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavbarControl : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
              "Text",
              typeof(string),
              typeof(NavbarControl),
              default(string),
              BindingMode.OneWay,
              null,
              TextUpdated);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextUpdated(object sender, object oldValue, object newValue)
        {
            var obj = sender as NavbarControl;

            if (obj != null)
            {
                var text = newValue as string;

                // A null new value is skipped, so Title keeps its previous text instead of being
                // cleared; the null default therefore never reaches Title.
                if (text != null)
                    obj.Title.Text = text;
            }
        }

        public NavbarControl()
        {
            InitializeComponent();
        }
    }
}
