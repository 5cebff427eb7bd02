// The dialog service: modal questions with a set of buttons.
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    /// <summary>
    /// This interface has no members and carries only a Guid, so it acts as a key type; the dialog
    /// members are on IDialogService.
    /// </summary>
    [Guid("455ceb66-1796-4a13-a1fb-7ff2e1968c27")]
    public interface SDialogService
    {
    }

    /// <summary>
    /// Each overload adds one parameter to the one before it. The object returned is the choice
    /// that was clicked, so callers compare it by reference with the entries they passed in
    /// choices, for example DialogButton.Yes.
    /// </summary>
    public interface IDialogService
    {
        object ShowDialog(Window owner, string text);
        object ShowDialog(Window owner, string text, string caption);
        object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices);
        object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices, DialogIcon icon);
        object ShowDialog(Window owner, string text, string caption, IEnumerable<object> choices, DialogIcon icon, object defaultChoice);
        /// <summary>
        /// The grouped overloads take a dialogGroup name after the text, and then follow the same
        /// chain of added parameters as ShowDialog.
        /// </summary>
        object ShowDialogGrouped(Window owner, string text, string dialogGroup);
        object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption);
        object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices);
        object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices, DialogIcon icon);
        object ShowDialogGrouped(Window owner, string text, string dialogGroup, string caption, IEnumerable<object> choices, DialogIcon icon, object defaultChoice);
        /// <summary>
        /// Unlike the choice dialogs, this one returns a string.
        /// </summary>
        string ShowEnhancedFolderBrowserDialog(string title, string initialDirectory);
    }

    /// <summary>
    /// Members with similar meanings, such as Error, Stop and Critical, or None and NoIcon, are not
    /// aliases. Each has its own value, so a switch on DialogIcon must list each one.
    /// </summary>
    public enum DialogIcon
    {
        None,
        NoIcon,
        Default,
        Error,
        ErrorShield,
        Stop,
        Critical,
        Help,
        Asterisk,
        Question,
        QuestionMark,
        Information,
        InformationShield,
        Warning,
        Exclamation,
        NorvadorStudio
    }

    /// <summary>
    /// A dialog choice; the dialog shows its text and returns the instance that was clicked.
    /// </summary>
    public sealed class DialogButton
    {
        /// <summary>
        /// DialogButton does not override Equals, so a clicked button matches these shared static
        /// instances only by reference.
        /// </summary>
        public static readonly DialogButton Ok = new DialogButton("OK");
        public static readonly DialogButton Yes = new DialogButton("Yes");
        public static readonly DialogButton No = new DialogButton("No");
        public static readonly DialogButton Continue = new DialogButton("Continue");

        private readonly string text;

        /// <summary>
        /// The constructor is private and the class is sealed, so the four static fields are the
        /// only DialogButton instances that exist.
        /// </summary>
        private DialogButton(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class DialogButtonSet
    {
        /// <summary>
        /// These arrays are typed as IEnumerable&lt;object&gt; so they can be passed directly as
        /// choices. They hold the shared DialogButton instances, so a result from the dialog can be
        /// checked with == against DialogButton.Yes or DialogButton.No.
        /// </summary>
        public static readonly IEnumerable<object> Ok = new object[] { DialogButton.Ok };
        public static readonly IEnumerable<object> YesNo = new object[] { DialogButton.Yes, DialogButton.No };
        public static readonly IEnumerable<object> Continue = new object[] { DialogButton.Continue };
    }
}
