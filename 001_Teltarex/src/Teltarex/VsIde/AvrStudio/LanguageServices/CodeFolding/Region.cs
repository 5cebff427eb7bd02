namespace Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding
{
    /// <summary>
    /// Adds an end line and hover text to the start data from PartialRegion.
    /// </summary>
    class Region : PartialRegion
    {
        public int                  EndLine           { get; set; }
        public string               HoverText         { get; set; }
    }
}
