/*
 * Formats an Entry's text against a mask as the user types. Setting Mask records each non-'X'
 * character with its index. Each TextChanged event then trims input longer than the mask and
 * inserts those literal characters wherever they are missing. The handler is subscribed on attach
 * and removed on detach, so it only runs while the behavior is attached.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelriTia.Efeito
{
    public class MaskedBehavior : Behavior<Entry>
    {
        private string _mask = "";
        private IDictionary<int, char> _positions;

        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// Builds the index-to-literal map: mask "XXX.XXX" gives {3:'.'}. A null or empty mask sets
        /// the map to null, which turns formatting off.
        /// </summary>
        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var dict = new Dictionary<int, char>();

            for (var i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                {
                    dict.Add(i, Mask[i]);
                }
            }

            _positions = dict;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
            {
                return;
            }

            // Only the last character is removed. Assigning Text makes the shorter text go through
            // this handler again.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // With mask "XXX.XXX", typing "1234" leaves '4' at index 3 instead of '.', so '.' is
            // inserted there, giving "123.4". Positions beyond the current length are skipped
            // until the user reaches them.
            foreach (var position in _positions)
            {
                if (text.Length >= position.Key + 1)
                {
                    var val = position.Value.ToString();

                    if (text.Substring(position.Key, 1) != val)
                    {
                        text = text.Insert(position.Key, val);
                    }
                }
            }

            // Text is assigned only when an insertion happened, so text that is already formatted
            // is not written back again.
            if (entry.Text != text)
                entry.Text = text;
        }
    }
}
