/*
 * Event data naming an action and its number; both values are fixed by the constructor and can
 * only be read afterwards.
 */
using System;

namespace ProjectImporter.Core.Framework
{
    public class ActivityEventArgs : EventArgs
    {
        public string ActionName { get; private set; }
        public int ActionNumber { get; private set; }

        public ActivityEventArgs(string actionName, int actionNumber)
        {
            ActionNumber = actionNumber;
            ActionName = actionName;
        }
    }
}
