// An editable combo box that offers the entries of SearchList containing the typed text, and says
// whether the text names one of them (SearchMatch) or none (SearchMismatch).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public class SearchComboBox : ComboBox
    {
        public enum NotifyMode
        {
            Notify,
            Ignore
        }

        private IList<string> _searchList = new List<string>();
        private bool _ignoreTextChange;
        private bool _isError;
        private Brush _normalBorder;

        public SearchComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditTextChanged));
        }

        public event Action<string> SearchMatch;

        public event Action<string> SearchMismatch;

        public IList<string> SearchList
        {
            get { return _searchList; }
            set
            {
                _searchList = value ?? new List<string>();
                UpdateItems(Text);
            }
        }

        /// <summary>
        /// Marks the text as not valid with a red border.
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_normalBorder == null)
                {
                    _normalBorder = BorderBrush;
                }
                _isError = value;
                BorderBrush = value ? Brushes.Red : _normalBorder;
            }
        }

        /// <summary>
        /// Sets the text; with Notify the match or mismatch is raised as if the user had typed it.
        /// </summary>
        public void SetText(string text, NotifyMode mode)
        {
            _ignoreTextChange = true;
            try
            {
                Text = text;
                UpdateItems(text);
            }
            finally
            {
                _ignoreTextChange = false;
            }
            if (mode == NotifyMode.Notify)
            {
                Validate(true);
            }
            else
            {
                IsError = FindMatch(text) == null;
            }
        }

        /// <summary>
        /// Checks the text against SearchList; a match takes the list's spelling. With notify the
        /// result is raised. Returns whether the text matched.
        /// </summary>
        public bool Validate(bool notify)
        {
            var match = FindMatch(Text);
            IsError = match == null;
            if (!notify)
            {
                return match != null;
            }
            if (match != null)
            {
                SearchMatch?.Invoke(match);
            }
            else
            {
                SearchMismatch?.Invoke(Text);
            }
            return match != null;
        }

        private string FindMatch(string text)
        {
            return _searchList.FirstOrDefault(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase));
        }

        private void UpdateItems(string text)
        {
            var filter = text ?? string.Empty;
            ItemsSource = _searchList.Where(s => s.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private void OnEditTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_ignoreTextChange)
            {
                return;
            }
            UpdateItems(Text);
            IsDropDownOpen = IsKeyboardFocusWithin && Items.Count > 0;
            Validate(true);
        }
    }
}
