/*
 * A flat glass style scroll bar whose appearance properties, shown in the designer, each forward
 * to one of the painters inherited from the base class: the track, the thumb, or the two scroll
 * buttons. After each change the control calls Invalidate so it repaints with the new value. The
 * constructor sends the named default colors through those same setters and then turns the
 * transparency level into alpha values for the painters. The horizontal and vertical subclasses
 * choose the default size and set the orientation, and the orientation hook points the button
 * arrows to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Flat glass style ScrollBar.
    /// </summary>
    public abstract class ScrollBarControlFlat : ScrollBarControl<ScrollBarBackgroundPainterFlat, ScrollBarTrackPainterFlat, ScrollBarButtonPainterFlat, ScrollBarThumbPainterFlat>
    {
        /// <summary>
        /// Every appearance property below uses this one category, so the designer groups them
        /// together in the property grid.
        /// </summary>
        private const string propertyCategory = "ScrollBar Appearance";

        #region default color strings

        /// <summary>
        /// Each name is used twice: in the constructor through Color.FromName, and in the matching
        /// DefaultValue attribute. The designer compares a property against its DefaultValue to
        /// decide whether to serialize it, so editing one use without the other makes the
        /// constructor default look like a user change.
        /// </summary>
        private const string trackBackColorName = "CornflowerBlue";
        private const string trackBackPressedColorName = "SteelBlue";
        private const string trackBackColorHighlightName = "WhiteSmoke";
        private const string trackBorderColorName = "WhiteSmoke";
        private const string trackBorderPressedColorName = "WhiteSmoke";

        private const string thumbBackColorName = "CornflowerBlue";
        private const string thumbBackPressedColorName = "SteelBlue";
        private const string thumbBackColorHighlightName = "WhiteSmoke";
        private const string thumbBorderColorName = "WhiteSmoke";
        private const string thumbBorderPressedColorName = "WhiteSmoke";
        private const string thumbGripColorName = "CornflowerBlue";
        private const string thumbGripPressedColorName = "SteelBlue";

        private const string scrollBackColorOverlayName = "CornflowerBlue";
        private const string scrollButtonPressedColorName = "SteelBlue";
        private const string scrollButtonGlassBackColorBaselineName = "AliceBlue";
        private const string scrollButtonHightlightColorName = "WhiteSmoke";

        private const string arrowOuterColorName = "SlateGray";
        private const string arrowInnerColorName = "WhiteSmoke";

        #endregion

        #region transparency

        /// <summary>
        /// Starts at 0.8 to match the DefaultValue on TransparenceLevel; the constructor pushes it
        /// to the painters as alpha 204.
        /// </summary>
        private float barTransparencyLevel = 0.8f;
        /// <summary>
        /// Set ScrollBar transparent level, range from 0 (totally transparent) to 1 (totally opaque).
        /// </summary>
        [DescriptionAttribute("Set ScrollBar transparent level, range from 0 (totally transparent) to 1 (totally opaque)."), CategoryAttribute(propertyCategory), Browsable(true), DefaultValue(0.8f)]
        public float TransparenceLevel
        {
            // Returns the stored float, not the byte alpha that the painters hold.
            get
            {
                return barTransparencyLevel;
            }
            // Changing the level updates every painter's alpha before the repaint is requested, so
            // the next paint already uses it.
            set
            {
                // The check is inclusive, so 0 and 1 are both accepted; anything outside that
                // range throws before any state changes.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                barTransparencyLevel = value;
                SetTransparenceLevel(barTransparencyLevel);
                Invalidate();
            }
        }

        /// <summary>
        /// Set all the abpha levels for all kind of panters;
        /// </summary>
        /// <param name="transparenceLevel"></param>
        private void SetTransparenceLevel(float transparenceLevel)
        {
            // The cast truncates toward zero: 0.8 gives 204, 0.5 gives 127 (127.5 truncated), 1
            // gives 255 and 0 gives 0.
            byte realisticAlpha = (byte)(transparenceLevel * 255);
            // Normal, pressed and border alphas all get the same value, so pressing a part never
            // changes its transparency. The scroll button painters get only normal and pressed
            // alpha; border alpha is set only on the track and thumb painters.
            topLeftScrollButtonPainter.Alpha = realisticAlpha;
            bottomRightScrollButtonPainter.Alpha = realisticAlpha;
            trackPainter.Alpha = realisticAlpha;
            thumbPainter.Alpha = realisticAlpha;

            topLeftScrollButtonPainter.AlphaPressed = realisticAlpha;
            bottomRightScrollButtonPainter.AlphaPressed = realisticAlpha;
            trackPainter.AlphaPressed = realisticAlpha;
            thumbPainter.AlphaPressed = realisticAlpha;

            trackPainter.AlphaBorder = realisticAlpha;
            trackPainter.AlphaBorderPressed = realisticAlpha;
            thumbPainter.AlphaBorder = realisticAlpha;
            thumbPainter.AlphaBorderPressed = realisticAlpha;

        }

        #endregion

        #region track painter related properties

        /// <summary>
        /// Set track bar back color.
        /// </summary>
        [DescriptionAttribute("Set track bar back color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), trackBackColorName)]
        public Color TrackBackColor
        {
            // The track properties read and write only trackPainter; the stored value lives in the
            // painter, so this control keeps no copy of the colors.
            get
            {
                return trackPainter.BackColor;
            }
            // No equality check is made, so assigning the current color still triggers a repaint.
            set
            {
                trackPainter.BackColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set track bar back color when pressed.
        /// </summary>
        [DescriptionAttribute("Set track bar back color when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), trackBackPressedColorName)]
        public Color TrackBackPressedColor
        {
            get
            {
                return trackPainter.BackPressedColor;
            }
            set
            {
                trackPainter.BackPressedColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set track bar highlight color.
        /// </summary>
        [DescriptionAttribute("Set track bar highlight color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), trackBackColorHighlightName)]
        public Color TrackBackColorHighlight
        {
            get
            {
                // Maps to the painter's BackBackColorHighlight member; the thumb and scroll button
                // highlight properties map to the member of the same name on their painters.
                return trackPainter.BackBackColorHighlight;
            }
            set
            {
                trackPainter.BackBackColorHighlight = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set track bar border color.
        /// </summary>
        [DescriptionAttribute("Set track bar border color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), trackBorderColorName)]
        public Color TrackBorderColor
        {
            get
            {
                return trackPainter.BorderColor;
            }
            set
            {
                trackPainter.BorderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set ScrollBar track border color when pressed.
        /// </summary>
        [DescriptionAttribute("Set ScrollBar track border color when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), trackBorderPressedColorName)]
        public Color TrackBorderPressedColor
        {
            get
            {
                return trackPainter.BorderPressedColor;
            }
            set
            {
                trackPainter.BorderPressedColor = value;
                Invalidate();
            }
        }

        #endregion

        #region thumb painter related properties

        /// <summary>
        /// Set thumb back color.
        /// </summary>
        [DescriptionAttribute("Set thumb back color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbBackColorName)]
        public Color ThumbBackColor
        {
            get
            {
                // The thumb properties go to thumbPainter alone, which paints both the thumb body
                // and its grip.
                return thumbPainter.BackColor;
            }
            set
            {
                thumbPainter.BackColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb back color when pressed.
        /// </summary>
        [DescriptionAttribute("Set thumb back color when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbBackPressedColorName)]
        public Color ThumbBackPressedColor
        {
            get
            {
                return thumbPainter.BackPressedColor;
            }
            set
            {
                thumbPainter.BackPressedColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb highlight color.
        /// </summary>
        [DescriptionAttribute("Set thumb highlight color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbBackColorHighlightName)]
        public Color ThumbBackColorHighlight
        {
            get
            {
                return thumbPainter.BackBackColorHighlight;
            }
            set
            {
                thumbPainter.BackBackColorHighlight = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb border color.
        /// </summary>
        [DescriptionAttribute("Set thumb border color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbBorderColorName)]
        public Color ThumbBorderColor
        {
            get
            {
                return thumbPainter.BorderColor;
            }
            set
            {
                thumbPainter.BorderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb border color when pressed.
        /// </summary>
        [DescriptionAttribute("Set thumb border color when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbBorderPressedColorName)]
        public Color ThumbBorderPressedColor
        {
            get
            {
                return thumbPainter.BorderPressedColor;
            }
            set
            {
                thumbPainter.BorderPressedColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb grip color.
        /// </summary>
        [DescriptionAttribute("Set thumb grip color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbGripColorName)]
        public Color ThumbGripColor
        {
            get
            {
                // The grip color is kept as the thumb painter's ForeColor, separate from the
                // thumb's BackColor.
                return thumbPainter.ForeColor;
            }
            set
            {
                thumbPainter.ForeColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set thumb grip color when pressed.
        /// </summary>
        [DescriptionAttribute("Set thumb grip color when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), thumbGripPressedColorName)]
        public Color ThumbGripPresedColor
        {
            get
            {
                // The pressed grip color maps to the thumb painter's ForePressedColor, the pressed
                // partner of ForeColor.
                return thumbPainter.ForePressedColor;
            }
            set
            {
                thumbPainter.ForePressedColor = value;
                Invalidate();
            }
        }

        #endregion

        #region scroll button painter related properties

        /// <summary>
        /// Set the back color for the scroll buttons.
        /// </summary>
        [DescriptionAttribute("Set the back color for the scroll buttons."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), scrollBackColorOverlayName)]
        public Color ScrollBackColorOverlay
        {
            // Every scroll button getter reads only the top-left painter, while the setter writes
            // both painters. This keeps the two buttons equal as long as all changes go through
            // these properties.
            get
            {
                return topLeftScrollButtonPainter.BackColor;
            }

            set
            {
                // Both buttons are written before Invalidate, so one repaint shows them in
                // matching colors.
                topLeftScrollButtonPainter.BackColor = value;
                bottomRightScrollButtonPainter.BackColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set the back color for scroll buttons when pressed.
        /// </summary>
        [DescriptionAttribute("Set the back color for scroll buttons when pressed."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), scrollButtonPressedColorName)]
        public Color ScrollButtonPressedColor
        {
            get
            {
                return topLeftScrollButtonPainter.BackPressedColor;
            }

            set
            {
                topLeftScrollButtonPainter.BackPressedColor = value;
                bottomRightScrollButtonPainter.BackPressedColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set the glass base color for scroll buttons.
        /// </summary>
        [DescriptionAttribute("Set the glass base color for scroll buttons."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), scrollButtonGlassBackColorBaselineName)]
        public Color ScrollButtonGlassBackColorBaseline
        {
            get
            {
                // Reads the glass baseline from the top-left painter only, on the same assumption
                // that both buttons hold equal values.
                return topLeftScrollButtonPainter.BackGlassBackColorBaseline;
            }
            set
            {
                topLeftScrollButtonPainter.BackGlassBackColorBaseline = value;
                bottomRightScrollButtonPainter.BackGlassBackColorBaseline = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set the hightlight color for scroll buttons.
        /// </summary>
        [DescriptionAttribute("Set the hightlight color for scroll buttons."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), scrollButtonHightlightColorName)]
        public Color ScrollButtonHightlightColor
        {
            get
            {
                return topLeftScrollButtonPainter.BackBackColorHighlight;
            }
            set
            {
                topLeftScrollButtonPainter.BackBackColorHighlight = value;
                bottomRightScrollButtonPainter.BackBackColorHighlight = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set scroll button arrow outer color.
        /// </summary>
        [DescriptionAttribute("Set scroll button arrow outer color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), arrowOuterColorName)]
        public Color ArrowOuterColor
        {
            get
            {
                // The arrow colors follow the same pattern: read from the top-left button, written
                // to both.
                return topLeftScrollButtonPainter.ArrowOuterColor;
            }
            set
            {
                topLeftScrollButtonPainter.ArrowOuterColor = value;
                bottomRightScrollButtonPainter.ArrowOuterColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set scroll arrow arrow inner color.
        /// </summary>
        [DescriptionAttribute("Set scroll arrow arrow inner color."), CategoryAttribute(propertyCategory), BrowsableAttribute(true), DefaultValue(typeof(Color), arrowInnerColorName)]
        public Color ArrowInnerColor
        {
            get
            {
                return topLeftScrollButtonPainter.ArrowInnerColor;
            }
            set
            {
                topLeftScrollButtonPainter.ArrowInnerColor = value;
                bottomRightScrollButtonPainter.ArrowInnerColor = value;
                Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarControlFlat()
        {
            /* set default color */
            TrackBackColor = Color.FromName(trackBackColorName);
            // The defaults go through the public setters rather than straight to the painters, so
            // each value reaches the right painter, and both scroll buttons get theirs. The
            // Invalidate calls made on the way just queue repaints.
            TrackBackPressedColor = Color.FromName(trackBackPressedColorName);
            TrackBackColorHighlight = Color.FromName(trackBackColorHighlightName);
            TrackBorderColor = Color.FromName(trackBorderColorName);
            TrackBorderPressedColor = Color.FromName(trackBorderPressedColorName);

            // Each default comes from the same name string that its DefaultValue attribute uses,
            // which keeps new instances equal to the designer defaults.
            ThumbBackColor = Color.FromName(thumbBackColorName);
            ThumbBackPressedColor = Color.FromName(thumbBackPressedColorName);
            ThumbBackColorHighlight = Color.FromName(thumbBackColorHighlightName);
            ThumbBorderColor = Color.FromName(thumbBorderColorName);
            ThumbBorderPressedColor = Color.FromName(thumbBorderPressedColorName);
            ThumbGripColor = Color.FromName(thumbGripColorName);
            ThumbGripPresedColor = Color.FromName(thumbGripPressedColorName);

            // These setters fill both scroll button painters, so the top-left getter and the
            // bottom-right painter agree from the start.
            ScrollBackColorOverlay = Color.FromName(scrollBackColorOverlayName);
            ScrollButtonPressedColor = Color.FromName(scrollButtonPressedColorName);
            ScrollButtonGlassBackColorBaseline = Color.FromName(scrollButtonGlassBackColorBaselineName);
            ScrollButtonHightlightColor = Color.FromName(scrollButtonHightlightColorName);

            ArrowOuterColor = Color.FromName(arrowOuterColorName);
            ArrowInnerColor = Color.FromName(arrowInnerColorName);

            // Called directly instead of through TransparenceLevel, which skips the range check
            // and the extra Invalidate; with the 0.8 default every painter gets alpha 204.
            SetTransparenceLevel(barTransparencyLevel);
        }

        /// <summary>
        /// Runs the base handling first, then points the arrows from the barOrientation field.
        /// Horizontal bars get left and right arrows; any other value gets up and down.
        /// </summary>
        protected override void OnOrientationChanged()
        {
            base.OnOrientationChanged();
            // Only Horizontal is tested, so every non-horizontal orientation falls to the vertical
            // arrows.
            if (barOrientation == Orientation.Horizontal)
            {
                topLeftScrollButtonPainter.ArrowDirection = ArrowDirection.Left;
                bottomRightScrollButtonPainter.ArrowDirection = ArrowDirection.Right;
            }
            else
            {
                topLeftScrollButtonPainter.ArrowDirection = ArrowDirection.Up;
                bottomRightScrollButtonPainter.ArrowDirection = ArrowDirection.Down;
            }
        }
    }

    /// <summary>
    /// Horizontal flat glass style ScrollBar.
    /// </summary>
    public class ScrollBarControlFlatH : ScrollBarControlFlat
    {
        /// <summary>
        /// Set default size for horizontal bars.
        /// </summary>
        protected override Size DefaultSize
        {
            // The control uses DefaultSize for its first size, so a new horizontal bar takes the
            // base class's horizontal dimensions.
            get
            {
                return GetDefaultSize(Orientation.Horizontal);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarControlFlatH()
        {
            // The ScrollBarControlFlat constructor has already run, so all colors and alphas are
            // set before the orientation is applied.
            SetOrientation(Orientation.Horizontal);
        }
    }

    /// <summary>
    /// Vertical flat glass style ScrollBar.
    /// </summary>
    public class ScrollBarControlFlatV : ScrollBarControlFlat
    {
        /// <summary>
        /// Get default size for vertical bars.
        /// </summary>
        protected override Size DefaultSize
        {
            // Mirrors the horizontal subclass and asks the base class for the vertical default
            // size.
            get
            {
                return GetDefaultSize(Orientation.Vertical);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollBarControlFlatV()
        {
            // Fixes the bar to vertical after the shared defaults from the base constructor are in
            // place.
            SetOrientation(Orientation.Vertical);
        }
    }
}
