/*
 * Adds a bindable boolean to a list view cell that says whether selection highlighting should
 * show. The property has a static BindableProperty and a plain CLR wrapper that reads and writes
 * it.
 */
using Xamarin.Forms;

namespace BelriTia.CustomControls
{
    public class CustomViewCell : ViewCell
    {
        /// <summary>
        /// Defaults to true and binds two-way, so a value set on the cell also flows back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty HighlightSelectionVisibleProperty =
                                                BindableProperty.Create(nameof(HighlightSelectionVisible), typeof(bool), typeof(CustomViewCell), true, BindingMode.TwoWay);

        public bool HighlightSelectionVisible
        {
            get { return (bool)GetValue(HighlightSelectionVisibleProperty); }
            set { SetValue(HighlightSelectionVisibleProperty, value); }
        }
    }
}
