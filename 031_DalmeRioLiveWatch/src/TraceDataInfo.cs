/*
 * Represents one watched expression as a WPF DependencyObject, so that expression, value, address
 * and enable state support binding and change notification. Other details are plain properties.
 * Entries form a tree: passing a parent to the constructor appends the new node to that parent's
 * Children list. Two subclasses preset the constructor arguments: one for a node with no address,
 * value or size, and one for an error node, which places its message in the address slot.
 */
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System.Windows;
using ObvaFen.Services;

namespace DalmeRio.LiveWatch
{
    public class TraceDataInfo : DependencyObject
    {
        public static readonly DependencyProperty ExpressionProperty =
            DependencyProperty.Register("Expression", typeof(string), typeof(TraceDataInfo));

        /// <summary>
        /// Enable and NotRunning default to false. Expression, Value, Address and InLocalScope use
        /// the type's default instead.
        /// </summary>
        public static readonly DependencyProperty EnableProperty =
            DependencyProperty.Register("Enable", typeof(bool), typeof(TraceDataInfo), new PropertyMetadata(false));

        public static readonly DependencyProperty NotRunningProperty =
            DependencyProperty.Register("NotRunning", typeof(bool), typeof(TraceDataInfo), new PropertyMetadata(false));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(TraceDataInfo));

        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(TraceDataInfo));

        public static readonly DependencyProperty InLocalScopeProperty =
            DependencyProperty.Register("InLocalScope", typeof(bool), typeof(TraceDataInfo));

        private readonly List<TraceDataInfo> _children = new List<TraceDataInfo>();

        /// <summary>
        /// variables and newAddress must not be null, because both are split or scanned here. Most
        /// properties are copied straight in, and the rest are derived by the helpers below.
        /// </summary>
        public TraceDataInfo(string variables, TypeClass typeClass, string newAddress, string newValue,
            bool newEnable, string newBreakpointid, string accessmode, bool valid, int size, TraceDataInfo parent)
        {
            Expression = variables;
            // For example, an expression of "x,h" gives Watched "x"; an expression with no comma
            // is kept whole.
            Watched = GetFirstValue(variables);
            Value = newValue;
            // "ptr\r\n" becomes "ptr". Only newline, carriage return and tab are removed; spaces
            // stay.
            Address = RemoveSpecialCharacters(newAddress);
            Enable = newEnable;
            // Starting at true makes the first change of the binding fire, which refreshes the
            // icon.
            NotRunning = true; // Force icon update for new variables
            AccessMode = accessmode;
            AccessModeIndex = GetAccessModeIndex(accessmode);
            BreakpointId = newBreakpointid;
            Valid = valid;
            Size = size;
            Parent = parent;
            Typeclass = typeClass;
            ShowSource = false;
            Formatspesifier = GetFormatSpesifier(variables, typeClass);
            InLocalScope = false;

            // Called last, so the child is fully set up before it becomes visible through the
            // parent's Children.
            UpdateParentInfo(parent, this);
        }

        public bool ShowSource { get; set; }
        public int Size { get; set; }

        public string Watched { get; set; }

        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public TypeClass Typeclass { get; set; }
        public String AccessMode { get; set; }
        public int AccessModeIndex { get; set; }
        public string BreakpointId { get; set; }
        public FormatSpecifiers Formatspesifier { get; set; }
        public Object Parent { get; set; }

        /// <summary>
        /// Exposes the live list rather than a copy, so adding through it changes this node.
        /// </summary>
        public IList<TraceDataInfo> Children => _children;

        public bool HasChildren => _children.Count > 0;

        public bool Enable
        {
            get { return (bool)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }

        public bool NotRunning
        {
            get { return (bool)GetValue(NotRunningProperty); }
            set { SetValue(NotRunningProperty, value); }
        }

        public bool Valid
        {
            get { return (bool)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool InLocalScope
        {
            get { return (bool)GetValue(InLocalScopeProperty); }
            set { SetValue(InLocalScopeProperty, value); }
        }

        public ITraceSource Source { get; set; }
        public ITraceSession Session { get; set; }
        public TraceSourceType SourceType { get; set; }
        public Dictionary<String, object> Properties { get; set; }

        private String RemoveSpecialCharacters(String newAddress)
        {
            return newAddress.Replace("\n", string.Empty)
                .Replace("\r", string.Empty)
                .Replace("\t", string.Empty);
        }

        private void UpdateParentInfo(TraceDataInfo parent, TraceDataInfo child)
        {
            parent?.Children.Add(child);
        }

        /// <summary>
        /// "Write" maps to 0, "Read" to 1, and anything else, including empty or null, to 2. The
        /// comparison is case-sensitive.
        /// </summary>
        private static int GetAccessModeIndex(String accessMode)
        {
            switch (accessMode)
            {
                case "Write":
                    return 0;
                case "Read":
                    return 1;
                default:
                    return 2; // Read/Write
            }            
        }

        /// <summary>
        /// A specifier that Helpers.TraceDataFormatter finds in the expression, using ";" as the
        /// separator, takes priority. Only when it returns None does the type class decide:
        /// Unsigned gives unsigned decimal, Signed gives signed decimal, and anything else gives
        /// None.
        /// </summary>
        private static FormatSpecifiers GetFormatSpesifier(String variables, TypeClass typeClass)
        {
            FormatSpecifiers ret = Helpers.TraceDataFormatter(variables, ";");
            if (ret != FormatSpecifiers.None)
            {
                return ret;
            }

            switch (typeClass)
            {
                case TypeClass.Unsigned:
                    return FormatSpecifiers.Usigneddecimalinteger;
                case TypeClass.Signed:
                    return FormatSpecifiers.Signeddecimalinteger;
                default:
                    return FormatSpecifiers.None;
            }
        }

        private static String GetFirstValue(String newWatched)
        {
            // StringSplitOptions.None keeps empty entries, so ",h" gives an empty string instead
            // of "h".
            return newWatched.Split(new[] { "," }, StringSplitOptions.None)[0];
        }
    }

    /// <summary>
    /// Address, value, breakpoint id and access mode are empty, so the access mode index comes out
    /// as 2, and the size is 0.
    /// </summary>
    public class CompositeTraceDataInfo : TraceDataInfo
    {
        public CompositeTraceDataInfo(string variables, TypeClass typeClass, TraceDataInfo parent) :
            base(variables, typeClass, string.Empty, string.Empty, false, string.Empty, string.Empty, false, 0, parent)
        {
        }
    }

    /// <summary>
    /// The type class is Unknown, the message is stored as the Address, and the value is empty.
    /// </summary>
    public class ErrorTraceDataInfo : TraceDataInfo
    {
        public ErrorTraceDataInfo(string variables, String message, TraceDataInfo parent) :
            base(variables, TypeClass.Unknown, message, string.Empty, true, string.Empty, string.Empty, false, 0, parent)
        {
        }
    }
}
