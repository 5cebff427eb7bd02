/*
 * Loads a fixed set of 16-pixel-wide icons for the IO view once, when the class is first used, and
 * hands them out through static properties that only the class can assign. ImageFromFile maps
 * exact legacy bitmap file names to those icons. GuessIcon picks one by searching a name for
 * keyword hints such as "Timer" or "ADC". Both lookups fall back to DummyIcon, so callers get an
 * image for any unmatched input.
 */
using System.Linq;
using System.Windows.Media.Imaging;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    /// <summary>
    /// The Class which holds all the IO-Icons of this Tool Window.
    /// </summary>
    public class IoIcons
    {
        /// <summary>
        /// Gets the Memory-Icon.
        /// </summary>
        public static BitmapImage MemoryIcon
        {
            // Assigned only inside the static constructor; the private setter keeps outside code
            // from replacing it.
            get;
            private set;
        }

        /// <summary>
        /// Gets the Port-Icon.
        /// </summary>
        public static BitmapImage PortIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Analog-Component-Icon.
        /// </summary>
        public static BitmapImage AnalogIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Combinded-Component-Icon
        /// </summary>
        public static BitmapImage ComIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Cpu-Icon.
        /// </summary>
        public static BitmapImage CpuIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Exti-Icon.
        /// </summary>
        public static BitmapImage ExtIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Flag-Icon.
        /// </summary>
        public static BitmapImage FlagIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the IO-Icon.
        /// </summary>
        public static BitmapImage IoIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Main-Icon.
        /// </summary>
        public static BitmapImage MainIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Reg-Icon.
        /// </summary>
        public static BitmapImage RegIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the SP-High-Icon.
        /// </summary>
        public static BitmapImage SphIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Status-Register-Icon.
        /// </summary>
        public static BitmapImage SregIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Timer-Icon.
        /// </summary>
        public static BitmapImage TimerIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Watch-Icon.
        /// </summary>
        public static BitmapImage WatchIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// GuessIcon returns this icon for names containing "AES".
        /// </summary>
        public static BitmapImage EncryptionIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Fallback image returned by ImageFromFile and GuessIcon when nothing matches; it loads
        /// the same file as RegIcon.
        /// </summary>
        public static BitmapImage DummyIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// A static constructor runs once, before any static member is first read, so each property
        /// it assigns is set before a caller can see it. An exception thrown while building any
        /// image here would surface as a TypeInitializationException and leave the whole class
        /// unusable.
        /// </summary>
        static IoIcons()
        {
            BitmapImage bi3 = new BitmapImage();
            // Between BeginInit and EndInit, property settings are only collected and are applied
            // together at EndInit, so the blocks below can set UriSource and DecodePixelWidth in
            // either order without effect.
            bi3.BeginInit();
            bi3.UriSource = new System.Uri("Resources/Icons/3_23.png", System.UriKind.Relative);
            // Decoding at 16 pixels wide with no height given scales the height by the image's
            // aspect ratio and keeps only the small bitmap in memory.
            bi3.DecodePixelWidth = 16;
            bi3.EndInit();
            MemoryIcon = bi3;
            BitmapImage bi4 = new BitmapImage();
            bi4.BeginInit();
            bi4.DecodePixelWidth = 16;
            bi4.UriSource = new System.Uri("Resources/Icons/3_26.png", System.UriKind.Relative);
            bi4.EndInit();
            PortIcon = bi4;
            BitmapImage bi5 = new BitmapImage();
            bi5.BeginInit();
            bi5.DecodePixelWidth = 16;
            bi5.UriSource = new System.Uri("Resources/Icons/3_18.png", System.UriKind.Relative);
            bi5.EndInit();
            AnalogIcon = bi5;
            BitmapImage bi6 = new BitmapImage();
            bi6.BeginInit();
            bi6.DecodePixelWidth = 16;
            bi6.UriSource = new System.Uri("Resources/Icons/3_24.png", System.UriKind.Relative);
            bi6.EndInit();
            ComIcon = bi6;
            BitmapImage bi7 = new BitmapImage();
            bi7.BeginInit();
            bi7.DecodePixelWidth = 16;
            bi7.UriSource = new System.Uri("Resources/Icons/3_19.png", System.UriKind.Relative);
            bi7.EndInit();
            CpuIcon = bi7;
            BitmapImage bi8 = new BitmapImage();
            bi8.BeginInit();
            bi8.DecodePixelWidth = 16;
            bi8.UriSource = new System.Uri("Resources/Icons/3_27.png", System.UriKind.Relative);
            bi8.EndInit();
            ExtIcon = bi8;
            BitmapImage bi9 = new BitmapImage();
            bi9.BeginInit();
            bi9.DecodePixelWidth = 16;
            bi9.UriSource = new System.Uri("Resources/Icons/3_29.png", System.UriKind.Relative);
            bi9.EndInit();
            FlagIcon = bi9;
            BitmapImage bi10 = new BitmapImage();
            bi10.BeginInit();
            bi10.DecodePixelWidth = 16;
            bi10.UriSource = new System.Uri("Resources/Icons/3_17.png", System.UriKind.Relative);
            bi10.EndInit();
            MainIcon = bi10;
            BitmapImage bi11 = new BitmapImage();
            bi11.BeginInit();
            bi11.DecodePixelWidth = 16;
            bi11.UriSource = new System.Uri("Resources/Icons/3_30.png", System.UriKind.Relative);
            bi11.EndInit();
            RegIcon = bi11;
            BitmapImage bi12 = new BitmapImage();
            bi12.BeginInit();
            bi12.DecodePixelWidth = 16;
            bi12.UriSource = new System.Uri("Resources/Icons/3_28.png", System.UriKind.Relative);
            bi12.EndInit();
            SphIcon = bi12;
            BitmapImage bi13 = new BitmapImage();
            bi13.BeginInit();
            bi13.DecodePixelWidth = 16;
            bi13.UriSource = new System.Uri("Resources/Icons/3_25.png", System.UriKind.Relative);
            bi13.EndInit();
            SregIcon = bi13;
            BitmapImage bi14 = new BitmapImage();
            bi14.BeginInit();
            bi14.DecodePixelWidth = 16;
            bi14.UriSource = new System.Uri("Resources/Icons/3_20.png", System.UriKind.Relative);
            bi14.EndInit();
            TimerIcon = bi14;
            BitmapImage bi15 = new BitmapImage();
            bi15.BeginInit();
            bi15.DecodePixelWidth = 16;
            bi15.UriSource = new System.Uri("Resources/Icons/3_21.png", System.UriKind.Relative);
            bi15.EndInit();
            WatchIcon = bi15;
            BitmapImage bi16 = new BitmapImage();
            bi16.BeginInit();
            bi16.DecodePixelWidth = 16;
            bi16.UriSource = new System.Uri("Resources/Icons/3_30.png", System.UriKind.Relative);
            bi16.EndInit();
            // DummyIcon is assigned before EncryptionIcon; the order does not matter because no
            // property is read inside this constructor.
            DummyIcon = bi16;
            BitmapImage bi17 = new BitmapImage();
            bi17.BeginInit();
            bi17.DecodePixelWidth = 16;
            bi17.UriSource = new System.Uri("Resources/Icons/3_12.png", System.UriKind.Relative);
            bi17.EndInit();
            EncryptionIcon = bi17;
        }
        /// <summary>
        /// A function that returns an Image from a old file-name.
        /// </summary>
        /// <param name="filename">The file name</param>
        /// <returns>The Image</returns>
        public static BitmapImage ImageFromFile(string filename)
        {
            // A string switch compares exactly and case-sensitively: "io_port.bmp" yields
            // PortIcon, while "IO_PORT.BMP", null or any unknown name falls to the default and
            // yields DummyIcon.
            switch (filename)
            {
                case "io_mem.bmp":
                    return MemoryIcon;

                case "io_port.bmp":
                    return PortIcon;

                case "io_analo.bmp":
                    return AnalogIcon;

                case "io_cpu.bmp":
                    return CpuIcon;

                case "io_com.bmp":
                    return ComIcon;

                case "io_ext.bmp":
                    return ExtIcon;

                case "io_flag.bmp":
                    return FlagIcon;

                case "io_io.bmp":
                    return IoIcon;

                case "io_main.bmp":
                    return MainIcon;

                case "io_reg.bmp":
                    return RegIcon;

                case "io_sph.bmp":
                    return SphIcon;

                case "io_sreg.bmp":
                    return SregIcon;

                case "io_timer.bmp":
                    return TimerIcon;

                case "io_watch.bmp":
                    return WatchIcon;

                default:
                    return DummyIcon;
            }
        }

        /// <summary>
        /// A function that trys to guess an apropriate Icon for the name.
        /// </summary>
        /// <param name="name">The name to ghess an icon for.</param>
        /// <returns>An icon for the given name.</returns>
        public static BitmapImage GuessIcon(string name)
        {
            // Null or empty names skip the search and get the fallback.
            if(string.IsNullOrEmpty(name))
            {
                return DummyIcon;
            }

            // The hint table is rebuilt on every call. Its case-insensitive comparer only governs
            // key uniqueness: adding a key that differs from an existing one only by case makes
            // the initializer throw ArgumentException on each call. The match itself lowercases
            // both sides and tests containment, so "Timer/Counter1" matches "Timer" and "Analog
            // Comparator" matches "Analog".
            var temp = from hint in new System.Collections.Generic.Dictionary<string,BitmapImage>(System.StringComparer.CurrentCultureIgnoreCase)
                       {
                           { "AES", IoIcons.EncryptionIcon },
                           { "Clock", IoIcons.TimerIcon },
                           { "Analog", IoIcons.AnalogIcon },
                           { "ADC", IoIcons.AnalogIcon },
                           { "Event", IoIcons.FlagIcon },
                           { "General", IoIcons.PortIcon },
                           { "Communication", IoIcons.ComIcon },
                           { "Reset", IoIcons.FlagIcon }, 
                           { "Real-Time", IoIcons.TimerIcon }, 
                           { "Two-Wire", IoIcons.ComIcon }, 
                           { "Sleep", IoIcons.TimerIcon }, 
                           { "Serial", IoIcons.ComIcon },
                           { "Watch-Dog", IoIcons.WatchIcon }, 
                           { "CPU", IoIcons.CpuIcon },
                           { "Port", IoIcons.PortIcon },
                           { "DMA", IoIcons.MemoryIcon },
                           { "Timer", IoIcons.TimerIcon },
                           { "Asynchronous", IoIcons.ComIcon },
                           { "Interrupt", IoIcons.ExtIcon },
                           { "Memory", IoIcons.MemoryIcon }
                       }
                       where name.ToLower().Contains(hint.Key.ToLower())
                       select hint.Value;

            // When a name holds several hints, First returns whichever matching entry the
            // dictionary enumerates first; a name such as "USART" contains none and falls through
            // to DummyIcon.
            if (temp.Count() > 0)
            {
                return temp.First();
            }

            return IoIcons.DummyIcon;
        }
    }
}
