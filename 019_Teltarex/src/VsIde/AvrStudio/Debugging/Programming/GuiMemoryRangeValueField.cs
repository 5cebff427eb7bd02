/*
 * Holds the editable values of one memory range for a WPF form, together with the choices offered
 * for it. The choices come from a dictionary of available applets keyed by applet type. The
 * constructor copies values from an optional MemoryRange, lists the dictionary keys in AppletTypes
 * and sets the validity image. Setting AppletType rebuilds Applets from that type's entry.
 * GetMemoryRange turns the current values back into a MemoryRange. The property setters do not
 * refresh ValidityImageSource, so callers must run UpdateValidityImage after an edit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class GuiMemoryRangeValueField : DependencyObject
    {
        /// <summary>
        /// Caller's dictionary from applet type to the applets of that type; both choice lists are
        /// built from it.
        /// </summary>
        private readonly Dictionary<string, List<MemoryRanges.Applet>> availableApplets;
        private string appletType;

        public ulong StartAddress { get; set; }
        public ulong Size { get; set; }
        public string AppletType
        {
            get
            {
                return appletType;
            }
            // Applets is rebuilt before the new type is stored. Applet keeps its old value, so a
            // new applet has to be picked from Applets.
            set
            {
                SetApplets(value);
                appletType = value;
            }
        }

        public MemoryRanges.Applet Applet { get; set; }
        public string Args { get; set; }
        public List<MemoryRangeValueFieldAppletType> AppletTypes { get; private set; }
        public List<MemoryRangeValueFieldApplet> Applets { get; private set; }

        public static DependencyProperty ValidityImageSourceProperty =
            DependencyProperty.Register("ValidityImageSource",
            typeof(ImageSource), typeof(GuiMemoryRangeValueField));
        public ImageSource ValidityImageSource
        {
            get { return (ImageSource)GetValue(ValidityImageSourceProperty); }
            set { SetValue(ValidityImageSourceProperty, value); }
        }

        /// <summary>
        /// With no range, start and size are zero and there is no applet, which IsValid treats as
        /// invalid.
        /// </summary>
        public GuiMemoryRangeValueField(Dictionary<string, List<MemoryRanges.Applet>> availableApplets, MemoryRanges.MemoryRange range = null)
        {
            AppletTypes = new List<MemoryRangeValueFieldAppletType>();
            Applets = new List<MemoryRangeValueFieldApplet>();

            // Must be assigned before AppletType below, because that setter calls SetApplets,
            // which reads this dictionary.
            this.availableApplets = availableApplets;
            StartAddress = range == null ? 0 : range.StartAddress;
            Size = range == null ? 0 : range.Size;
            // A non-null range must carry an Applet, because its Type is read here.
            AppletType = range == null ? "" : range.Applet.Type;
            Applet = range == null ? null : range.Applet;
            Args = range == null ? "" : range.Args;

            SetAppletTypes();
            UpdateValidityImage();
        }

        private void SetAppletTypes()
        {
            AppletTypes.Clear();

            foreach (string type in availableApplets.Keys)
            {
                MemoryRangeValueFieldAppletType appletType = new MemoryRangeValueFieldAppletType()
                {
                    ToolTip = type,
                    Caption = type,
                    Value = type
                };
                AppletTypes.Add(appletType);
            }
        }

        /// <summary>
        /// A type missing from the dictionary leaves Applets empty.
        /// </summary>
        private void SetApplets(string type)
        {
            Applets.Clear();
            if (!availableApplets.ContainsKey(type))
                return;
            foreach (MemoryRanges.Applet applet in availableApplets[type])
            {
                MemoryRangeValueFieldApplet appletValue = new MemoryRangeValueFieldApplet()
                {
                    ToolTip = applet.Name,
                    Caption = applet.Name,
                    Value = applet
                };
                Applets.Add(appletValue);
            }
        }

        public MemoryRanges.MemoryRange GetMemoryRange()
        {
            return new MemoryRanges.MemoryRange(StartAddress, Size, Applet, Args);
        }

        /// <summary>
        /// Builds a temporary range so validity follows MemoryRange.IsValid: an applet must be set
        /// and Size must be above zero.
        /// </summary>
        private bool IsValid()
        {
            MemoryRanges.MemoryRange range =  new MemoryRanges.MemoryRange(StartAddress, Size, Applet, Args);
            return range.IsValid();
        }

        public void UpdateValidityImage()
        {
            // Picks one of two packaged images by validity and creates a new BitmapImage on each
            // call.
            ValidityImageSource = IsValid() ? new BitmapImage(new Uri("pack://application:,,,/Programming;component/Resources/www.png")) : new BitmapImage(new Uri("pack://application:,,,/Programming;component/Resources/flashing.png"));
        }
    }

    public class MemoryRangeValueFieldAppletType
    {
        public string ToolTip { get; set; }
        public string Caption { get; set; }
        public string Value { get; set; }
        public override string ToString()
        {
            return this.Caption;
        }
    }

    public class MemoryRangeValueFieldApplet
    {
        public string ToolTip { get; set; }
        public string Caption { get; set; }
        public MemoryRanges.Applet Value { get; set; }
        public override string ToString()
        {
            return this.Caption;
        }
    }
}
