/*
 * Opens a source file in the editor, selects the span a code location describes, and puts a line
 * marker on the span's start line. NavigateToDocument asks the shell to open the file through the
 * project, takes the document data from the window frame, turns it into a VsTextBuffer (directly
 * or through IVsTextBufferProvider), and then asks the text manager to navigate.
 * CreateTextMarkerInGivenLine keeps the last marker in the static LineMarker property and
 * invalidates it before making the next one. A null service, frame, document data or buffer ends
 * the call quietly.
 */
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;

namespace Teltarex.VsIde.AvrStudio.Utils.CodeNavigation
{
    static class CodeEditorHelper
    {
        public static void NavigateToDocument(CodeLocation codeLocation)
        {
            if (null == codeLocation || string.IsNullOrEmpty(codeLocation.File))
            {
                return;
            }

            IVsUIShellOpenDocument shellOpenDocument = ShellServices.IVsUIShellOpenDocument();
            if (null == shellOpenDocument)
            {
                return;
            }

            IVsWindowFrame windowFrame;
            Guid logViewId = VSConstants.LOGVIEWID_Code;
            uint itemId;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider OleServiceProvider;
            IVsUIHierarchy ivsUiHierarchy;
            shellOpenDocument.OpenDocumentViaProject(codeLocation.File, ref logViewId, out OleServiceProvider, out ivsUiHierarchy, out itemId, out windowFrame);
            if (null == windowFrame) { return; }

            object windowData;
            windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocData, out windowData);
            if (null == windowData) { return; }

            // Document data may be the buffer itself or only a provider of it; if neither gives a
            // VsTextBuffer, nothing is selected or marked.
            VsTextBuffer textBuffer = windowData as VsTextBuffer;
            if (null == textBuffer)
            {
                IVsTextBufferProvider textBufferProvider = windowData as IVsTextBufferProvider;
                if (null != textBufferProvider)
                {
                    IVsTextLines textLines;
                    textBufferProvider.GetTextBuffer(out textLines);
                    textBuffer = textLines as VsTextBuffer;
                }
            }

            if (null != textBuffer)
            {
                IVsTextManager textMgr = Package.GetGlobalService(typeof(VsTextManagerClass)) as IVsTextManager;
                if (null == textMgr)
                {
                    return;
                }

                int lineLength = 0;
                ((IVsTextBuffer)textBuffer).GetLengthOfLine(codeLocation.ELine - 1, out lineLength);
                codeLocation.ECol = lineLength;
                textMgr.NavigateToLineAndColumn((IVsTextBuffer)textBuffer, ref logViewId, codeLocation.SLine - 1,
                                                codeLocation.SCol < 0 ? 0 : codeLocation.SCol, codeLocation.ELine - 1,
                                                codeLocation.ECol < 0 ? 0 : codeLocation.ECol);
                CreateTextMarkerInGivenLine(textBuffer, codeLocation.SLine - 1);
            }
        }

        private static void CreateTextMarkerInGivenLine(VsTextBuffer buffer, int line)
        {
            try
            {
                if (null != LineMarker)
                {
                    LineMarker.Invalidate();
                }
                var linesBuffe = buffer as IVsTextLines;
                IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
                // The marker spans column 0 to column 0 of the given line. A failing HRESULT is
                // thrown and caught below, so navigation still completes, just without a new
                // marker.
                ErrorHandler.ThrowOnFailure(linesBuffe.CreateLineMarker(9, line, 0, line, 0, null, markers));
                LineMarker = markers[0];
            }
            catch (Exception){}
        }

        /// <summary>
        /// Static, so one marker reference is shared by every call in the process.
        /// </summary>
        static IVsTextLineMarker LineMarker { get; set; }
    }
}
