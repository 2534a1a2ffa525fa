using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Represents a generic scroll bar control with customizable background, track, scroll button, and thumb painters.
    /// </summary>
    /// <typeparam name="TBackgroundPainter">The type of background painter.</typeparam>
    /// <typeparam name="TTrackPainter">The type of track painter.</typeparam>
    /// <typeparam name="TScrollButtonPainter">The type of scroll button painter.</typeparam>
    /// <typeparam name="TThumbPainter">The type of thumb painter.</typeparam>
    public class ScrollBarControl<TBackgroundPainter, TTrackPainter, TScrollButtonPainter, TThumbPainter> : Control
    where TBackgroundPainter : PainterBase, new()
    where TTrackPainter : PainterBase, new()
    where TScrollButtonPainter : PainterBase, new()
    where TThumbPainter : PainterBase, new()
    {
        #region Declarations

        // Nested delegate declarations
        private delegate void InvokeDelegate(EventArgs e);
        private delegate void InvokeDelegateOnScroll(ScrollEventArgs e);

        // Constant values
        protected const int minimumTrackLength = 100;
        /// <summary>
        /// The thumb is never drawn shorter than this, however large the range is compared with
        /// LargeChange.
        /// </summary>
        protected const int minimumThumbLength = 30;
        protected const int minumumBarWidth = 30;
        protected const int defaultBarWidth = 40;

        // Default settings
        private Size allPadding = new Size(-1, -1);
        /// <summary>
        /// An empty size leaves the track rectangle uninflated, so the thumb spans the whole track
        /// area.
        /// </summary>
        private Size trackPadding = Size.Empty;
        /// <summary>
        /// Pixel gap left between each scroll button and the track on both sides.
        /// </summary>
        private int scrollButtonAndTrackPitch = 3;

        // Protected fields
        protected Orientation barOrientation;

        // Protected fields for background
        protected Rectangle backgroundLayoutRectangle = Rectangle.Empty;

        // Protected fields for track
        protected Rectangle trackLayoutRectangle = Rectangle.Empty;

        // Protected fields for scroll buttons
        protected Rectangle topLeftScrollButtonLayoutRectangle = Rectangle.Empty;
        protected Rectangle bottomRightScrollButtonLayoutRectangle = Rectangle.Empty;

        // Protected fields for the thumb
        protected int trackLength = 1;
        protected int thumbLength = 30;
        /// <summary>
        /// A value of -1 means the thumb position is stale and CalculateLayout must derive it again
        /// from Value.
        /// </summary>
        protected int thumbPosInTrack = -1;
        protected Rectangle thumbLayoutRectangle = Rectangle.Empty;

        // Protected fields for mouse interaction
        protected Point lastMouseLocation = new Point(0, 0);
        protected ScrollBarRegion lastHitRegion = ScrollBarRegion.None;

        // Painters
        protected TBackgroundPainter backgroundPainter = new TBackgroundPainter();
        protected TTrackPainter trackPainter = new TTrackPainter();
        protected TScrollButtonPainter topLeftScrollButtonPainter = new TScrollButtonPainter();
        protected TScrollButtonPainter bottomRightScrollButtonPainter = new TScrollButtonPainter();
        protected TThumbPainter thumbPainter = new TThumbPainter();

        // Private fields for the scroll bar values
        private int smallChange = 1;
        private int largeChange = 10;
        private int barMinimum = 0;
        private int barMaximum = 100;
        private int barValue = 0;

        protected enum ScrollBarRegion
        {
            None,
            TopLeftScrollButton,
            Thumb,
            BottomRightScrollButton,
            Track
        }

        protected override Size DefaultMinimumSize
        {
            get
            {
                // The smallest length fits the minimum track plus two minimum thumb lengths, 100 +
                // 2 * 30 = 160 pixels.
                int lengthMinimum = minimumTrackLength + 2 * minimumThumbLength;

                if(barOrientation == Orientation.Horizontal)
                {
                    return new Size(lengthMinimum, minimumThumbLength);
                }

                return new Size(minimumThumbLength, lengthMinimum);
            }
        }

        protected int MaxValue
        {
            get
            {
                // Like a system scroll bar, the highest reachable value leaves one page showing:
                // Maximum 100 with LargeChange 10 gives 90.
                if(MimicWindowsScrollBar)
                {
                    return Maximum - LargeChange;
                }

                return Maximum;
            }
        }

        /// <summary>
        /// This property is not necessary to mimic Windows scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public bool MimicWindowsScrollBar { get; set; }

        /// <summary>
        /// This property is not necessary to set in this 3D painted scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public int SmallChange
        {
            get { return smallChange; }
            set
            {
                // Steps that are zero, negative or larger than the whole range are ignored without
                // an error.
                if(value > 0 && value <= barMaximum - barMinimum)
                {
                    smallChange = value;
                    
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// This property is not necessary to set in this 3D painted scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public int LargeChange
        {
            get { return largeChange; }
            set
            {
                // Steps that are zero, negative or larger than the whole range are ignored without
                // an error.
                if(value > 0 && value <= barMaximum - barMinimum)
                {
                    largeChange = value;
                    
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// This property is not necessary to set in this 3D painted scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public int Minimum
        {
            get { return barMinimum; }
            set
            {
                if(barMinimum != value)
                {
                    barMinimum = value;

                    // Value is pulled up to the new minimum and ValueChanged fires only when it
                    // actually moves.
                    if(barValue < barMinimum)
                    {
                        barValue = barMinimum;

                        OnValueChanged(EventArgs.Empty);
                    }

                    // The range changed, so the thumb position must be derived again from Value on
                    // the next layout.
                    thumbPosInTrack = -1;

                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// This property is not necessary to set in this 3D painted scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public int Maximum
        {
            get { return barMaximum; }
            set
            {
                if(barMaximum != value)
                {
                    barMaximum = value;

                    // Value is clamped to Maximum here, not to MaxValue, so it can lie above
                    // MaxValue until it is set again.
                    if(barValue > barMaximum)
                    {
                        barValue = barMaximum;

                        OnValueChanged(EventArgs.Empty);
                    }

                    thumbPosInTrack = -1;

                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// This property is not necessary to set in this 3D painted scroll bar, so hide it.
        /// </summary>
        [Browsable(false)]
        public int Value
        {
            get { return barValue; }
            set
            {
                // The raw value is compared before clamping, so ValueChanged can fire even when
                // clamping leaves Value as it was.
                if(barValue != value)
                {
                    barValue = ValidateScrollBarValue(value);

                    OnValueChanged(EventArgs.Empty);

                    // Forces the next layout to place the thumb from the new value instead of
                    // keeping a dragged position.
                    thumbPosInTrack = -1;

                    this.Invalidate();
                }
            }
        }

        [
            Category("ScrollBar"),
            Browsable(true),
            Description("ScrollBar is scrolled.")
        ]
        public event ScrollEventHandler Scroll;

        [
            Category("ScrollBar"),
            Browsable(true),
            Description("ScrollBar value changed.")
        ]
        public event EventHandler ValueChanged;

        #endregion

        #region Methods

        protected virtual void OnScroll(ScrollEventArgs e)
        {
            Scroll?.Invoke(this, e);
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        protected void OnScroll(ScrollEventArgs e, bool async)
        {
            if(async)
            {
                InvokeDelegateOnScroll onScroll = new InvokeDelegateOnScroll(InvokeOnScroll);

                // BeginInvoke queues the event on the UI thread, so handlers run after the current
                // mouse message ends; it needs the window handle to exist.
                this.BeginInvoke(onScroll, new object[] { e });

                return;
            }

            OnScroll(e);
        }

        protected void OnValueChanged(EventArgs e, bool async)
        {
            if(async)
            {
                InvokeDelegate onValueChanged = new InvokeDelegate(InvokeOnValueChanged);

                this.BeginInvoke(onValueChanged, new object[] { e });

                return;
            }

            OnValueChanged(e);
        }

        private void InvokeOnScroll(ScrollEventArgs e)
        {
            OnScroll(e);
        }

        private void InvokeOnValueChanged(EventArgs e)
        {
            OnValueChanged(e);
        }

        /// <summary>
        /// Initializes a new instance of the ScrollBarControl class.
        /// </summary>
        public ScrollBarControl()
        {
            // UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw
            // everything without a separate background erase, which avoids flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // On by default, so the thumb size and the value range follow the system scroll bar
            // rules.
            this.MimicWindowsScrollBar = true;
        }

        /// <summary>
        /// Overrides the OnPaint method to customize the painting of the scroll bar.
        /// </summary>
        /// <param name="pe">The PaintEventArgs containing information about the paint event.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Layout is recomputed on every paint, so painter bounds always match the current size
            // and value.
            CalculateLayout();

            Graphics graphics = pe.Graphics;

            // The container keeps the antialias setting from leaking into whatever draws on this
            // Graphics afterwards.
            GraphicsContainer graphicsContainer = graphics.BeginContainer();

            //Antialias graphics.         
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            this.PaintScrollBar(graphics);

            graphics.EndContainer(graphicsContainer);
        }

        /// <summary>
        /// Command to override the OnSizeChanged method; the thumb position is recalculated.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A new size changes the track length, so the thumb position must be derived again
            // from Value.
            thumbPosInTrack = -1;

            CalculateLayout();
        }

        /// <summary>
        /// Method to calculate the length of the scroll bar thumb using logic based on windows scroll bar sizing logic.
        /// https://learn.microsoft.com/en-us/windows/win32/controls/sbm-setthumbsize
        /// </summary>
        /// <param name="totalTrackLength"></param>
        /// <param name="trackWidth"></param>
        /// <returns></returns>
        private int CalculateThumbLength(int totalTrackLength, int trackWidth)
        {
            // default to minimum length.
            int length = minimumThumbLength;

            // Support legacy windows scroll bars with this property.
            if(MimicWindowsScrollBar)
            {
                // An empty or inverted range, or a track no longer than the minimum thumb, would
                // give a meaningless ratio, so the minimum is used.
                if(Maximum <= Minimum || LargeChange <= 0 || totalTrackLength <= minimumThumbLength)
                {
                    return minimumThumbLength;
                }

                // The thumb takes the track share one page is of the range: LargeChange 10 over a
                // range of 100 on a 200 pixel track gives 20, raised to the minimum of 30.
                length = (int)Math.Ceiling(((double)LargeChange / ((double)Maximum - (double)Minimum)) * (double)totalTrackLength);
            }
            else
            {
                // Without mimicking, the thumb is as long as the track is wide, but at most half
                // the track: width 38 on a 200 pixel track gives 38.
                length = Math.Min(trackWidth,     // the width.
                                 (totalTrackLength / 2));  // total length divided by 2.
            }

            if(length < minimumThumbLength)
            {
                length = minimumThumbLength;
            }

            // The thumb stays at least one pixel shorter than the track, so a short track can make
            // it smaller than the minimum.
            if(length >= totalTrackLength)
            {
                length = totalTrackLength - 1;
            }

            return length;
        }

        /// <summary>
        /// Method to map the Thumb point to the track to a value.
        /// </summary>
        /// <param name="thumbPos"></param>
        /// <returns></returns>
        private int ThumbPosToValue(int thumbPos)
        {
            // When the thumb cannot move or the range is empty there is nothing to map, and 0 is
            // returned rather than Minimum.
            if(trackLength - thumbLength <= 0 || this.MaxValue - Minimum <= 0)
            {
                return 0;
            }

            if(thumbPos <= 0)
            {
                return Minimum;
            }

            if(thumbPos + thumbLength >= trackLength)
            {
                return this.MaxValue;
            }

            // Maps linearly and truncates: position 85 of 170 free pixels over a range from 0 to
            // 90 gives 45.
            return (int)((double)Minimum + (double)thumbPos / ((double)trackLength - (double)thumbLength) * ((double)this.MaxValue - (double)Minimum));
        }

        /// <summary>
        /// Method to map a value to the length of the track.
        /// https://learn.microsoft.com/en-us/windows/win32/controls/sbm-setthumbposition
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int ValueToThumbPos(int value)
        {
            // With no usable range or no free track, the thumb sits at the start.
            if(this.MaxValue <= Minimum || trackLength - thumbLength <= 0)
            {
                return 0;
            }

            if(value <= Minimum)
            {
                return 0;
            }

            if(value >= this.MaxValue)
            {
                return trackLength - thumbLength;
            }

            // Inverse of ThumbPosToValue, truncating: value 45 of a 0 to 90 range over 170 free
            // pixels gives position 85.
            return (int)((double)(value - Minimum) / ((double)this.MaxValue - (double)Minimum) * ((double)trackLength - (double)thumbLength));
        }

        /// <summary>
        /// Method to move the thumb while respecting the boundaries of the track legnth.
        /// </summary>
        /// <param name="distance"></param>
        private void MoveThumbPosition(int distance)
        {
            // With no measured thumb or track, the stale position is reset before the move is
            // applied.
            if(thumbLength <= 0 || trackLength <= 0)
            {
                thumbPosInTrack = 0;
            }

            thumbPosInTrack += distance;

            if(thumbPosInTrack < 0)
            {
                thumbPosInTrack = 0;
            }

            // The end clamp runs after the start clamp, so a thumb longer than the track ends at a
            // negative position.
            if(thumbPosInTrack + thumbLength > trackLength)
            {
                thumbPosInTrack = trackLength - thumbLength;
            }
        }

        /// <summary>
        /// Method to calculate the layout of the scroll bar based on its member values.
        /// </summary>
        /// <returns></returns>
        private void CalculateLayout()
        {
            Rectangle scrollArea = this.ClientRectangle;
            // Shrinking by one pixel on every side leaves a border around all drawn parts.
            scrollArea.Inflate(-1, -1);

            Rectangle backgroundArea = scrollArea;
            // The default padding of -1 shrinks the area one more pixel on each side for the
            // buttons, track and thumb, but not the background.
            Rectangle scrollAreaWithPadding = Rectangle.Inflate(backgroundArea, allPadding.Width, allPadding.Height);
            Rectangle trackArea;
            Rectangle scrollButtonHead;
            Rectangle scrollButtonTail;
            Rectangle rectThumb;

            if(barOrientation == Orientation.Horizontal)
            {
                // Each button is square where it can be, but takes at most a quarter of the bar
                // length so the track keeps room.
                int maxButtonWidth = (int)(scrollAreaWithPadding.Width / 4.0);
                int scrollButtonHeadWidth = Math.Min(scrollAreaWithPadding.Height,  // Height
                                                    maxButtonWidth);                // Quarter total width
                int scrollButtonTailWidth = scrollButtonHeadWidth;

                scrollButtonHead = new Rectangle(scrollAreaWithPadding.Left, scrollAreaWithPadding.Top, scrollButtonHeadWidth, scrollAreaWithPadding.Height);
                scrollButtonTail = new Rectangle(scrollAreaWithPadding.Right - scrollButtonTailWidth, scrollAreaWithPadding.Top, scrollButtonTailWidth, scrollAreaWithPadding.Height);

                // The track fills the space between the buttons, less the pitch on each side.
                trackArea = new Rectangle(scrollButtonHead.Right + scrollButtonAndTrackPitch,                 // Layout rectangle left
                                         scrollAreaWithPadding.Top,                                           // Layout rectangle Top
                                         scrollButtonTail.Left - scrollButtonHead.Right - scrollButtonAndTrackPitch - scrollButtonAndTrackPitch,  // Layout rectangle width
                                         scrollAreaWithPadding.Height);                                              // Layout rectangle height

                // Update the layout rectangle.
                Rectangle layoutTrackRect = Rectangle.Inflate(trackArea, trackPadding.Width, trackPadding.Height);

                // Recalculate the thumb size and position which depend on the padding.
                this.thumbLength = CalculateThumbLength(layoutTrackRect.Width, layoutTrackRect.Height);
                this.trackLength = layoutTrackRect.Width;

                // In case the thumbPosInTrack is not set
                if(thumbPosInTrack < 0)
                {
                    thumbPosInTrack = ValueToThumbPos(Value);
                }

                // Keeps a dragged or stale thumb inside a track that may have shrunk since it was
                // placed.
                if(thumbPosInTrack + thumbLength > trackLength)
                {
                    thumbPosInTrack = trackLength - thumbLength;
                }

                rectThumb = new Rectangle(thumbPosInTrack + layoutTrackRect.Left,
                                         layoutTrackRect.Top,
                                         thumbLength,
                                         layoutTrackRect.Height);
            }
            else
            {
                // Each button takes at most a quarter of the bar length so the track keeps room.
                int maxButtonLength = (int)(scrollAreaWithPadding.Height / 4.0);
                int buttonWidth = scrollAreaWithPadding.Width;
                int buttonLength = Math.Min(scrollAreaWithPadding.Width, maxButtonLength);

                scrollButtonHead = new Rectangle(scrollAreaWithPadding.Left, scrollAreaWithPadding.Top, buttonWidth, buttonLength);
                scrollButtonTail = new Rectangle(scrollAreaWithPadding.Left, scrollAreaWithPadding.Bottom - buttonLength, buttonWidth, buttonLength);

                trackArea = new Rectangle(scrollAreaWithPadding.Left,
                                         scrollButtonHead.Bottom + scrollButtonAndTrackPitch,
                                         scrollAreaWithPadding.Width,
                                         scrollButtonTail.Top - scrollButtonHead.Bottom - scrollButtonAndTrackPitch - scrollButtonAndTrackPitch);

                // Update the layout rectangle.
                Rectangle layoutTrackRect = Rectangle.Inflate(trackArea, trackPadding.Width, trackPadding.Height);

                // Recalculate the thumb size and position which depend on the padding.
                this.thumbLength = CalculateThumbLength(layoutTrackRect.Height, layoutTrackRect.Width);
                this.trackLength = layoutTrackRect.Height;

                // In case the thumbPosInTrack is not set
                if(thumbPosInTrack < 0)
                {
                    thumbPosInTrack = ValueToThumbPos(Value);
                }

                // Keeps a dragged or stale thumb inside a track that may have shrunk since it was
                // placed.
                if(thumbPosInTrack + thumbLength > trackLength)
                {
                    thumbPosInTrack = trackLength - thumbLength;
                }

                rectThumb = new Rectangle(layoutTrackRect.Left,
                                         thumbPosInTrack + layoutTrackRect.Top,
                                         layoutTrackRect.Width,
                                         thumbLength);
            }

            // Assign the layout rectangles to the member variables.
            backgroundLayoutRectangle = backgroundArea;
            trackLayoutRectangle = trackArea;
            topLeftScrollButtonLayoutRectangle = scrollButtonHead;
            bottomRightScrollButtonLayoutRectangle = scrollButtonTail;
            thumbLayoutRectangle = rectThumb;

            // Assign the layout rectangles to paint objects.
            OnLayoutRectangleChanged();
        }

        /// <summary>
        /// Simple methods to clean the passed in value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        protected int ValidateScrollBarValue(int newValue)
        {
            // Clamps to MaxValue rather than Maximum, so when mimicking, a value never goes past
            // the last full page.
            if(newValue > MaxValue)
            {
                newValue = MaxValue;
            }

            if(newValue < Minimum)
            {
                newValue = Minimum;
            }

            return newValue;
        }

        /// <summary>
        /// Method to set orientation of the scroll bar.
        /// </summary>
        /// <param name="o"></param>
        protected void SetOrientation(Orientation o)
        {
            barOrientation = o;
            OnOrientationChanged();
        }

        /// <summary>
        /// Method to sets the hit region.
        /// </summary>
        /// <param name="hitRegion"></param>
        private void SetHitRegion(ScrollBarRegion hitRegion)
        {
            lastHitRegion = hitRegion;
            this.OnHitRegionChanged();
        }

        /// <summary>
        /// Command to override the OnMouseDown method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if(e.Button == MouseButtons.Left)
            {
                // Capturing the mouse keeps move and up messages coming here when the pointer
                // leaves the control during a drag.
                this.Capture = true;

                // A ThumbTrack event is raised on every left press, whichever part is hit, before
                // the click is handled.
                this.OnScroll(new ScrollEventArgs(ScrollEventType.ThumbTrack, this.Value));

                ScrollBarRegion hitRegion = this.HitTest(e.Location);

                if(hitRegion == ScrollBarRegion.Thumb)
                {
                    // The drag origin is stored only for a thumb hit; later moves are measured
                    // from it.
                    this.lastMouseLocation = e.Location;
                }

                int value = this.Value;
                ScrollEventType eventType = ScrollEventType.ThumbTrack;

                if(hitRegion == ScrollBarRegion.Track)
                {
                    bool increment = true;

                    // Clicking the track before the thumb pages back; anywhere else on the track
                    // pages forward.
                    if(barOrientation == Orientation.Horizontal && e.Location.X < this.thumbLayoutRectangle.Left ||
                       barOrientation == Orientation.Vertical && e.Location.Y < this.thumbLayoutRectangle.Top)
                    {
                        increment = false;
                    }

                    if(increment)
                    {
                        value = this.Value + this.LargeChange;
                        eventType = ScrollEventType.LargeIncrement;
                    }
                    else
                    {
                        value = this.Value - this.LargeChange;
                        eventType = ScrollEventType.LargeDecrement;
                    }
                }
                else if(hitRegion == ScrollBarRegion.TopLeftScrollButton)
                {
                    value = this.Value - this.SmallChange;
                    eventType = ScrollEventType.SmallDecrement;
                }
                else if(hitRegion == ScrollBarRegion.BottomRightScrollButton)
                {
                    value = this.Value + this.SmallChange;
                    eventType = ScrollEventType.SmallIncrement;
                }

                if(value != this.Value)
                {
                    // The step is clamped only when it changes the value, so the range limits
                    // apply to button and track clicks.
                    value = this.ValidateScrollBarValue(value);
                }

                if(value != this.Value)
                {
                    // The field is set directly so the Value setter's extra checks and event are
                    // skipped; the events are raised just below.
                    this.barValue = value;

                    this.thumbPosInTrack = -1;

                    this.OnValueChanged(EventArgs.Empty);
                    // Scroll is raised after ValueChanged so that handlers of either already see
                    // the new value.
                    this.OnScroll(new ScrollEventArgs(eventType, this.Value));
                }

                this.SetHitRegion(hitRegion);
                // Refresh paints at once so the pressed part shows during the press, not after the
                // message loop idles.
                this.Refresh();
            }
        }

        /// <summary>
        /// Command to override the OnMouseMove method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if(this.lastHitRegion == ScrollBarRegion.Thumb)
            {
                // Determine the thumb move along the bar's orientation.
                int offset = 0;
                if(barOrientation == Orientation.Horizontal)
                {
                    offset = e.Location.X - this.lastMouseLocation.X;
                }
                else
                {
                    offset = e.Location.Y - this.lastMouseLocation.Y;
                }

                // Movement pushing the thumb further against an end it already sits on is dropped.
                if(offset > 0 && thumbPosInTrack >= trackLength ||
                   offset < 0 && thumbPosInTrack <= 0)
                {
                    offset = 0;
                }

                if(offset != 0)
                {
                    ScrollEventType eventType = ScrollEventType.ThumbPosition;

                    // Event type maybe ScrollEventType.First.
                    if(thumbPosInTrack == 0)
                    {
                        eventType = ScrollEventType.First;
                    }
                    else if(thumbPosInTrack == trackLength)
                    {
                        eventType = ScrollEventType.Last;
                    }

                    // Events are queued during a drag so handlers run outside the mouse move and
                    // do not hold up the drag.
                    this.OnScroll(new ScrollEventArgs(eventType, this.Value), true);

                    // The thumb follows the mouse in pixels, and the value is then derived from
                    // the new position.
                    this.MoveThumbPosition(offset);

                    // Calculate the value by the position
                    int value = this.ThumbPosToValue(this.thumbPosInTrack);

                    if(value != this.Value)
                    {
                        this.barValue = value;

                        this.OnValueChanged(EventArgs.Empty, true);
                    }

                    // The origin moves with every step, so each offset is relative to the last
                    // handled mouse position.
                    this.lastMouseLocation = e.Location;

                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Command to override the OnMouseUp method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Only a release that follows a captured press ends the scroll and clears the pressed
            // state.
            if(this.Capture)
            {
                this.Capture = false;

                this.OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, this.Value));

                this.SetHitRegion(ScrollBarRegion.None);
                this.Refresh();
            }
        }

        /// <summary>
        /// Method to perform a hit test at the proposed location.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private ScrollBarRegion HitTest(Point pt)
        {
            // The thumb is tested first because it lies over the track; whatever matches no part
            // counts as track.
            if(thumbLayoutRectangle.Contains(pt))
            {
                return ScrollBarRegion.Thumb;
            }

            if(topLeftScrollButtonLayoutRectangle.Contains(pt))
            {
                return ScrollBarRegion.TopLeftScrollButton;
            }

            if(bottomRightScrollButtonLayoutRectangle.Contains(pt))
            {
                return ScrollBarRegion.BottomRightScrollButton;
            }

            return ScrollBarRegion.Track;
        }

        /// <summary>
        /// Calculate the default size for any scroll bar control.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        protected Size GetDefaultSize(Orientation o)
        {
            int lengthMinimum = minimumTrackLength + 2 * minimumThumbLength + 20;

            if(o == Orientation.Horizontal)
            {
                return new Size(lengthMinimum, ScrollBarControl<TBackgroundPainter, TTrackPainter, TScrollButtonPainter, TThumbPainter>.defaultBarWidth);
            }

            return new Size(ScrollBarControl<TBackgroundPainter, TTrackPainter, TScrollButtonPainter, TThumbPainter>.defaultBarWidth, lengthMinimum);
        }

        /// <summary>
        /// Method to paint the scroll bar and its componants.
        /// The background painter is undrawn initially.
        /// </summary>
        /// <param name="graphics"></param>
        protected virtual void PaintScrollBar(Graphics graphics)
        {
            // Painting order sets the layering: background, track, buttons, then the thumb on top.
            this.backgroundPainter.Paint(graphics);

            this.trackPainter.Paint(graphics);

            this.topLeftScrollButtonPainter.Paint(graphics);

            this.bottomRightScrollButtonPainter.Paint(graphics);

            this.thumbPainter.Paint(graphics);
        }

        /// <summary>
        /// Method to paint the internal componant layouts.
        /// </summary>
        protected virtual void OnLayoutRectangleChanged()
        {
            this.backgroundPainter.Bounds = this.backgroundLayoutRectangle;
            this.trackPainter.Bounds = this.trackLayoutRectangle;
            this.topLeftScrollButtonPainter.Bounds = this.topLeftScrollButtonLayoutRectangle;
            this.bottomRightScrollButtonPainter.Bounds = this.bottomRightScrollButtonLayoutRectangle;
            this.thumbPainter.Bounds = this.thumbLayoutRectangle;
        }

        /// <summary>
        /// Method to set the orientation of the internal componant layouts.
        /// </summary>
        protected virtual void OnOrientationChanged()
        {
            // Change internal element orientation.
            if(barOrientation == Orientation.Horizontal)
            {
                // Parts run across the bar, so a horizontal bar gets vertically oriented painters
                // and a vertical bar horizontal ones.
                this.topLeftScrollButtonPainter.Orientation = Orientation.Vertical;
                this.bottomRightScrollButtonPainter.Orientation = Orientation.Vertical;
                this.trackPainter.Orientation = Orientation.Vertical;
                this.thumbPainter.Orientation = Orientation.Vertical;
            }
            else
            {
                this.topLeftScrollButtonPainter.Orientation = Orientation.Horizontal;
                this.bottomRightScrollButtonPainter.Orientation = Orientation.Horizontal;
                this.trackPainter.Orientation = Orientation.Horizontal;
                this.thumbPainter.Orientation = Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Method to set what region was pressed.
        /// </summary>
        protected virtual void OnHitRegionChanged()
        {
            if(lastHitRegion == ScrollBarRegion.TopLeftScrollButton)
            {
                this.topLeftScrollButtonPainter.Pressed = true;
                return;
            }

            if(lastHitRegion == ScrollBarRegion.BottomRightScrollButton)
            {
                this.bottomRightScrollButtonPainter.Pressed = true;
                return;
            }

            if(lastHitRegion == ScrollBarRegion.Thumb)
            {
                this.thumbPainter.Pressed = true;
                return;
            }

            // Any other region that is not None is the track.
            if(lastHitRegion != ScrollBarRegion.None)
            {
                this.trackPainter.Pressed = true;
                return;
            }

            // All pressed states are cleared only when the region returns to None.
            this.topLeftScrollButtonPainter.Pressed = false;
            this.bottomRightScrollButtonPainter.Pressed = false;
            this.thumbPainter.Pressed = false;
            this.trackPainter.Pressed = false;
        }

        #endregion
    }
}
