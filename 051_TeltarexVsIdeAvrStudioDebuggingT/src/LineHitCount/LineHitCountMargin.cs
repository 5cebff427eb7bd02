using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.LineHitCount
{
    /// <summary>
    /// The Line Hit Count Margin is a small pane to the left of the document window, similar to the
    /// way Visual Studio displays line numbers in the left margin. In this case we display the code
    /// coverage hit count for every line.
    /// </summary>
    internal class LineHitCountMargin : Border, IWpfTextViewMargin
    {
        private bool _isDisposed;
        public const string VsViewKindCode = "{7651A701-06E5-11D1-8EBD-00A0C90F26EA}";
        /// <summary>
        /// GetTextViewMargin answers to this name, and it is also the object name in
        /// ObjectDisposedException.
        /// </summary>
        public const string MarginName = "Line Hit Count Margin";

        private readonly IWpfTextView _textView;
        private readonly IHitCountGlyphCreator _hitCountGlyphCreator;
        private readonly ILineHitCountManager _lineHitCountManager;
        /// <summary>
        /// Mirrors the hit-count toggle. It starts from the publisher's HitCount and ToggleHitCount
        /// changes it.
        /// </summary>
        private bool _hitcountButtonStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="textViewParam">Text view of the current file.</param>
        /// <param name="lineHitCountManagerParam">Line hit count manager which knows about hit count data for a particular file</param>
        /// <param name="hitCountGlyphDrawerParam">Instance of glyph creator which creates glyphs to be displayed within the margin</param>
        public LineHitCountMargin(IWpfTextView textViewParam, ILineHitCountManager lineHitCountManagerParam,
                                  IHitCountGlyphCreator hitCountGlyphDrawerParam) :
            this(textViewParam, lineHitCountManagerParam,
                hitCountGlyphDrawerParam, global::Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceViewEventPublisher.Instance,
                global::Teltarex.VsIde.AvrStudio.Debugging.CodeCoverage.CoverageService.Instance)
        {           
        }

        /// <summary>
        /// Glyphs are placed on this canvas by absolute top and left. It becomes the Border's only
        /// child.
        /// </summary>
        private readonly Canvas _hitCountGlyphCanvas = new Canvas();
        
        public LineHitCountMargin(IWpfTextView textViewParam, ILineHitCountManager lineHitCountManagerParam,
                                  IHitCountGlyphCreator hitCountGlyphDrawerParam,
                                  ITraceViewEventPublisher traceViewEventPublisher,
                                  ICoverageService coverageService)
        {
            // The publisher and coverage service must be stored before the subscriptions below,
            // which read them.
            TraceViewEventPublisher = traceViewEventPublisher;
            CoverageService = coverageService;
            _textView = textViewParam;
            _lineHitCountManager = lineHitCountManagerParam;
            _hitCountGlyphCreator = hitCountGlyphDrawerParam;
            _hitcountButtonStatus = TraceViewEventPublisher.HitCount;
            SubscribeToViewChangeEvents();
            // Subscriptions are released when the view closes, not in Dispose.
            _textView.Closed += (sender, args) =>
            {
                UnSubscribeToViewChangeEvents();
            };
            // A coverage tracker must exist when the margin is built, since its event is
            // subscribed without a null check.
            SubscribeToCoverageEvents();
            _textView.Closed += (sender, args) =>
            {
                UnSubscribeToCoverageEvents();
            };
            InitMarginProperties();
            _hitCountGlyphCanvas.Margin = new Thickness(0);
            _hitCountGlyphCanvas.Background = Brushes.Transparent;
            Child = _hitCountGlyphCanvas;
            // Draws once right away so the margin is correct before the first layout or coverage
            // event.
            UpdateLineHitCountMargin();
        }

        protected ICoverageService CoverageService { get; set; }

        private void InitMarginProperties()
        {
            // Clipping hides the part of a glyph that sits above the viewport when the first line
            // is scrolled partly out of view.
            ClipToBounds = true;
            Background = new SolidColorBrush(Colors.WhiteSmoke);
            BorderBrush = new SolidColorBrush(Colors.White);
            Width = 40;
            BorderThickness = new Thickness(.5);
        }

        private void UpdateLineHitCountMargin()
        {
            // Counts show only while the toggle is on and the buffer text still matches the traced
            // file. The whole snapshot is hashed on every layout change.
            if (_hitcountButtonStatus && !_lineHitCountManager.IsFileModified(_textView.TextSnapshot))
            {
                SetHitCountMarginVisibility(Visibility.Visible);
                UpdateLineHitCount();
            }
            else
            {
                // When collapsed, the existing glyphs stay on the canvas but are hidden until the
                // next visible update redraws them.
                SetHitCountMarginVisibility(Visibility.Collapsed);
            }
        }

        private void SetHitCountMarginVisibility(Visibility visibility)
        {
            Visibility = visibility;
        }

        /// <summary>
        /// This is called whenever the layout or display changes on our view, for instance when scrolling,
        /// typing, etc.
        /// </summary>
        private void TextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            UpdateLineHitCountMargin();
        }

        /// <summary>
        /// This is called when the user zooms in or out within the view. We need to update our width to always
        /// be as we want to be relative to the current zoom level.
        /// </summary>
        private void TextView_ZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
        {
            // Zoom changes the line height, which sizes and spaces the glyphs.
            UpdateLineHitCountMargin();
        }

        /// <summary>
        /// The result is never positive. Example: ViewportTop 120 and first line top 112 give -8,
        /// so the first glyph starts 8 pixels above the canvas top and is clipped.
        /// </summary>
        private double AdjustFactorForYCoOrdinate()
        {
             //This is required because the coordinates are w.r.t text view and even when the view port is scrolled the
            // the coordinates remain same with respect to the text view. Because of this reason the view port top is subtracted
            // to get the offset. 
            //textViewLine.Top is subtracted because the view port top does not officially start from the first line. 
            //There is a fixed offset with which it starts
           double viewPortTop = _textView.ViewportTop;
           double firstLineTop = _textView.TextViewLines.FirstVisibleLine.Top;
            return -Math.Abs(Math.Abs(viewPortTop) - Math.Abs(firstLineTop));
        }

        private int GetLineNumberFromTextViewLine(ITextViewLine line)
        {
            // Snapshot line numbers are zero-based. The hit-count lookup expects numbering from 1.
            return line.Snapshot.GetLineNumberFromPosition(line.Start.Position) + 1;
        }

        private void UpdateLineHitCount()
        {            
            // TextViewLines is null until the view has done its first layout, which can include
            // the call made from the constructor.
            if (_textView.TextViewLines == null)
            {
                return;
            }
            int firstVisibleLine = GetLineNumberFromTextViewLine(_textView.TextViewLines.FirstVisibleLine);
            
            int lastVisibleLine = GetLineNumberFromTextViewLine(_textView.TextViewLines.LastVisibleLine);
            
            var hitCountValues = _lineHitCountManager.GetHitCountDataForGivenRangeOfLines(firstVisibleLine,
                                                                                          lastVisibleLine);
            // Line height is scaled by the zoom percentage. For example, 16 at zoom 150 gives 24.
            double heightOfLine = _textView.LineHeight*(_textView.ZoomLevel/100);
            double adjustFactorForYCoOrdinate = AdjustFactorForYCoOrdinate()*(_textView.ZoomLevel/100);
            // The glyph for the i-th visible line is placed at the offset plus i times
            // heightOfLine.
            var glyphList = _hitCountGlyphCreator.GetHitCountGlyphs(hitCountValues, adjustFactorForYCoOrdinate,
                                                                    heightOfLine);

            AddHitCountGlyphsToCanvas(glyphList);
        }

        private void ClearHitCountCanvas()
        {
            if (_hitCountGlyphCanvas.Children.Count > 0)
            {
                //clear all previously drawn ranges
                _hitCountGlyphCanvas.Children.Clear();
            }
        }

        private void AddHitCountGlyphsToCanvas(IEnumerable<GlyphData> hitCountGlyphDataList)
        {
            // Glyphs are rebuilt on every update, so the old ones must be removed first or they
            // would pile up.
            ClearHitCountCanvas();
            foreach (var glyphData in hitCountGlyphDataList)
            {
                double yCoordinate = glyphData.TopOfElement;
                var glyphElement = glyphData.GlyphElement;
                Canvas.SetTop(glyphElement, yCoordinate);
                // Glyphs are inset one pixel from the margin's left edge.
                Canvas.SetLeft(glyphElement, 1);
                _hitCountGlyphCanvas.Children.Add(glyphElement);
            }
        }

        private void SubscribeToCoverageEvents()
        {            
            CoverageService.GetCoverageTracker().CoverageChanged += CoverageChanged;
            TraceViewEventPublisher.ToggleHitCount += ToggleHitCount;
        }
        
        private ITraceViewEventPublisher TraceViewEventPublisher { get; set; }

        private void UnSubscribeToCoverageEvents()
        {
            // The handler is removed from whatever tracker GetCoverageTracker returns when the
            // view closes.
            CoverageService.GetCoverageTracker().CoverageChanged -= CoverageChanged;
            TraceViewEventPublisher.ToggleHitCount -= ToggleHitCount;
        }

        private void SubscribeToViewChangeEvents()
        {
            _textView.LayoutChanged += TextView_LayoutChanged;
            _textView.ZoomLevelChanged += TextView_ZoomLevelChanged;
        }

        private void UnSubscribeToViewChangeEvents()
        {
            _textView.LayoutChanged -= TextView_LayoutChanged;
            _textView.ZoomLevelChanged -= TextView_ZoomLevelChanged;
        }

        private void CoverageChanged(object sender, EventArgs eventArgs)
        {
            UpdateLineHitCountMargin();
        }

        private void ToggleHitCount(object sender, ToggleStateEventArgs e)
        {
            // The new state is stored before the redraw so UpdateLineHitCountMargin sees it.
            _hitcountButtonStatus = e.On;
            UpdateLineHitCountMargin();
        }

        #region IWpfTextViewMargin Members

        /// <summary>
        /// Dispose the margin.
        /// </summary>
        public void Dispose()
        {
            // Only sets the flag. After this, MarginSize, Enabled and VisualElement throw
            // ObjectDisposedException.
            if (!_isDisposed)
            {
                GC.SuppressFinalize(this);
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Gets the margin control.
        /// </summary>
        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // Lets the editor look this margin up by MarginName. Any other name yields null.
            return marginName == LineHitCountMargin.MarginName ? this : null;
        }

        /// <summary>
        /// Gets the margin's width.
        /// </summary>
        public double MarginSize
        {
            get
            {
                ThrowExceptionIfAlreadyDisposed();

                // ActualWidth comes from layout, so it is 0 while the margin is collapsed.
                return ActualWidth;
            }
        }

        private void ThrowExceptionIfAlreadyDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(MarginName);
            }
        }

        /// <summary>
        /// Gets whether or not the margin is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                ThrowExceptionIfAlreadyDisposed();

                // There are no scenarios in which the margin goes from enabled to disabled
                // or vice versa. Thus, if the margin is currently disabled, we're not going to be enabling it.
                return true;
            }
        }

        // Provide ability to obtain the margin visual element (this object).
        public FrameworkElement VisualElement
        {
            // Since this margin derives from Border, this is the object which renders
            // the margin.
            get
            {
                ThrowExceptionIfAlreadyDisposed();
                return this;
            }
        }

        #endregion
    }
}
