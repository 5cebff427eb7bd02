using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.Project.Management.UI
{
    /// <summary>
    /// Edits a build event command. The project's macros are listed beside it: a double click
    /// inserts one, and Export writes them all through the page's export action.
    /// </summary>
    public class BuildEventEditorDialog : Form
    {
        private readonly Action<string> _exportMacros;
        private readonly TextBox _command = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Top, Height = 120 };
        private readonly ListView _macros = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };

        public BuildEventEditorDialog(Action<string> exportMacros)
        {
            _exportMacros = exportMacros;
            Text = "Build Event Command";
            Size = new System.Drawing.Size(600, 420);
            _macros.Columns.Add("Macro", 200);
            _macros.Columns.Add("Value", 360);
            _macros.DoubleClick += (sender, e) =>
            {
                if (_macros.SelectedItems.Count > 0)
                {
                    _command.SelectedText = _macros.SelectedItems[0].Text;
                }
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var export = new Button { Text = "Export..." };
            export.Click += (sender, e) => Export();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, export });
            Controls.Add(_macros);
            Controls.Add(_command);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string BuildEventCommand
        {
            get { return _command.Text; }
            set { _command.Text = value; }
        }

        public string FileNameFilter { get; set; }

        public string DefaultExportFileName { get; set; }

        public void SetMacros(IEnumerable<KeyValuePair<string, string>> macros)
        {
            _macros.Items.Clear();
            foreach (var macro in macros)
            {
                _macros.Items.Add(new ListViewItem(new[] { macro.Key, macro.Value }));
            }
        }

        private void Export()
        {
            using (var dialog = new SaveFileDialog { Filter = FileNameFilter, FileName = DefaultExportFileName })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _exportMacros(dialog.FileName);
                }
            }
        }
    }
}
