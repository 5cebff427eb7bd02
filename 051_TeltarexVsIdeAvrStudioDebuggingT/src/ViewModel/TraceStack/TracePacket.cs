/*
 * Holds one row of the trace stack: a jump from a source to a destination address with their code
 * locations, plus a sequence number, an exception flag and an optional repeat count. The row
 * colour is fixed once in the constructor. Only the repeat count can change afterwards, and it
 * raises a change notification so a merged row refreshes in the view.
 */
using System.ComponentModel;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.TraceStack
{
    public class TracePacket : INotifyPropertyChanged
    {
        private uint? _repeatCount;

        public ulong SequenceNo { get; private set; }

        public CodeLocationInfo Source { get; private set; }

        public CodeLocationInfo Destination { get; private set; }

        public bool IsException { get; private set; }

        public string? RowColor { get; private set; }

        /// <summary>
        /// Null means the jump occurred once. The stack view model keeps single jumps at null and
        /// raises the count when it merges repeats.
        /// </summary>
        public uint? RepeatCount
        {
            get
            {
                return _repeatCount;
            }
            set
            {
                _repeatCount = value;
                OnPropertyChanged("RepeatCount");
            }
        }

        public TracePacket(ulong sequenceNo, ulong sourceAddress, CodeLocation? soureCodeLocation,
                           ulong destinationAddress, CodeLocation? destinationCodeLocation,
                           uint? repeatCount, bool isException = false)
        {
            RepeatCount = repeatCount;
            SequenceNo = sequenceNo;
            Source = new CodeLocationInfo(sourceAddress, soureCodeLocation);
            Destination = new CodeLocationInfo(destinationAddress, destinationCodeLocation);
            IsException = isException;
            RepeatCount = repeatCount;
            RowColor = GetRowColor();
        }

        private string? GetRowColor()
        {
            // Both addresses being zero marks the row red, and this takes precedence over the
            // exception flag, which gives yellow. Other rows get no colour.
            if (Destination.Address == 0 && Source.Address == 0)
            {
                return "Red";
            }

            if (IsException)
            {
                return "Yellow";
            }

            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
