/*
 * Exposes the associated button's image, text alignment, text-image relation and image alignment
 * to the 3D-background painter it derives from, so painting follows the button's own layout
 * settings. When no control is associated, each property falls back to the base default, and the
 * image falls back to none.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SyreRex.CommonControls
{
    public class ButtonPainter : ControlPainter3DBackground<ButtonBase>
    {
        #region Properties

        /// <summary>
        /// Returns null rather than throwing when no control is attached, so layout code must cope
        /// with a missing image.
        /// </summary>
        protected override Image Image
        {
            get
            {
                if (AssociatedControl == null)
                {
                    return null;
                }
                return AssociatedControl.Image;
            }
        }

        protected override ContentAlignment TextAlign
        {
            get
            {
                if (AssociatedControl == null)
                {
                    return base.TextAlign;
                }
                return AssociatedControl.TextAlign;
            }
        }

        protected override TextImageRelation TextImageRelation
        {
            get
            {
                if (AssociatedControl == null)
                {
                    return base.TextImageRelation;
                }
                return AssociatedControl.TextImageRelation;
            }
        }

        protected override ContentAlignment ImageAlign
        {
            get
            {
                if (AssociatedControl == null)
                {
                    return base.ImageAlign;
                }
                return AssociatedControl.ImageAlign;
            }
        }

        #endregion //Properties

        #region Methods

        public ButtonPainter() : base() { }

        #endregion //Methods


    }
}
