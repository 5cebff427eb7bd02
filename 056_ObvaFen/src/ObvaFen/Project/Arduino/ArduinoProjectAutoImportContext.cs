using Arduino.IDE.Board.Service;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// An Automation object that provides information used by the new project wizard to 
    /// actually create the new project.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class ArduinoProjectAutoImportContext
    {
        /// <summary>
        /// Name of the automation thing.
        /// </summary>
        public const string AutomationName = "Arduino.ArduinoProjectAutoImportContext";

        /// <summary>
        /// Gets or sets the board for the created project.
        /// </summary>
        public string BoardName { get; set; }

        /// <summary>
        /// Gets or sets a full path to the sketch.
        /// </summary>
        public string FullPathToSketch { get; set; }

        /// <summary>
        /// Gets or sets a directory of Arduino IDE.
        /// </summary>
        public string ArduinoIdeBaseDirectory { get; set; }

        /// <summary>
        /// Create a WizardContext from this object.
        /// </summary>
        /// <returns>A correctly-configured Wizard context.</returns>
        public ArduinoWizardContext Create()
        {
            // Assigned before Boards and Variants are read below.
            ArduinoWizardContext context = new ArduinoWizardContext();
            context.ArduinoIdeBaseDirectory = this.ArduinoIdeBaseDirectory;
            context.FullPathToSketch = FullPathToSketch;
            // Exact, case-sensitive match on the board name; the first match wins.
            var board = context.Boards.FirstOrDefault(x => x.Board == this.BoardName);
            
            if (board != null)
            {
                context.SelectedBoard = board;
                // Read after SelectedBoard is set, and the first variant is taken. A missing board
                // or variant throws NullReferenceException with a message naming it.
                var variant = context.Variants.FirstOrDefault();
                
                if (variant != null)
                {
                    context.SelectedVariant = variant;
                }
                else
                {
                    throw new NullReferenceException(string.Format("There are no variants for the board {0}", this.BoardName));
                }
            }
            else
            {
                throw new NullReferenceException(string.Format("The board {0} is not found in the list of boards in the arduino installation {1}", this.BoardName, this.ArduinoIdeBaseDirectory));
            }

            return context;
        }
    }
}
