/*
 * A WPF element that draws a register value as one or two rows of small rounded squares, one per
 * bit, and lets the user toggle a bit by clicking it. Value, mask, previous value, styling and
 * decorations arrive through dependency properties. OnPropertyChanged redraws the control, and
 * first rebuilds m_decorations through DecorateBits when the decorations or the bit count change.
 * OnRender lays out the cells and stores the cell size in m_bitDrawSize. GetBitFromPos uses that
 * size to map the pointer to a bit number for clicks and tooltips, so hit-testing follows the
 * latest render.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.CustomControls
{
	public class BitDisplay : FrameworkElement
	{
		/// <summary>
		/// Side length in pixels of one square cell, including padding, set by OnRender and read by
		/// GetBitFromPos; it stays 0 until the first render.
		/// </summary>
		private int m_bitDrawSize;
		public static DependencyProperty IsChangesHighlightedProperty =
			DependencyProperty.Register("IsChangesHighlighted", typeof (bool), typeof(BitDisplay),
				new PropertyMetadata(true));
		/// <summary>
		/// Per-bit decorations indexed by bit number, index 0 being the least significant bit; null
		/// until BitDecoration has been set.
		/// </summary>
		private BitDisplayDecoration[] m_decorations;

		/// <summary>
		/// Merges the control's generic resource dictionary into its own resources; the empty
		/// ToolTip is replaced per bit by OnPreviewMouseMove.
		/// </summary>
		public BitDisplay()
		{
			MinHeight = 8;
			MinWidth = 64;
			ToolTip = string.Empty;
			ResourceDictionary rd = Application.LoadComponent(new Uri("/IoView;component/CustomControls/BitDisplay.Generic.xaml", UriKind.Relative)) as ResourceDictionary;
			Resources.MergedDictionaries.Add(rd);
		}

		public static DependencyProperty FillProperty =
			DependencyProperty.Register("BitFill", typeof (Brush), typeof (BitDisplay),
				new PropertyMetadata(Brushes.White));

		public Brush BitFill
		{
			get {return (Brush)GetValue(FillProperty);}
			set {SetValue(FillProperty, value);}
		}

		public static DependencyProperty BitStrokeProperty =
			DependencyProperty.Register("BitStroke", typeof (Pen), typeof(BitDisplay),
				new PropertyMetadata(new Pen(Brushes.Black, 1)));

		public Pen BitStroke
		{
			get { return (Pen)GetValue(BitStrokeProperty); }
			set { SetValue(BitStrokeProperty, value); }
		}

		public static DependencyProperty BitHighlightFillProperty =
			DependencyProperty.Register("BitHighlightFill", typeof (Brush), typeof(BitDisplay),
				new PropertyMetadata(Brushes.Red));

		public Brush BitHighlightFill
		{
			get { return (Brush)GetValue(BitHighlightFillProperty); }
			set { SetValue(BitHighlightFillProperty, value); }
		}

		public static DependencyProperty BitHighlightStrokeProperty =
			DependencyProperty.Register("BitHighlightStroke", typeof (Pen), typeof(BitDisplay),
				new PropertyMetadata(new Pen(Brushes.Red, 1)));

		public Pen BitHighlightStroke
		{
			get { return (Pen)GetValue(BitHighlightStrokeProperty); }
			set { SetValue(BitHighlightStrokeProperty, value); }
		}
		
		public static DependencyProperty BitMaskedFillProperty =
			DependencyProperty.Register("BitMaskedFill", typeof (Brush), typeof(BitDisplay),
				new PropertyMetadata(Brushes.Gray));

		public Brush BitMaskedFill
		{
			get { return (Brush)GetValue(BitMaskedFillProperty); }
			set { SetValue(BitMaskedFillProperty, value); }
		}

		public static DependencyProperty BitMaskedStrokeProperty =
			DependencyProperty.Register("BitMaskedStroke", typeof (Pen), typeof(BitDisplay),
				new PropertyMetadata(new Pen(Brushes.Transparent, 1)));

		public Pen BitMaskedStroke
		{
			get { return (Pen)GetValue(BitMaskedStrokeProperty); }
			set { SetValue(BitMaskedStrokeProperty, value); }
		}

		public static DependencyProperty BitSelectedFillProperty =
			DependencyProperty.Register("BitSelectedFill", typeof (Brush), typeof (BitDisplay),
				new PropertyMetadata(Brushes.Navy));

		public Brush BitSelectedFill
		{
			get { return (Brush)GetValue(BitSelectedFillProperty); }
			set { SetValue(BitSelectedFillProperty, value); }
		}

		public static DependencyProperty BitSelectedStrokeProperty =
			DependencyProperty.Register("BitSelectedStroke", typeof (Pen), typeof (BitDisplay),
				new PropertyMetadata(new Pen(Brushes.Transparent, 1)));

		public Pen BitSelectedStroke
		{
			get { return (Pen)GetValue(BitSelectedStrokeProperty); }
			set { SetValue(BitSelectedStrokeProperty, value); }
		}

		public static DependencyProperty BitDecorationProperty =
			DependencyProperty.Register("BitDecoration", typeof (IEnumerable<BitDisplayDecoration>),
				typeof (BitDisplay));

		public IEnumerable<BitDisplayDecoration> BitDecoration
		{
			get { return (IEnumerable<BitDisplayDecoration>)GetValue(BitDecorationProperty); }
			set { SetValue(BitDecorationProperty, value); }
		}

		public static DependencyProperty FontBrushProperty =
			DependencyProperty.Register("FontBrush", typeof(Brush), typeof(BitDisplay),
				new PropertyMetadata(Brushes.Black));

		public Brush FontBrush
		{
			get { return (Brush)GetValue(FontBrushProperty); }
			set { SetValue(FontBrushProperty, value); }
		}

		public static DependencyProperty FontSelectedBrushProperty =
			DependencyProperty.Register("FontSelectedBrush", typeof (Brush), typeof (BitDisplay),
				new PropertyMetadata(Brushes.White));

		public Brush FontSelectedBrush
		{
			get { return (Brush)GetValue(FontSelectedBrushProperty); }
			set { SetValue(FontSelectedBrushProperty, value); }
		}

		/// <summary>
		/// A clear bit in Mask marks that bit as masked: it is drawn shrunken in the masked style
		/// and ignores clicks, and the default of all ones leaves every bit usable.
		/// </summary>
		public static DependencyProperty MaskProperty =
			DependencyProperty.Register("Mask", typeof (uint), typeof(BitDisplay),
				new PropertyMetadata((uint)0xffffffff));

		public uint Mask
		{
			get { return (uint)GetValue(MaskProperty); }
			set { SetValue(MaskProperty, value); }
		}

		/// <summary>
		/// Up to 8 bits fill one plain row, 9 to 16 one row with a gap after the upper byte, and
		/// more than 16 go into two rows of 16 per row.
		/// </summary>
		public static DependencyProperty NumberOfBitsProperty =
			DependencyProperty.Register("NumberOfBits", typeof (uint), typeof (BitDisplay),
				new PropertyMetadata((uint)8));

		public uint NumberOfBits
		{
			get { return (uint)GetValue(NumberOfBitsProperty); }
			set { SetValue(NumberOfBitsProperty, value); }
		}

		/// <summary>
		/// Compared bit by bit with Value in OnRender, so that changed bits are highlighted when
		/// IsChangesHighlighted is on.
		/// </summary>
		public static DependencyProperty PreviousValueProperty =
			DependencyProperty.Register("PreviousValue", typeof(uint), typeof(BitDisplay),
				new PropertyMetadata((uint)0));

		public uint PreviousValue
		{
			get { return (uint)GetValue(PreviousValueProperty); }
			set { SetValue(PreviousValueProperty, value); }
		}

		public static DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof (uint), typeof(BitDisplay),
				new PropertyMetadata((uint)0));

		public uint Value
		{
			get { return (uint)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		public bool IsChangesHighlighted
		{
			get { return (bool)GetValue(IsChangesHighlightedProperty); }
			set { SetValue(IsChangesHighlightedProperty, value); }
		}

		public delegate void BitDisplayClickEventHandler(object sender, BitDisplayClickEvent e);
		/// <summary>
		/// Bubbling event raised for a click on an unmasked bit; a handler that sets Handled stops
		/// the control from toggling Value itself.
		/// </summary>
		public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(BitDisplayClickEventHandler), typeof(BitDisplay));

		public event BitDisplayClickEventHandler Click
		{
			add {AddHandler(ClickEvent, value);}
			remove {RemoveHandler(ClickEvent, value);}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size s = new Size(120, 15);
			// constrained height and constrained width
			if ((finalSize.Width != Double.PositiveInfinity) && (finalSize.Height != Double.PositiveInfinity))
			{
				// fit to the size that is the minimum of width and height
				double size = Math.Min(finalSize.Width / 8, finalSize.Height);
				s.Width = 8 * size;
				s.Height = size;
			}
		    return s;
		}

		/// <summary>
		/// With both dimensions bounded, the control asks for eight square cells side by side, each
		/// the smaller of a width eighth and the height: 200x40 gives min(25, 40) = 25 and a 200x25
		/// size. Unbounded, it asks for 120x15, and the factor 8 is used whatever NumberOfBits is.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size size = new Size(120, 15);
			// constrained height and constrained width
			if ((availableSize.Width != Double.PositiveInfinity) && (availableSize.Height != Double.PositiveInfinity))
			{
				double d = Math.Min(availableSize.Width / 8, availableSize.Height);
				size.Width = 8 * d;
				size.Height = d;
			}
			return size;
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			Point pos = e.GetPosition(this);
			int i = GetBitFromPos(pos);
		
			// For the byte gap GetBitFromPos returns -1, and C# masks the shift count to five
			// bits, so the mask test reads bit 31; the i >= 0 check below rejects the gap either
			// way.
			if (!IsBitMasked(i))
			{
				if ((i >= 0) && this.IsEnabled)
				{
					// create an event (to pass along)
					uint newValue = Value ^ ((uint)1 << i);
					// NewValue has only bit i flipped, so Value 0x05 with i = 1 gives 0x07;
					// OldValue carries the unchanged Value.
					var args = new BitDisplayClickEvent(ClickEvent, newValue, Value);
					RaiseEvent(args);

					// if not handled, implement right here.
                    if (!args.Handled)
                    {
                        Value ^= (uint)1 << i;
                    }
                }
            }

		    base.OnMouseLeftButtonUp(e);
		}

        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
	    {
		    var bit = GetBitFromPos(e.GetPosition(this));
		    // Once decorations exist the array covers every bit, so a bit beyond the supplied list
		    // shows its default entry, with null header and text, instead of "Bit n".
		    if (m_decorations != null && m_decorations.Length > bit && bit >= 0)
		    {
				StackPanel panel = new StackPanel();
				TextBlock header = new TextBlock();
				header.Text = m_decorations[bit].Header;
				header.FontWeight = FontWeights.Bold;
				panel.Children.Add(header);
				panel.Children.Add(new Separator());

				TextBlock desc = new TextBlock();
				desc.Text = m_decorations[bit].Text;
				panel.Children.Add(desc);

				ToolTip = panel;
			}
		    else
		    {
			    ToolTip = "Bit " + bit.ToString();
		    }

		    base.OnMouseMove(e);
	    }

	    /// <summary>
	    /// A change to value, mask, enabled state or highlighting only needs a redraw. Rebuilding
	    /// on a bit-count change keeps the decoration array as long as NumberOfBits.
	    /// </summary>
	    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			
			// re-render when any of these properties change
			if (e.Property.Equals(ValueProperty) ||
				e.Property.Equals(MaskProperty) ||
				e.Property.Equals(IsEnabledProperty) ||
				e.Property.Equals(PreviousValueProperty) ||
				e.Property.Equals(IsChangesHighlightedProperty))
			{
				InvalidateVisual();
			}
			else if (e.Property.Equals(BitDecorationProperty) || e.Property.Equals(NumberOfBitsProperty))
			{
				// A new bit count rebuilds the decorations only once some have been set.
				if (e.Property.Equals(BitDecorationProperty) || m_decorations != null)
					DecorateBits();
				InvalidateVisual();
			}
		}

		/// <summary>
		/// Draw position i runs left to right and top to bottom, while bit number NumberOfBits - i
		/// - 1 runs down from the most significant bit. Each cell's style follows its state:
		/// disabled, masked, set, or clear, with change marking on the last two.
		/// </summary>
		protected override void OnRender(DrawingContext dc)
		{
			// Bitmap width and height
			int bitmapWidth = (int)ActualWidth;
			int bitmapHeight = (int)ActualHeight;

			// The rounded rectangle's radii
			double xRadius = 2, yRadius = 2;

			// How big to draw the bits
			// Depends on whether it fits. Max or 2 rows of 8 and a gap in the middle.
			int padding = 2;

			// local variables
			int bitWidth, bitHeight;
			int nbrBitCols, nbrBitRows;
			int startX = 0;

			// Object definitions
			Pen bitStroke = BitStroke;
			Brush bitFill = BitFill;
			Pen bitSelectedStroke = BitSelectedStroke;
			Brush bitSelectedFill = BitSelectedFill;
			Pen bitHighlightStroke = BitHighlightStroke;
			Brush bitHighlightFill = BitHighlightFill;
			Pen bitMaskedStroke = BitMaskedStroke;
			Brush bitMaskedFill = BitMaskedFill;
			Pen bitDisabledStroke = new Pen(Brushes.Gray, 1);
			Brush bitDisabledFill = Brushes.LightGray;

			// default dims
			int nbrBits = (int)NumberOfBits;
			int nbrRows = 1;

			startX = 0;

			// Above 8 bits, padding and corner radius shrink and one extra column is counted for
			// the gap between the bytes, so 16 bits need 17 columns.
			if (NumberOfBits > 8)
			{
				padding = 1;
				xRadius = yRadius = 1;
				nbrBits++;
			}
			// Above 16 bits the columns are split over two rows: 32 bits give 33 counted columns
			// and ceil(33 / 2) = 17 per row.
			if (NumberOfBits > 16)
			{
				nbrBits = (int)Math.Ceiling(nbrBits / 2.0);
				nbrRows = 2;
			}

			// calc bit dims
			bitWidth = bitmapWidth / nbrBits;
			bitHeight = bitmapHeight / nbrRows;
			// Cells are square, sized by the tighter of column width and row height: 170x25 with
			// 16 bits gives min(10, 25) = 10, and drawSize = 10 - 2 = 8.
			m_bitDrawSize = Math.Min(bitWidth, bitHeight);
			int drawSize = m_bitDrawSize - (2*padding); // offset by padding on each size

			// For 9 to 16 bits in one row, startX holds a vertical offset that centres the row:
			// height 25 and cell 10 give (25 - 10) / 2 = 7, added to every y below.
			if (nbrRows == 1 && nbrBits > 8)
			{
				// we're doing a single byte, and we have space
				startX = (((int) ActualHeight) - m_bitDrawSize)/2;
			}

			// Guidelines half a pixel off the cell edges snap the 1-pixel strokes to device
			// pixels; the pushed set is popped after the loop.
			DoubleCollection vertical = new DoubleCollection();
			DoubleCollection horizontal = new DoubleCollection();

		    horizontal.Add(startX + padding - 0.5);
			horizontal.Add(ActualHeight - startX - padding - 0.5);
			for (int i = 0; i < nbrBits*nbrRows; i++)
		    {
			    vertical.Add(m_bitDrawSize*i + padding - 0.5);
			    vertical.Add(m_bitDrawSize*i + drawSize - 0.5);
		    }
			dc.PushGuidelineSet(new GuidelineSet(vertical.ToArray(), horizontal.ToArray()));

			// i % 16 is the column and i / 16 the row, so with 32 bits the top row holds bits 31
			// to 16 and the bottom row bits 15 to 0.
			for (int i = 0; i < NumberOfBits; i++)
			{
				int offsetX = 0;
				// Columns 8 to 15 shift one cell right, leaving the empty gap cell that
				// GetBitFromPos maps to -1; with 8 bits or fewer this never applies.
				if ((i % 16) >= 8)
				{
					offsetX = m_bitDrawSize;
				}

				int x = (i%16)*m_bitDrawSize + offsetX + padding;
				int y = (i/16)*m_bitDrawSize + padding + startX;
				
				// This happens when the width of the display is too narrow
				if (drawSize <= 0) break;

                // create bit rectangle to draw
                Rect bit = new Rect(x, y, drawSize, drawSize);

				// use default stroke/fill
				Brush fill = bitFill;
				Pen stroke = bitStroke;
				Brush foreground = FontBrush;

				// Turns draw position into bit number: with 16 bits, i = 0 is bit 15 and i = 15 is
				// bit 0.
				uint bitMask = (uint)NumberOfBits - (uint)i - 1;
				if (IsEnabled)
				{
					// masked?
					if ((Mask & (1 << (int)bitMask)) == 0)
					{
						// Masked bits are inset by one pixel on each side, so they look smaller
						// than usable bits.
						bit.Inflate(-1, -1);
						fill = bitMaskedFill;
						stroke = bitMaskedStroke;
					}
					else if ((Value & (1 << (int)bitMask)) > 0)
					{
						fill = bitSelectedFill;
						stroke = bitSelectedStroke;
						foreground = FontSelectedBrush;
						
						// A set bit that differs from PreviousValue takes the highlight fill and
						// stroke but keeps the selected font brush.
						if(IsChangesHighlighted && ((Value & (1 << (int)bitMask)) ^ (PreviousValue & (1 << (int)bitMask))) > 0)
						{
							stroke = bitHighlightStroke;
							fill = bitHighlightFill;
						}
					}
					else
					{
						// A cleared bit that changed keeps the normal fill and only gets a 1-pixel
						// outline in the highlight brush: Value 0b0100 and PreviousValue 0b0110
						// outline bit 1 and draw bit 2 as plainly selected.
						if(IsChangesHighlighted && ((Value & (1 << (int)bitMask)) ^ (PreviousValue & (1 << (int)bitMask))) > 0)
						{
							stroke = new Pen(bitHighlightStroke.Brush, 1);
						}
					}
				}
				else
				{
					fill = bitDisabledFill;
					stroke = bitDisabledStroke;
				}

				// draw
				dc.DrawRoundedRectangle(fill, stroke, bit, xRadius, yRadius);

				// Only the first character of the label is drawn, centred in the cell in the font
				// brush chosen above.
				if (m_decorations != null && m_decorations.Length > bitMask)
				{
					string label = m_decorations[bitMask].Label;
					if (!string.IsNullOrEmpty(label))
					{
						if (label.Length > 1)
							label = label.Substring(0, 1);

						Typeface typeFace = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

						double width = label.Length == 1 ? bit.Width : bit.Width + 1;
						// The cell width is both the width limit and the starting font size, with
						// no height limit, so the character shrinks only if it is wider than the
						// cell.
						double fontSize = CalculateMaxFontSize(typeFace, label, width, double.PositiveInfinity, bit.Width);

						FormattedText formattedText = new FormattedText(
							label,
							CultureInfo.GetCultureInfo("en-us"),
							FlowDirection.LeftToRight,
							typeFace,
							fontSize,
							foreground);

						var offX = (bit.Width - formattedText.Width)/2;
						var offY = (bit.Height - formattedText.Height)/2;

						// Draw the formatted text string to the DrawingContext of the control.
						dc.DrawText(formattedText, new Point(bit.X + offX, bit.Y + offY));
					}
				}
			}
			dc.Pop();
		}


		/// <summary>
		/// Lowers the size one point per pass while the text is too wide or too tall and still
		/// above the minimum. The post-decrement applies the current size before lowering it, so
		/// starting at 10 and fitting at 9 returns 8, while text that fits at once returns 10.
		/// </summary>
		private double CalculateMaxFontSize(Typeface typeFace, string text, double maxWidth, double maxHeight, double maximumFontSize = 24, double minimumFontSize = 1)
		{
			double fontSize = maximumFontSize;
			FormattedText formattedText = new FormattedText(
				text,
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				typeFace,
				maximumFontSize,
				Brushes.Black);

			while (((formattedText.Width > maxWidth) || (formattedText.Height > maxHeight)) && (fontSize > minimumFontSize))
			{
				formattedText.SetFontSize(fontSize--);
			}
			return fontSize;
		}

		/// <summary>
		/// Copies BitDecoration in enumeration order into NumberOfBits entries, so the n-th
		/// decoration describes bit n, counted from the least significant bit. Each element is a
		/// struct copy, so filling in a missing header does not touch the source collection.
		/// </summary>
		private void DecorateBits()
		{
			// Entries beyond NumberOfBits are skipped until NumberOfBits grows; missing entries stay
			// default with null strings.
			m_decorations = new BitDisplayDecoration[NumberOfBits];
			int i = 0;
			if (BitDecoration != null)
			{
				foreach (var decoration in BitDecoration)
				{
					if (i >= m_decorations.Length)
						break;
					var d = decoration; // to work around the declaration in for-each
					if (string.IsNullOrEmpty(d.Header))
						d.Header = "Bit " + i.ToString(); // leave setting of Content to OnMouseMove
					m_decorations[i++] = d;
				}
			}
		}

		/// <summary>
		/// Counts cells from the right edge after rounding the width down to a multiple of the
		/// column count. With 16 bits, width 170 and cell 10, x = 5 gives (170 - 5 - 1) / 10 = 16,
		/// which past the gap becomes bit 15; x = 85 gives column 8, the gap, and -1.
		/// </summary>
		private int GetBitFromPos(Point pos)
		{
			// gets bit from position
			// int position based on mouse
			int bitsPerRow = NumberOfBits > 8 ? 17 : 8;
			// which column: increment for each bitdraw, floor of result
			int column = (int)(((int)ActualWidth/bitsPerRow*bitsPerRow - pos.X - 1)/m_bitDrawSize);
			// the gap between the bytes is not a bit
			if (NumberOfBits > 8 && column == 8) return -1;
			// if we're over 8, subtract by 1.
			if (column > 8) column--;
			// what row (if > 16, only two rows)
			int row = 0;
			if (NumberOfBits > 16)
			{
				row = pos.Y < ActualHeight/2? 1 : 0;		// upper row is '1', lower row is '0'
			}
			// The upper row counts as row 1 and adds 16, so with 32 bits column 3 in the top half
			// is bit 19.
			return (int)(column + (16 * row));
		}

		/// <summary>
		/// Mask 0xFE masks only bit 0.
		/// </summary>
		private bool IsBitMasked(int i)
		{
			return ((Mask & ((uint)1 << i)) == 0);
		}
	}

	/// <summary>
	/// Header and Text fill a bit's tooltip, and the first character of Label is drawn inside its
	/// cell.
	/// </summary>
	public struct BitDisplayDecoration
	{
		public string Header;
		public string Text;
		public string Label;

		public BitDisplayDecoration(string header, string text, string label = null)
		{
			Header = header;
			Text = text;
			Label = label;
		}
	}

	public class BitDisplayClickEvent : RoutedEventArgs
	{
		public BitDisplayClickEvent(RoutedEvent e, uint newValue, uint oldValue)
			: base(e)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public uint OldValue { get; private set; }
		public uint NewValue { get; private set; }
	}
}
