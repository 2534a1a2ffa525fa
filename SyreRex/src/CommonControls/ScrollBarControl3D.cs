using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
   /// <summary>
   /// Represents a base class for 3D scroll bars.
   /// </summary>
   public abstract class ScrollBarControl3D : ScrollBarControl<ScrollBarBackgroundPainter3D, ScrollBarTrackPainter3D, ScrollBarButtonPainter3D, ScrollBarThumbPainter3D>
   {
      /// <summary>
      /// Name of the property category for scroll bar appearance.
      /// </summary>
      private const string propertyCategory = "ScrollBar Appearance";

      /// <summary>
      /// Name of the color for the track in the 3D scroll bar.
      /// </summary>
      private const string trackColorName = "SteelBlue";

      /// <summary>
      /// Name of the color overlay for the scroll bar background in the 3D scroll bar.
      /// </summary>
      private const string scrollBackColorOverlayName = "LightSteelBlue";

      /// <summary>
      /// Name of the color for the thumb in the 3D scroll bar.
      /// </summary>
      private const string thumbColorName = "LightSteelBlue";

      /// <summary>
      /// Gets or sets the color of the track bar.
      /// </summary>
      [DefaultValue(typeof(Color), trackColorName)]
      [Description("Set the color of the track bar.")]
      [Category(propertyCategory)]
      [Browsable(true)]
      public Color TrackColor
      {
         // The track painter holds the colour, so reading back returns whatever was last assigned
         // there, including from the constructor.
         get { return trackPainter.BackColor; }
         set
         {
            trackPainter.BackColor = value;
            Invalidate();
         }
      }

      /// <summary>
      /// Gets or sets the color of the thumb.
      /// </summary>
      [Description("Set the color of the thumb.")]
      [Category(propertyCategory)]
      [DefaultValue(typeof(Color), thumbColorName)]
      [Browsable(true)]
      public Color ThumbColor
      {
         get { return thumbPainter.BackColor; }
         set
         {
            thumbPainter.BackColor = value;
            Invalidate();
         }
      }

      /// <summary>
      /// Gets or sets the color of the scroll bar buttons.
      /// </summary>
      [Description("Set the color of the scroll bar buttons.")]
      [DefaultValue(typeof(Color), scrollBackColorOverlayName)]
      [Browsable(true)]
      [Category(propertyCategory)]
      public Color ScrollBackColorOverlay
      {
         // Both buttons are always given the same colour, so reading from the top or left button
         // stands for both.
         get { return topLeftScrollButtonPainter.BackColor; }
         set
         {
            // Both button painters must be updated together, or the two ends would draw in
            // different colours.
            topLeftScrollButtonPainter.BackColor = value;
            bottomRightScrollButtonPainter.BackColor = value;
            Invalidate();
         }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ScrollBarControl3D"/> class.
      /// </summary>
      public ScrollBarControl3D()
      {
         // These colour names must match the DefaultValue attributes, or the designer would
         // serialise the defaults as changes.
         trackPainter.BackColor = Color.FromName(trackColorName);
         topLeftScrollButtonPainter.BackColor = Color.FromName(scrollBackColorOverlayName);
         bottomRightScrollButtonPainter.BackColor = Color.FromName(scrollBackColorOverlayName);
         thumbPainter.BackColor = Color.FromName(thumbColorName);

         topLeftScrollButtonPainter.ArrowOuterColor = Color.SlateGray;
         topLeftScrollButtonPainter.ArrowInnerColor = Color.WhiteSmoke;
         bottomRightScrollButtonPainter.ArrowOuterColor = Color.SlateGray;
         bottomRightScrollButtonPainter.ArrowInnerColor = Color.WhiteSmoke;
      }

      /// <summary>
      /// Raises the OrientationChanged event and updates the arrow directions of the scroll bar buttons.
      /// </summary>
      protected override void OnOrientationChanged()
      {
         // The base call sets the painter orientations first; this override then adds only the
         // arrow directions.
         base.OnOrientationChanged();

         // A horizontal bar points its arrows left and right; otherwise the bar is vertical and
         // they point up and down.
         if (barOrientation == Orientation.Horizontal)
         {
            topLeftScrollButtonPainter.ArrowDirection = ArrowDirection.Left;
            bottomRightScrollButtonPainter.ArrowDirection = ArrowDirection.Right;

            return;
         }

         topLeftScrollButtonPainter.ArrowDirection = ArrowDirection.Up;
         bottomRightScrollButtonPainter.ArrowDirection = ArrowDirection.Down;
      }
   }
}
