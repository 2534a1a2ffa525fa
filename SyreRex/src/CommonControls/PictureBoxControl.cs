/*
 * Shows an image at its own pixel size inside a user control, centred when it is smaller than the
 * view and scrolled through two custom scroll bars when it is larger. LayoutChildren decides which
 * bars appear, where they sit and what range they cover, and stores the destination rectangle in
 * imageBounds. OnPaint turns the bar values into an offset into the image and copies a region of
 * the same size, so the image is never scaled. Left-button dragging changes the bar values, and
 * each bar's ValueChanged event repaints. Setting Image or ScrollBarSize, or resizing, reruns the
 * layout, which moves both bars back to 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyreRex.CommonControls {
	public class PictureBoxControl : UserControl {
		#region Fields

		/// <summary>
		/// Lower bound for ScrollBarSize; the setter raises any smaller value to this.
		/// </summary>
		private const int minimumScrollBarSize = 50;
		/// <summary>
		/// The client height or width is divided by this for a bar's LargeChange, for example 400 /
		/// 10 = 40.
		/// </summary>
		private const int largeSizeDiv = 10;
		/// <summary>
		/// The client height or width is divided by this for a bar's SmallChange, for example 400 /
		/// 20 = 20.
		/// </summary>
		private const int smallSizeDiv = 20;
		private Image pictureBoxImage;
		private int scrollBarSize = 50;
		/// <summary>
		/// When true, the image area shrinks by the bar thickness and each bar's range grows by the
		/// other bar's thickness, so the bars do not cover the image.
		/// </summary>
		private bool excludeScrollBars = true;
		/// <summary>
		/// Destination rectangle in client coordinates, set by LayoutChildren; OnPaint also uses
		/// its size as the size of the source region.
		/// </summary>
		Rectangle imageBounds;
		private System.ComponentModel.IContainer components;
		private ScrollBarControlFlatH scrollBarH;
		private ScrollBarControlFlatV scrollBarV;
		/// <summary>
		/// Anchor point for drag scrolling; it moves only when a drag actually scrolls.
		/// </summary>
		Point lastMousePoint = new Point(0, 0);
		#endregion Fields
		#region Properties

		/// <summary>
		/// Set PictureBox image.
		/// </summary>
		[Description("Set PictureBox image.")]
		[Browsable(true)]
		[Category("Picturebox")]
		public Image Image {
			get {
				return this.pictureBoxImage;
			}
			set {
				this.pictureBoxImage = value;
				LayoutChildren();
				this.Invalidate();
			}
		}

		/// <summary>
		/// The scroll bar size. This will be scaled back to the largest size the the control can display. 
		/// </summary>
		[Browsable(true)]
		[Description("Set PictureBox scroll bar width.")]
		[DefaultValue(PictureBoxControl.minimumScrollBarSize)]
		[Category("Picturebox")]
		public int ScrollBarSize {
			get {
				return this.scrollBarSize;
			}
			set {
				this.scrollBarSize = value;
				if (this.scrollBarSize < PictureBoxControl.minimumScrollBarSize) {
					this.scrollBarSize = PictureBoxControl.minimumScrollBarSize;
				}

				this.LayoutChildren();
				this.Invalidate();
			}
		}

		public int Position {
			get {
				return scrollBarV.Value;
			}
			// Values outside the vertical bar's current range are clamped to its Minimum or
			// Maximum.
			set {
				int val = value;
				if (val < scrollBarV.Minimum) {
					val = scrollBarV.Minimum;
				}
				if (val > scrollBarV.Maximum) {
					val = scrollBarV.Maximum;
				}
				scrollBarV.Value = val;
				this.Invalidate();
			}
		}
		#endregion Properties

		#region Constructors
		/// <summary>
		/// Initializes the control.
		/// </summary>
		public PictureBoxControl() {
			this.InitializeComponent();

			// Enables user painting with double buffering; ResizeRedraw repaints the control
			// whenever its size changes.
			this.SetStyle(
				 ControlStyles.UserPaint |
				 ControlStyles.ResizeRedraw |
				 ControlStyles.SupportsTransparentBackColor |
				 ControlStyles.AllPaintingInWmPaint |
				 ControlStyles.OptimizedDoubleBuffer, true);
		}
		#endregion Constructors

		#region Overrides
		/// <summary>
		/// Override of OnPaint. Draws the visible part of the image according to the scroll positions.
		/// </summary>
		/// <param name="pe"></param>
		protected override void OnPaint(PaintEventArgs pe) {
			if (this.Image == null) return;

			// A hidden bar contributes no offset, so that axis is drawn from the image's edge.
			int offsetX = this.scrollBarH.Visible ? this.scrollBarH.Value : 0;
			int offsetY = this.scrollBarV.Visible ? this.scrollBarV.Value : 0;
			// Each bar's Maximum includes LargeChange padding, so the value can pass the image's
			// end. Example: image 1000 tall, client 400, horizontal bar 50, LargeChange 40 gives a
			// Maximum of 690 and a view 350 tall; 690 + 350 exceeds 1000, so the offset becomes
			// 650.
			if (offsetX + this.imageBounds.Width > this.Image.Width) {
				offsetX = this.Image.Width - this.imageBounds.Width;
			}
			if (offsetY + this.imageBounds.Height > this.Image.Height) {
				offsetY = this.Image.Height - this.imageBounds.Height;
			}
			Rectangle sourceRect = new Rectangle(offsetX, offsetY, imageBounds.Width, imageBounds.Height);

			// Source and destination rectangles are the same size, so pixels are copied at 1:1.
			pe.Graphics.DrawImage(this.Image, this.imageBounds, sourceRect, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Move child controls as needed when the size changes.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			LayoutChildren();
		}

		/// <summary>
		/// Scroll the view if we are scrolling.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				if (scrollBarH.Visible || scrollBarV.Visible) {
					// Capturing the mouse keeps move events arriving after the pointer leaves the
					// control.
					this.Capture = true;
					this.lastMousePoint = e.Location;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (this.Capture && e.Button == System.Windows.Forms.MouseButtons.Left) {
				int xDiff = e.Location.X - lastMousePoint.X;
				int yDiff = e.Location.Y - lastMousePoint.Y;
				bool needsRefresh = false;
				// A move must pass the system drag threshold; smaller moves build up because
				// lastMousePoint stays where it was. The difference is subtracted so the image
				// follows the pointer.
				if (Math.Abs(xDiff) > SystemInformation.DragSize.Width && this.scrollBarH.Visible) {
					this.scrollBarH.Value -= xDiff;
					needsRefresh = true;
				}
				if (Math.Abs(yDiff) > SystemInformation.DragSize.Height && this.scrollBarV.Visible) {
					this.scrollBarV.Value -= yDiff;
					needsRefresh = true;
				}

				if (needsRefresh) {
					lastMousePoint = e.Location;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// Releases capture on any button, ending a drag.
			this.Capture = false;
		}
		#endregion Overrides
		/// <summary>
		/// Force an invalidate when scrolling.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cfmScrollBar_ValueChanged(object sender, EventArgs e) {
			this.Invalidate();
		}

		#region Private Functions
		/// <summary>
		/// Utility function insures that children controls get arranged and sized if necessary.
		/// </summary>
		private void LayoutChildren() {
			// Remove scroll bars and return if nothing is set.
			if (Image == null) {
				this.scrollBarH.Visible = false;
				this.scrollBarV.Visible = false;
				return;
			}

			Rectangle clientRect = this.ClientRectangle;

			// Return if nothing to resize.
			if (clientRect.IsEmpty) return;

			// Determine if scroll bars are needed.
			int hScrollSize = 0;
			int vScrollSize = 0;
			// A bar appears only if the image overflows that axis and the full client length can
			// hold the bar's MinimumSize plus scrollBarSize; its thickness is capped at one less
			// than the client's other dimension.
			if (Image.Height > clientRect.Height) {
				if (clientRect.Height >= scrollBarV.MinimumSize.Height + this.scrollBarSize) {
					vScrollSize = this.scrollBarSize < clientRect.Width ? this.scrollBarSize : clientRect.Width - 1;
				}
			}
			if (Image.Width > clientRect.Width) {
				if (clientRect.Width >= scrollBarH.MinimumSize.Width + this.scrollBarSize) {
					hScrollSize = this.scrollBarSize < clientRect.Height ? this.scrollBarSize : clientRect.Height - 1;
				}
			}

			// Set the scroll bars.
			if (vScrollSize > 0) {
				this.scrollBarV.Visible = true;
				this.scrollBarV.Location = new Point(clientRect.Right - vScrollSize, clientRect.Top);
				this.scrollBarV.Width = vScrollSize;
				// The vertical bar stops above the horizontal bar, and the horizontal bar stops
				// before the vertical bar.
				this.scrollBarV.Height = clientRect.Height - hScrollSize;

				// Update range for new scroll bar size
				int newSmallSize = clientRect.Height / PictureBoxControl.smallSizeDiv;
				int newLargeSize = clientRect.Height / PictureBoxControl.largeSizeDiv;
				// Range of the vertical bar: the overflow, plus the horizontal bar's thickness,
				// plus LargeChange.
				int newScrollBarMax = (this.Image.Size.Height - clientRect.Height);
				if (this.excludeScrollBars) {
					newScrollBarMax += hScrollSize;
				}
				newScrollBarMax += newLargeSize;
				this.scrollBarV.Minimum = 0;
				this.scrollBarV.Maximum = newScrollBarMax;
				this.scrollBarV.SmallChange = newSmallSize;
				this.scrollBarV.LargeChange = newLargeSize;
				// Every layout puts the view back at the top.
				this.scrollBarV.Value = 0;
			} else {
				this.scrollBarV.Visible = false;
			}

			if (hScrollSize > 0) {
				this.scrollBarH.Visible = true;
				this.scrollBarH.Location = new Point(clientRect.Left, clientRect.Bottom - hScrollSize);
				this.scrollBarH.Width = clientRect.Width - vScrollSize;
				this.scrollBarH.Height = hScrollSize;

				// Update new range for new scroll bar size
				int newSmallSize = clientRect.Width / PictureBoxControl.smallSizeDiv;
				int newLargeSize = clientRect.Width / PictureBoxControl.largeSizeDiv;
				int newScrollBarMax = (this.Image.Size.Width - clientRect.Width);
				if (this.excludeScrollBars) {
					newScrollBarMax += vScrollSize;
				}
				newScrollBarMax += newLargeSize;
				this.scrollBarH.Minimum = 0;
				this.scrollBarH.Maximum = newScrollBarMax;
				this.scrollBarH.SmallChange = newSmallSize;
				this.scrollBarH.LargeChange = newLargeSize;
				this.scrollBarH.Value = 0;
			} else {
				this.scrollBarH.Visible = false;
			}

			// Determine new image bounds rectangle
			Rectangle resizedClientRect = clientRect;
			// The area under the scroll bars is left out, so the image never sits beneath them.
			if (this.excludeScrollBars) {
				resizedClientRect.Width -= vScrollSize;
				resizedClientRect.Height -= hScrollSize;
			}
			int imageWidth = Math.Min(resizedClientRect.Width, Image.Width);
			int imageLeft = resizedClientRect.Left;
			// Narrower images are centred. Example: area 500 wide, image 300 wide gives imageLeft
			// = Left + 100.
			if (imageWidth < resizedClientRect.Width) {
				imageLeft += (resizedClientRect.Width - imageWidth) / 2;
			}
			int imageHeight = Math.Min(resizedClientRect.Height, Image.Height);
			int imageTop = resizedClientRect.Top;
			if (imageHeight < resizedClientRect.Height) {
				imageTop += (resizedClientRect.Height - imageHeight) / 2;
			}
			this.imageBounds = new Rectangle(imageLeft, imageTop, imageWidth, imageHeight);
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			// Disposes the components container when disposing is requested and the container
			// exists.
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets starting sizes, ranges and colours for both bars and adds them as children. Each
		/// bar's MinimumSize (20 thick, 150 long) feeds the fit test in LayoutChildren, and
		/// LayoutChildren replaces the other sizes and ranges.
		/// </summary>
		private void InitializeComponent() {
			this.scrollBarV = new SyreRex.CommonControls.ScrollBarControlFlatV();
			this.scrollBarH = new SyreRex.CommonControls.ScrollBarControlFlatH();
			this.SuspendLayout();
			//
			// scrollBarV
			//
			this.scrollBarV.ArrowInnerColor = System.Drawing.Color.AliceBlue;
			this.scrollBarV.BackColor = System.Drawing.Color.Transparent;
			this.scrollBarV.LargeChange = largeSizeDiv;
			this.scrollBarV.Location = new System.Drawing.Point(512, 3);
			this.scrollBarV.Maximum = 100;
			this.scrollBarV.MimicWindowsScrollBar = true;
			this.scrollBarV.Minimum = 0;
			this.scrollBarV.MinimumSize = new System.Drawing.Size(smallSizeDiv, 150);
			this.scrollBarV.Name = "scrollBarV";
			this.scrollBarV.ScrollBackColorOverlay = System.Drawing.Color.SlateGray;
			this.scrollBarV.ScrollButtonGlassBackColorBaseline = System.Drawing.Color.LightGray;
			this.scrollBarV.ScrollButtonHightlightColor = System.Drawing.Color.AliceBlue;
			this.scrollBarV.ScrollButtonPressedColor = System.Drawing.Color.Navy;
			this.scrollBarV.Size = new System.Drawing.Size(50, 259);
			this.scrollBarV.SmallChange = 1;
			this.scrollBarV.TabIndex = 4;
			this.scrollBarV.Text = "cfmScrollBarV1";
			this.scrollBarV.ThumbBackColor = System.Drawing.Color.SlateGray;
			this.scrollBarV.ThumbBackPressedColor = System.Drawing.Color.Navy;
			this.scrollBarV.ThumbBorderColor = System.Drawing.Color.SlateGray;
			this.scrollBarV.ThumbBorderPressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(192)))), ((int)(((byte)(240)))));
			this.scrollBarV.ThumbGripColor = System.Drawing.Color.SlateGray;
			this.scrollBarV.ThumbGripPresedColor = System.Drawing.Color.Navy;
			this.scrollBarV.ThumbBackColorHighlight = System.Drawing.Color.Gainsboro;
			this.scrollBarV.TrackBackColor = System.Drawing.Color.SlateGray;
			this.scrollBarV.TrackBackPressedColor = System.Drawing.Color.Navy;
			this.scrollBarV.TrackBorderColor = System.Drawing.Color.SlateGray;
			this.scrollBarV.TrackBorderPressedColor = System.Drawing.Color.Navy;
			this.scrollBarV.TrackBackColorHighlight = System.Drawing.Color.AliceBlue;
			this.scrollBarV.Value = 0;
			this.scrollBarV.ValueChanged += new System.EventHandler(this.cfmScrollBar_ValueChanged);
			//
			// scrollBarH
			//
			this.scrollBarH.ArrowInnerColor = System.Drawing.Color.AliceBlue;
			this.scrollBarH.BackColor = System.Drawing.Color.Transparent;
			this.scrollBarH.LargeChange = largeSizeDiv;
			this.scrollBarH.Location = new System.Drawing.Point(0, 216);
			this.scrollBarH.Maximum = 100;
			this.scrollBarH.MimicWindowsScrollBar = true;
			this.scrollBarH.Minimum = 0;
			this.scrollBarH.MinimumSize = new System.Drawing.Size(150, smallSizeDiv);
			this.scrollBarH.Name = "scrollBarH";
			this.scrollBarH.ScrollBackColorOverlay = System.Drawing.Color.SlateGray;
			this.scrollBarH.ScrollButtonGlassBackColorBaseline = System.Drawing.Color.LightGray;
			this.scrollBarH.ScrollButtonHightlightColor = System.Drawing.Color.AliceBlue;
			this.scrollBarH.ScrollButtonPressedColor = System.Drawing.Color.Navy;
			this.scrollBarH.Size = new System.Drawing.Size(503, 49);
			this.scrollBarH.SmallChange = 1;
			this.scrollBarH.TabIndex = 2;
			this.scrollBarH.Text = "cfmScrollBarH1";
			this.scrollBarH.ThumbBackColor = System.Drawing.Color.SlateGray;
			this.scrollBarH.ThumbBackPressedColor = System.Drawing.Color.Navy;
			this.scrollBarH.ThumbBorderColor = System.Drawing.Color.SlateGray;
			this.scrollBarH.ThumbBorderPressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(192)))), ((int)(((byte)(240)))));
			this.scrollBarH.ThumbGripColor = System.Drawing.Color.SlateGray;
			this.scrollBarH.ThumbGripPresedColor = System.Drawing.Color.Navy;
			this.scrollBarH.ThumbBackColorHighlight = System.Drawing.Color.Gainsboro;
			this.scrollBarH.TrackBackColor = System.Drawing.Color.SlateGray;
			this.scrollBarH.TrackBackPressedColor = System.Drawing.Color.Navy;
			this.scrollBarH.TrackBorderColor = System.Drawing.Color.SlateGray;
			this.scrollBarH.TrackBorderPressedColor = System.Drawing.Color.Navy;
			this.scrollBarH.TrackBackColorHighlight = System.Drawing.Color.AliceBlue;
			this.scrollBarH.Value = 0;
			this.scrollBarH.ValueChanged += new System.EventHandler(this.cfmScrollBar_ValueChanged);
			//
			// PictureBoxControl
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.scrollBarV);
			this.Controls.Add(this.scrollBarH);
			this.DoubleBuffered = true;
			this.Name = "PictureBoxControl";
			this.Size = new System.Drawing.Size(562, 265);
			this.ResumeLayout(false);

		}
		#endregion Private Functions
	}
}
