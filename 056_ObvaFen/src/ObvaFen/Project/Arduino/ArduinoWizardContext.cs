/*
 * Keeps the sketch import's choices and checks them. Setting the installation folder scans every
 * boards.txt under its hardware folder into the board list and clears the board choice. Choosing a
 * board resets the variant to that board's first one. Errors is rebuilt from the current fields on
 * each read. Each setter raises change notifications for the properties it affects, so a bound
 * view refreshes its lists and selections.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Arduino.IDE.Board.Service;

namespace ObvaFen.Project.Arduino
{
    public interface IArduinoWizardContext
    {
        string ArduinoIdeBaseDirectory { get; set; }
        string FullPathToSketch { get; set; }
        IEnumerable<ArduinoBoard> Boards { get; }
        ArduinoBoard SelectedBoard { get; set; }
        IEnumerable<ArduinoBoardVariant> Variants { get; }
        ArduinoBoardVariant SelectedVariant { get; set; }
        bool HasErrors { get; }
        IEnumerable<string> Errors { get; }
    }

    /// <summary>
    /// What the sketch import needs: the sketch, the Arduino installation, and the board and
    /// variant chosen among the installation's boards.txt files.
    /// </summary>
    public class ArduinoWizardContext : IArduinoWizardContext, INotifyPropertyChanged
    {
        private string ideDirectory;
        private string sketch;
        private ArduinoBoard board;
        private ArduinoBoardVariant variant;
        /// <summary>
        /// Starts empty, so Boards is never null before an installation folder is set.
        /// </summary>
        private List<ArduinoBoard> boards = new List<ArduinoBoard>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting it reads the boards of the installation; a folder without a hardware folder throws.
        /// </summary>
        public string ArduinoIdeBaseDirectory
        {
            get { return ideDirectory; }
            set
            {
                // The null check turns a null value into an empty string because Path.Combine
                // throws on null; the check below then reports it as FileNotFoundException like
                // any other bad folder.
                var hardware = Path.Combine(value ?? string.Empty, "hardware");
                if (string.IsNullOrEmpty(value) || !Directory.Exists(hardware))
                {
                    throw new FileNotFoundException(string.Format("{0} is not an Arduino installation folder", value), hardware);
                }
                // Assigned only after the check passes, so a failing set leaves the previous
                // folder and board list in place.
                ideDirectory = value;
                // Each boards.txt file's folder is read by ArduinoBoardsFile, and the boards of
                // all files are joined in enumeration order; a hardware folder with no boards.txt
                // gives an empty list.
                boards = Directory.EnumerateFiles(hardware, "boards.txt", SearchOption.AllDirectories)
                    .SelectMany(file => new ArduinoBoardsFile(Path.GetDirectoryName(file)).Boards).ToList();
                // Goes through the setter rather than the field, so the variant is also cleared
                // (Variants is empty for a null board) and the board notifications fire.
                SelectedBoard = null;
                Changed("ArduinoIdeBaseDirectory");
                Changed("Boards");
            }
        }

        public string FullPathToSketch
        {
            get { return sketch; }
            set { sketch = value; Changed("FullPathToSketch"); }
        }

        public IEnumerable<ArduinoBoard> Boards
        {
            get { return boards; }
        }

        public ArduinoBoard SelectedBoard
        {
            get { return board; }
            set
            {
                board = value;
                // Writes the field, not SelectedVariant, and raises the notifications below
                // instead. For a board with variants A and B this picks A; for null it picks null.
                variant = Variants.FirstOrDefault();
                Changed("SelectedBoard");
                Changed("Variants");
                Changed("SelectedVariant");
            }
        }

        public IEnumerable<ArduinoBoardVariant> Variants
        {
            // An empty sequence rather than null, so callers can enumerate it with no board
            // chosen.
            get { return board == null ? Enumerable.Empty<ArduinoBoardVariant>() : board.Variants; }
        }

        public ArduinoBoardVariant SelectedVariant
        {
            get { return variant; }
            set { variant = value; Changed("SelectedVariant"); }
        }

        public bool HasErrors
        {
            // Builds the whole error list on each read.
            get { return Errors.Any(); }
        }

        public IEnumerable<string> Errors
        {
            get
            {
                var errors = new List<string>();
                if (string.IsNullOrEmpty(sketch) || !File.Exists(sketch))
                {
                    errors.Add("The sketch file does not exist");
                }
                // Stays null only until a set succeeds, because the setter throws on any folder
                // without a hardware folder.
                if (ideDirectory == null)
                {
                    errors.Add("The Arduino IDE path is not an Arduino installation");
                }
                // The variant is checked only when a board is chosen, so at most one of these two
                // messages appears.
                if (board == null)
                {
                    errors.Add("No board is selected");
                }
                else if (variant == null)
                {
                    errors.Add("No device is selected");
                }
                return errors;
            }
        }

        private void Changed(string name)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
