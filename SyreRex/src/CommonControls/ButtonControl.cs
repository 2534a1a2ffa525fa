/*
 * A Windows Forms button that hands all drawing to a ButtonPainter. The constructor links the
 * painter back to this control and turns on user painting with double buffering. Each paint pass
 * copies the painter's MouseDown state into Pressed and then lets the painter draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyreRex.CommonControls
{
    public class ButtonControl : Button
    {
        private Color backColor = Color.WhiteSmoke;
        
        /// <summary>
        /// Hides Control.BackColor: the colour is kept in this field while base.BackColor stays
        /// Transparent, and setting it raises BackColorChanged and repaints the button.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "WhiteSmoke")]
        public new Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                this.OnBackColorChanged(EventArgs.Empty);
                this.Invalidate();
            }
        }

        /// <summary>
        /// 按钮绘制器
        /// </summary>
        protected ButtonPainter myPainter = new ButtonPainter();

        public ButtonControl()
        {
            myPainter.AssociatedControl = this;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Opaque, false);
            // The base colour stays Transparent so that SupportsTransparentBackColor lets the
            // parent show through around the painted shape.
            base.BackColor = Color.Transparent;
        }
        protected override void OnPaint(PaintEventArgs pevent)
        {
            myPainter.Pressed = myPainter.MouseDown; //MouseDown刷新的时候更新状态 
            myPainter.Paint(pevent.Graphics);
        }
    }
}
