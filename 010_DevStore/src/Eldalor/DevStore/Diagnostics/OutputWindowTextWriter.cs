/*
 * Sends text written through a TextWriter to a Visual Studio output window pane. The start of each
 * line gets the current UTC time and, when the writing thread is the WPF application's dispatcher
 * thread, a "(UI) " tag. The appendPrefix flag links the methods: Write clears it after adding the
 * prefix, and the parameterless WriteLine sets it again. Because of this, only the first Write
 * after a line break is prefixed.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows;
using System.Threading;

namespace Eldalor.DevStore.Diagnostics
{
    internal class OutputWindowTextWriter : TextWriter
    {
        private IVsOutputWindowPane outputPane;
        bool appendPrefix = true;

        public OutputWindowTextWriter(IVsOutputWindowPane outputPane)
        {
            this.outputPane = outputPane;
        }

        public override Encoding Encoding { get { return Encoding.UTF8; } }

        public override void Write(string value)
        {
            if (appendPrefix)
            {
                var theadId = Thread.CurrentThread.ManagedThreadId;
                var theadIdUI = Application.Current.Dispatcher.Thread.ManagedThreadId;
                if (theadId == theadIdUI)
                {
                    value = "(UI) " + value;
                }
                value = DateTime.UtcNow.ToLongTimeString() + " " + value;
                appendPrefix = false;
            }

            this.outputPane.OutputStringThreadSafe(value);
        }

        public override void WriteLine()
        {
            this.outputPane.OutputStringThreadSafe(Environment.NewLine);
            appendPrefix = true; ;
        }

        public override void WriteLine(string value)
        {
            Write(value);
            WriteLine();
        }
    }
}
