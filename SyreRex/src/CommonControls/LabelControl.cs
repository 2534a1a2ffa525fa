/*
 * Two controls are defined here. BaseControl stores an image, text and image alignment and a
 * checked flag, and repaints when one of them changes. LabelTemplate builds on it and does all its
 * drawing through a LabelPainter typed by a background painter. The label links the painter to
 * itself in its constructor, paints with user painting and double buffering, never takes focus,
 * and repaints when its text changes. FitTextToSize is held on the painter, not on the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace SyreRex.CommonControls
{
    public class BaseControl : Control
    {
        private Image image;
        [Browsable(true)]
        [Category("Appearance")]
        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        private ContentAlignment textAlign = ContentAlignment.MiddleLeft;
        [DefaultValue(typeof(ContentAlignment), "MiddleLeft")]
        [Category("Appearance")]
        [Browsable(true)]
        public ContentAlignment TextAlign
        {
            get { return textAlign; }
            set
            {
                // The guard repaints only on a real change, so assigning the current alignment
                // again causes no repaint; ImageAlign and Checked follow the same rule.
                if (value != textAlign) { textAlign = value; Invalidate(); }
            }
        }
        private ContentAlignment imageAlign = ContentAlignment.MiddleLeft;
        [Browsable(true)]
        [DefaultValue(typeof(ContentAlignment), "MiddleLeft")]
        [Category("Appearance")]
        public ContentAlignment ImageAlign
        {
            get { return imageAlign; }
            set
            {
                if (value != imageAlign) { imageAlign = value; Invalidate(); }
            }
        }
        private bool _checked;
        [DefaultValue(false)]
        [Browsable(true)]
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (value != _checked) { _checked = value; Invalidate(); }
            }
        }


    }
    public class LabelTemplate<TBackgroundPainter> : BaseControl
        where TBackgroundPainter : PainterBase, new()
    {
        [Category("Appearance"), Browsable(true)]
        public bool FitTextToSize
        {
            // Reads and writes go straight through to the painter, so the value lives in one place
            // and this property only adds the repaint.
            get { return myPainter.FitTextToSize; }
            set { myPainter.FitTextToSize = value; this.Invalidate(); }
        }

        protected LabelPainter<TBackgroundPainter> myPainter = new LabelPainter<TBackgroundPainter>();

        public LabelTemplate()
        {
            myPainter.AssociatedControl = this;
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Turning Opaque off lets the transparent back colour work, and turning Selectable off
            // keeps the label out of focus and tab handling.
            SetStyle(ControlStyles.Opaque | ControlStyles.Selectable, false);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            myPainter.Paint(pevent.Graphics);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The base handler raises TextChanged but does not repaint a user-painted control, so
            // Invalidate is needed to redraw the new text.
            this.Invalidate();
        }
    }
}
