using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
   /// <summary>
   /// Represents a horizontal 3D scroll bar control that allows users to scroll content horizontally.
   /// </summary>
   public class ScrollBarControl3DH : ScrollBarControl3D
   {
      /// <summary>
      /// Gets the default size of the scroll bar control.
      /// </summary>
      protected override Size DefaultSize
      {
         // The default length leaves 20 pixels over the minimum track plus two minimum thumbs, so
         // the control starts above its minimum size.
         get { return GetDefaultSize(Orientation.Horizontal); }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ScrollBarControl3DH"/> class.
      /// </summary>
      public ScrollBarControl3DH()
      {
         // The field is set before SetOrientation so that anything reading the orientation during
         // construction already sees horizontal.
         barOrientation = Orientation.Horizontal;
         SetOrientation(Orientation.Horizontal);
      }
   }
}
