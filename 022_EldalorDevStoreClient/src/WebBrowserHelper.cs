/*
 * Attached property that lets a WebBrowser's address be set by data binding. Whenever the bound
 * string changes, the change handler turns it into a Uri and assigns it to the browser's Source.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Eldalor.DevStore.Client
{
    public static class WebBrowserHelper
    {
        public static readonly DependencyProperty BindableSourceProperty =
                DependencyProperty.RegisterAttached("BindableSource", typeof(string), typeof(WebBrowserHelper),
                new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static string GetBindableSource(DependencyObject obj)
        {
            return (string)obj.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        /// <summary>
        /// Targets that are not a WebBrowser are ignored. A null value clears Source, and a string
        /// that is not an absolute URI makes the Uri constructor throw UriFormatException.
        /// </summary>
        public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var browser = o as WebBrowser;
            if (browser != null)
            {
                string uri = e.NewValue as string;
                browser.Source = uri != null ? new Uri(uri) : null;
            }
        }
    }
}
