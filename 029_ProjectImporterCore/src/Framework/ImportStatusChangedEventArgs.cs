/*
 * Event data carrying one ImportStatus value, set once at construction and then read by event
 * handlers.
 */
using System;

namespace ProjectImporter.Core.Framework
{
    public class ImportStatusChangedEventArgs : EventArgs
    {
        public ImportStatus Status { get; private set; }
        
        public ImportStatusChangedEventArgs(ImportStatus status)
        {
            this.Status = status; 
        }
    }
}
