using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
   /// <summary>
   /// Represents a vertical 3D scroll bar control that allows users to scroll content vertically.
   /// </summary>
   public class ScrollBarControl3DV : ScrollBarControl3D
   {
      /// <summary>
      /// Gets the default size of the scroll bar control.
      /// </summary>
      protected override Size DefaultSize
      {
         // The default length leaves 20 pixels over the minimum track plus two minimum thumbs, so
         // the control starts above its minimum size.
         get { return GetDefaultSize(Orientation.Vertical); }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ScrollBarControl3DV"/> class.
      /// </summary>
      public ScrollBarControl3DV()
      {
         // The field is set before SetOrientation so that anything reading the orientation during
         // construction already sees vertical.
         barOrientation = Orientation.Vertical;
         SetOrientation(Orientation.Vertical);
      }
   }
}
