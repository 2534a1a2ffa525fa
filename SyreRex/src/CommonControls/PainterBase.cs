/*
 * Base painter holding the shared drawing state: bounds, orientation, corner radii, border width,
 * and normal and pressed alphas and colours. Each setter stores its value and then calls an empty
 * virtual hook for subclasses to react to. Paint runs background, border and foreground in that
 * fixed order, each stage gated by PaintFlag. It works inside a graphics container with
 * anti-aliasing and clips the foreground to the bounds shrunk by the border width. The static
 * helpers build round-cornered rectangle and triangle paths and fill or stroke them with solid,
 * linear-gradient or path-gradient brushes, applying alpha through AlphaColor, and
 * CalculateFontSize scales a font to fit a box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// 所有绘制器类的基类
    /// </summary>
    public class PainterBase
    {
        /// <summary>
        /// Bit flags combined to choose which Paint stages run; All is 7, the union of Background,
        /// Border and Foreground, and the constructor sets it as the default.
        /// </summary>
        [Flags]
        public enum PaintFlags
        {
            None = 0,
            Background = 1,
            Border = 2,
            Foreground = 4,
            All = 7,
        }
        public PaintFlags PaintFlag { get; set; }

        /// <summary>
        /// Every property below calls its hook on each assignment, even when the value is
        /// unchanged, so overriding hooks such as the forwarding in PainterTemplate1 run every
        /// time.
        /// </summary>
        private Orientation orientation = Orientation.Vertical;
        /// <summary>
        /// 几何朝向
        /// </summary>
        public Orientation Orientation {
            get { return orientation;}
            set{orientation=value;OnOrientationChanged();} }

        private bool pressed = false;
        /// <summary>
        /// 按压状态
        /// </summary>
        public bool Pressed {
            get { return pressed; }
            set { pressed = value; OnPressedChanged(); }
        }

        /// <summary>
        /// Empty by default; Paint passes the rectangle derived from it straight to SetClip, and
        /// the static helpers throw on an empty rectangle, so it must be set before painting.
        /// </summary>
        private Rectangle bounds = Rectangle.Empty;
        /// <summary>
        /// 绘制范围
        /// </summary>
        public Rectangle Bounds { get { return bounds; } set { bounds = value; OnBoundsChanged(); } }

        /// <summary>
        /// The Padding is read as four radii: Left and Right are horizontal radii, Top and Bottom
        /// vertical ones. CreateRoundCorneredRectanglePath pairs them per corner, so the top-right
        /// corner uses Right and Top.
        /// </summary>
        private Padding cornerRadiuses = new Padding(4);
        /// <summary>
        /// 圆角大小
        /// </summary>
        public Padding  CornerRadiuses { get{return cornerRadiuses;} set {cornerRadiuses=value;OnCornerRadiusChanged();} }

        private float borderWidth = 1.0f;
        /// <summary>
        /// 边缘线宽
        /// </summary>
        public float BorderWidth { get { return borderWidth; } set { borderWidth = value; OnBorderWidthChanged(); } }
       
        /// <summary>
        /// 255 means no change: AlphaColor returns colours untouched at 255 instead of forcing them
        /// opaque.
        /// </summary>
        private Byte alpha = 255;
        /// <summary>
        /// 透明度，0~255
        /// </summary>
        public Byte Alpha{get{return alpha;}set{alpha=value;OnAlphaChanged();}}

        private Byte alphaPressed = 255;
        /// <summary>
        /// 按压状态时，透明度，0~255
        /// </summary>
        public Byte AlphaPressed{get{return alphaPressed;}set{alphaPressed=value;OnAlphaPressedChanged();}}

        private Byte alphaBorder = 255;
        /// <summary>
        /// 边缘透明度，0~255
        /// </summary>
        public Byte AlphaBorder{get{return alphaBorder;}set{alphaBorder=value;OnAlphaBorderChanged();}}

        private Byte alphaBorderPressed = 255;
        /// <summary>
        /// 按压状态时，边缘透明度，0~255
        /// </summary>
        public Byte  AlphaBorderPressed{get{return alphaBorderPressed;}set{alphaBorderPressed=value;OnAlphaBorderPressedChanged();}}
        
        private Color backColor = Color.LightBlue;
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackColor { get { return backColor; } set { backColor = value; OnBackColorChanged(); } }

        private Color backPressedColor = Color.DarkSlateGray;
        /// <summary>
        /// 按压时背景颜色
        /// </summary>
        public Color BackPressedColor { get { return backPressedColor; } set { backPressedColor = value; OnBackPressedColorChanged(); } }

        private Color backBackColorHighlight = Color.WhiteSmoke;
        /// <summary>
        /// 背景高亮色
        /// </summary>
        public Color BackBackColorHighlight { get { return backBackColorHighlight; } set { backBackColorHighlight = value; OnBackHightlightColorChanged(); } }

        private Color borderColor = Color.WhiteSmoke;
        /// <summary>
        /// 边缘颜色
        /// </summary>
        public Color BorderColor { get { return borderColor; } set { borderColor = value; OnBorderColorChanged(); } }

        private Color borderPressedColor = Color.WhiteSmoke;
        /// <summary>
        /// 按压时边缘颜色
        /// </summary>
        public Color BorderPressedColor { get { return borderPressedColor; } set { borderPressedColor = value; OnBorderPressedColorChanged(); } }

        private Color foreColor = Color.Black;
        /// <summary>
        /// 前景颜色
        /// </summary>
        public Color ForeColor { get { return foreColor; } set { foreColor = value; OnForeColorChanged(); } }

        private Color forePressedColor = Color.Black;
        /// <summary>
        /// 按压时前景颜色
        /// </summary>
        public Color ForePressedColor { get { return forePressedColor; } set { forePressedColor = value; OnForePressedColorChanged(); } }

        /// <summary>
        /// All hooks are empty here; each setter above calls its hook after the new value is
        /// already stored, so an override can read it through the property.
        /// </summary>
        protected virtual void OnOrientationChanged() { }
        protected virtual void OnPressedChanged() { }
        protected virtual void OnBoundsChanged() { }
        protected virtual void OnCornerRadiusChanged() { }
        protected virtual void OnBorderWidthChanged() { }
        protected virtual void OnAlphaChanged() { }
        protected virtual void OnAlphaPressedChanged() { }
        protected virtual void OnAlphaBorderChanged() { }
        protected virtual void OnAlphaBorderPressedChanged() { }
        protected virtual void OnBackColorChanged() { }
        protected virtual void OnBackPressedColorChanged() { }
        protected virtual void OnBackHightlightColorChanged() { }
        protected virtual void OnBorderColorChanged() { }
        protected virtual void OnBorderPressedColorChanged() { }
        protected virtual void OnForeColorChanged() { }
        protected virtual void OnForePressedColorChanged() { }

        public PainterBase()
        {
            // All stages are drawn unless a caller narrows the flags.
            PaintFlag = PaintFlags.All;
        }

        /// <summary>
        /// Does nothing here, and the class does not implement IDisposable, so a using statement
        /// will not call it; subclasses that hold GDI+ objects override it.
        /// </summary>
        public virtual void Dispose()
        {}

        /// <summary>
        /// 标准的绘制流程，遵循绘制背景、绘制边框、绘制前景的固定区分次序。
        /// </summary>
        /// <param name="graphics">物理设备</param>
        public virtual void Paint( Graphics graphics )
        {
            if (graphics == null)
                throw new ArgumentNullException();
            // With no stages selected it returns before opening a container, leaving the graphics
            // state untouched.
            if ( this.PaintFlag == PaintFlags.None )
                return;
            // The container saves the caller's graphics state, so the anti-aliasing set next and
            // the clip below are undone by EndContainer.
            GraphicsContainer container = graphics.BeginContainer();
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if ((PaintFlag & PaintFlags.Background) == PaintFlags.Background)
                PaintBackground(graphics);
            if ((PaintFlag & PaintFlags.Border) == PaintFlags.Border)
                DrawBorder(graphics);
            if ((PaintFlag & PaintFlags.Foreground) == PaintFlags.Foreground)
            {
                // The foreground clip is the bounds shrunk on every side by the border width
                // rounded up. For example, bounds 0,0,100,30 with BorderWidth 1.5 gives
                // Inflate(-2, -2), which is 2,2,96,26, so text cannot paint over the border.
                Rectangle rect = this.bounds;
                rect.Inflate(-(int)Math.Ceiling(this.BorderWidth), -(int)Math.Ceiling(this.BorderWidth));
                graphics.SetClip(rect);
                PaintForeground(graphics);
                // ResetClip clears the clip to infinite inside the container; the caller's own
                // clip comes back only at EndContainer.
                graphics.ResetClip();
            }
            graphics.EndContainer(container);
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        protected virtual void PaintBackground(Graphics graphics)
        { }

        /// <summary>
        /// 绘制边框
        /// </summary>
        protected virtual void DrawBorder(Graphics graphics)
        { }

        /// <summary>
        /// 绘制前景
        /// </summary>
        protected virtual void PaintForeground(Graphics graphics)
        { }

        #region 静态方法
        /// <summary>
        /// Below 255 the colour's alpha channel is replaced. At 255 the colour is returned as is,
        /// so Color.FromArgb(128, Color.Red) stays at 128, while an alpha of 64 turns it into 64.
        /// </summary>
        public static Color AlphaColor(Color baseColor, Byte alpha)
        {
            Color c = baseColor;
            if( alpha < 255 && alpha >= 0 )
                c = Color.FromArgb( alpha, baseColor );
            return c;
        }

        /// <summary>
        /// greyLevel weights red 0.3, green 0.6 and blue 0.1, truncated to int; for example RGB
        /// 100,200,50 gives 30 + 120 + 5 = 155.
        /// </summary>
        public static Color DesaturateColor(Color color, byte desaturateLevel)
        {
            int greyLevel = (int)((color.R * 0.3) + (color.G * 0.6) + (color.B * 0.1));
            return Color.FromArgb((((desaturateLevel - greyLevel) * -65793) - 1));   
        }

        /// <summary>
        /// Draws a glass look in three layers on the same rounded rectangle: a solid baseColor
        /// fill, then backColor at glassBaseAlpha over it, then a highlight over the first half of
        /// the bounds. The highlight covers the left half when Horizontal and the top half
        /// otherwise, fading from highlightAlpha to a third of it.
        /// </summary>
        public static void PaintGlassStyleBackground(Graphics graphics,
            Rectangle bounds,Padding cornerRadius,Color baseColor,
            Color backColor,Color hightlightColor,Orientation o,
            byte glassBaseAlpha,byte highlightAlpha)
        {
            if (graphics == null || bounds.IsEmpty) 
                throw new ArgumentNullException();
            using (GraphicsPath path = CreateRoundCorneredRectanglePath(bounds, cornerRadius))
            {
                using (Brush brush = new SolidBrush( baseColor ) )
                {
                    graphics.FillPath( brush, path );
                }
                using( Brush brush = new SolidBrush( Color.FromArgb( glassBaseAlpha , backColor ) ) )
                {
                    graphics.FillPath( brush,  path );
                }
            }

            // Integer halving picks the highlight area; a Vertical 100x40 bounds gives a 100x20
            // top half, and an odd height such as 41 gives 20.
            Rectangle rt = bounds;
            if ( o == Orientation.Horizontal )
                rt.Width /= 2;
            else
                rt.Height /= 2;
            // The highlight keeps only the outer corners rounded. Horizontal zeroes the Right
            // radius, so both right-side corners of the left half are square. Vertical zeroes
            // Bottom, so the bottom corners of the top half are square.
            using( GraphicsPath hightlightPath = CreateRoundCorneredRectanglePath( rt, 
                new Padding( cornerRadius.Left, cornerRadius.Top, 
                    o == Orientation.Horizontal ? 0 : cornerRadius.Right,
                    o == Orientation.Horizontal ? cornerRadius.Bottom: 0 ) 
                    ) )
            {
                LinearGradientMode lgm = o == Orientation.Horizontal? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;
                // The end alpha uses integer division, so a highlightAlpha of 200 fades to 66
                // across the half rectangle.
                using (Brush brush = new LinearGradientBrush( 
                    rt, Color.FromArgb(highlightAlpha, hightlightColor),
                    Color.FromArgb(highlightAlpha / 3 , hightlightColor),
                        lgm ) )
                {
                    graphics.FillPath( brush, hightlightPath );
                }
            }
        }

        public static void PaintGradientBackground(Graphics graphics,Rectangle bounds,Padding cornerRadius,Color outerColor,Color innerColor,byte alpha,Orientation o)
        {
            if (graphics == null || bounds.IsEmpty) 
                throw new ArgumentNullException();
            // Delegates to the mirrored gradient fill, so the result runs outerColor at both edges
            // to innerColor in the middle along the orientation.
            FillRoundCorneredRectangleFlipXY(graphics, bounds, cornerRadius, o, outerColor, innerColor, alpha);
        }

        /// <summary>
        /// 画圆角矩形外边缘
        /// </summary>
        public static void DrawDoubleRoundCorneredBorders(Graphics graphics, Rectangle bounds,Padding cornerRadius,Color outerColor,Color innerColor,byte alpha,float borderWidth)
        {
            if (graphics == null || bounds.IsEmpty) 
                throw new ArgumentNullException();
            // The outer stroke follows bounds. The inner one is inset by the border width rounded
            // up, so 1.2 insets by 2 on each side, and both strokes reuse the same corner radii
            // and alpha.
            DrawBorderRoundCorneredRectangle(graphics, bounds,cornerRadius,outerColor, alpha, borderWidth);
            Rectangle rect=bounds;
            int d = (int)Math.Ceiling(borderWidth);
            rect.Inflate(-d, -d);
            DrawBorderRoundCorneredRectangle(graphics, rect, cornerRadius, innerColor, alpha, borderWidth);
        }

        public static void DrawTriangle(Graphics graphics,Rectangle bounds,ArrowDirection arrowDirection,Byte alpha,Color outerColor,Color innerColor)
        {
            if (graphics == null || bounds.IsEmpty) 
                throw new ArgumentNullException();
            // The fill is a path gradient from innerColor at the centre of the bounds out to
            // outerColor at the vertices. The path is then outlined in innerColor with a 0.5 pen.
            using (GraphicsPath path = CreateTrianglePath(bounds, arrowDirection))
            {
                // A new surround array is passed because FillPathWithPathGradientBrush overwrites
                // the entries of the array it receives.
                PainterBase.FillPathWithPathGradientBrush(graphics, path, new Point((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2), alpha, innerColor, new Color[] { outerColor, outerColor ,outerColor});
                PainterBase.DrawBorderPath(graphics, path, innerColor, alpha, 0.5f);
            }
        }

        /// <summary>
        /// Draws count copies of the pt1 to pt2 segment, each shifted by pitchX and pitchY from the
        /// last. For example, pt1 0,0 and pt2 0,10 with pitchX 3 and count 3 draw vertical lines at
        /// x 0, 3 and 6, while a count of zero or less draws nothing.
        /// </summary>
        public static void DrawParalelLines(Graphics graphics, Point pt1, Point pt2, int pitchX, int pitchY, Color penColor, byte alpha, float penWidth, int count)
        {
            if (graphics == null)
                throw new ArgumentNullException();
            using (Pen pen = new Pen(AlphaColor(penColor, alpha), penWidth))
            {
                int x1 = pt1.X;
                int y1 = pt1.Y;
                int x2 = pt2.X;
                int y2 = pt2.Y;
                for ( int i = 0 ; i < count ; ++i )
                {
                    graphics.DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
                    x1 += pitchX;
                    y1 += pitchY;
                    x2 += pitchX;
                    y2 += pitchY;
                }
            }
        }

        public static void FillPath(Graphics graphics, GraphicsPath path, Color fillColor, byte alpha)
        {
            if (graphics == null || path == null) 
                throw new ArgumentNullException();
            using (Brush brush = new SolidBrush(AlphaColor(fillColor, alpha)))
            {
                graphics.FillPath(brush, path);
            }
        }

        /// <summary>
        /// 用梯度渐变的颜色来填充路径
        /// </summary>
        /// <param name="path">被渐变填充的路径</param>
        /// <param name="centerPoint">路径的中心点</param>
        /// <param name="alpha">透明度</param>
        /// <param name="centerColor">中心颜色</param>
        /// <param name="surroundColors">边缘颜色组</param>
        public static void FillPathWithPathGradientBrush(Graphics graphics, GraphicsPath path, Point centerPoint, byte alpha, Color centerColor, Color[] surroundColors)
        {
            if (graphics == null || path == null || surroundColors == null) 
                throw new ArgumentNullException();
            // The brush takes its shape from the path; the centre colour sits at centerPoint and
            // the surround colours are matched to the path's points.
            using (PathGradientBrush brush = new PathGradientBrush(path))
            {
                brush.CenterPoint = centerPoint;
                brush.CenterColor = AlphaColor(centerColor, alpha);
                // The caller's array is modified in place with alpha-adjusted colours before it is
                // handed to the brush.
                for (int i = 0; i < surroundColors.Length; ++i)
                {
                    surroundColors[i] = AlphaColor(surroundColors[i], alpha);
                }
                brush.SurroundColors = surroundColors;
                graphics.FillPath(brush, path);
            }
        }

        public static void FillRoundCorneredRectangle(Graphics graphics, Rectangle bounds, Padding cornerRadius , Color fillColor,byte alpha)
        {
            if (graphics == null || bounds.IsEmpty) 
                throw new ArgumentNullException();
            using (GraphicsPath path = CreateRoundCorneredRectanglePath(bounds, cornerRadius))
            {
                FillPath(graphics, path, fillColor, alpha);
            }
        }

        /// <summary>
        /// 用梯度渐变的颜色来填充圆角矩形
        /// </summary>
        /// <param name="bounds">圆角矩形的定位矩形</param>
        /// <param name="cornerRadius">圆角大小</param>
        /// <param name="outerColor">由外向内渐变的外部颜色</param>
        /// <param name="innerColor">由外向内渐变的内部颜色</param>
        /// <param name="alpha">透明度</param>
        public static void FillRoundCorneredRectangleFlipXY(Graphics graphics,Rectangle bounds,Padding cornerRadius,Orientation o,Color outerColor,Color innerColor,byte alpha)
        {
            if (graphics == null || bounds.IsEmpty)
                throw new ArgumentNullException();
            Rectangle brushBounds = bounds;
            LinearGradientMode mode = LinearGradientMode.Horizontal;
            // Only the two Orientation members exist; mode starts as Horizontal to satisfy
            // definite assignment.
            switch (o)
            {
                case Orientation.Horizontal:
                    // A width of 1 halves to 0, and LinearGradientBrush throws ArgumentException
                    // for a zero-width or zero-height rectangle; the same holds for height in the
                    // Vertical case.
                    brushBounds.Width /= 2;
                    mode = LinearGradientMode.Horizontal;
                    break;
                case Orientation.Vertical:
                    brushBounds.Height /= 2;
                    mode = LinearGradientMode.Vertical;
                    break;
            }
            using (LinearGradientBrush lgBrush = new LinearGradientBrush(brushBounds, AlphaColor(outerColor, alpha), AlphaColor(innerColor, alpha), mode))
            {
                lgBrush.WrapMode = WrapMode.TileFlipXY;
                using (GraphicsPath path = CreateRoundCorneredRectanglePath(bounds, cornerRadius))
                {
                    graphics.FillPath(lgBrush, path);
                }
            }
        }

        public static void DrawBorderRectangle(Graphics graphics, Rectangle bounds, Color penColor, byte alpha,float penWidth)
        {
            if (graphics == null || bounds.IsEmpty)  
                throw new ArgumentNullException();
            using (Pen pen = new Pen(AlphaColor(penColor, alpha),penWidth))
            {
                // DrawRectangle centres the pen on the edges and covers one extra pixel to the
                // right and bottom, so a wide pen partly spills outside bounds.
                graphics.DrawRectangle(pen, bounds);
            }
        }

        public static void DrawBorderRoundCorneredRectangle(Graphics graphics,Rectangle bounds,Padding cornerRadius,Color penColor,byte alpha, float penWidth)
        {
            if (graphics == null || bounds.IsEmpty)
                throw new ArgumentNullException();
            using (GraphicsPath path = CreateRoundCorneredRectanglePath(bounds, cornerRadius))
            {
                DrawBorderPath(graphics, path, penColor, alpha, penWidth);
            }
        }

        public static void DrawBorderPath(Graphics graphics, GraphicsPath path, Color penColor, byte alpha, float penWidth)
        {
            if (graphics == null || path == null) 
                throw new ArgumentNullException();
            using(Pen pen=new Pen(AlphaColor(penColor,alpha),penWidth))
            {
                // The pen lives only for this call; the path stays owned by the caller.
                graphics.DrawPath(pen,path);
            }
        }

        #region Path
        /// <summary>
        /// Builds a closed path clockwise from the top edge: the top edge and top-right arc, the
        /// right edge and bottom-right arc, the bottom edge and bottom-left arc, then the left edge
        /// and top-left arc. A corner is square when either of its two radii is zero. The caller
        /// owns the returned path and must dispose it, as every helper here does with using.
        /// </summary>
        public static GraphicsPath CreateRoundCorneredRectanglePath(Rectangle bounds, Padding cornerRadius)
        {
            if (bounds.IsEmpty)
                throw new ArgumentException();
            // Radii are capped at half the size, truncated to int. Bounds of 30x10 with all radii
            // 8 give caps of 15 and 5, so Top and Bottom become 5 while Left and Right stay 8.
            // Padding is a struct, so clamping changes only this copy, not the caller's value.
            int maxCornerRadiusX = (int)((float)bounds.Width / 2.0f);
            int maxCornerRadiusY = (int)((float)bounds.Height / 2.0f);
            if (cornerRadius.Top > maxCornerRadiusY) cornerRadius.Top = maxCornerRadiusY;
            if (cornerRadius.Bottom > maxCornerRadiusY) cornerRadius.Bottom = maxCornerRadiusY;
            if (cornerRadius.Left > maxCornerRadiusX) cornerRadius.Left = maxCornerRadiusX;
            if (cornerRadius.Right > maxCornerRadiusX) cornerRadius.Right = maxCornerRadiusX;
            int cornerRadiusX = 0;
            int cornerRadiusY = 0;
            Rectangle rect = bounds;
            GraphicsPath innerPath = new GraphicsPath();
            cornerRadiusX = cornerRadius.Right;
            cornerRadiusY = cornerRadius.Top;
            // rect is reused as each corner's arc box, 2 * radius wide and high, and moved into
            // that corner before AddArc.
            if (cornerRadiusX != 0 && cornerRadiusY != 0)
            {
                rect.Width = cornerRadiusX * 2;
                rect.Height = cornerRadiusY * 2;
                innerPath.AddLine(bounds.Left + cornerRadiusX, bounds.Top, bounds.Right - cornerRadiusX, bounds.Top);
                rect.X = bounds.Right - rect.Width;
                rect.Y = bounds.Top;
                // Angles are in degrees clockwise from the positive x axis, so 270 with a 90 sweep
                // traces the top-right quarter from the top edge down to the right edge.
                innerPath.AddArc(rect, 270, 90);
            }
            else
                innerPath.AddLine(bounds.Left, bounds.Top, bounds.Right, bounds.Top);

            cornerRadiusX = cornerRadius.Right;
            cornerRadiusY = cornerRadius.Bottom;

            if (cornerRadiusX != 0 && cornerRadiusY != 0)
            {
                rect.Width = cornerRadiusX * 2;
                rect.Height = cornerRadiusY * 2;
                innerPath.AddLine(bounds.Right, bounds.Top + cornerRadiusY, bounds.Right, bounds.Bottom - cornerRadiusY);
                rect.X = bounds.Right - rect.Width;
                rect.Y = bounds.Bottom - rect.Height;
                innerPath.AddArc(rect, 0, 90);
            }
            else
                innerPath.AddLine(bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);

            cornerRadiusX = cornerRadius.Left;
            cornerRadiusY = cornerRadius.Bottom;

            if (cornerRadiusX != 0 && cornerRadiusY != 0)
            {
                rect.Width = cornerRadiusX * 2;
                rect.Height = cornerRadiusY * 2;
                innerPath.AddLine(bounds.Right - cornerRadiusX, bounds.Bottom, bounds.Left + cornerRadiusX, bounds.Bottom);
                rect.X = bounds.Left;
                rect.Y = bounds.Bottom - rect.Height;
                innerPath.AddArc(rect, 90, 90);
            }
            else
                innerPath.AddLine(bounds.Right, bounds.Bottom, bounds.Left, bounds.Bottom);

            cornerRadiusX = cornerRadius.Left;
            cornerRadiusY = cornerRadius.Top;

            if (cornerRadiusX != 0 && cornerRadiusY != 0)
            {
                rect.Width = cornerRadiusX * 2;
                rect.Height = cornerRadiusY * 2;
                innerPath.AddLine(bounds.Left, bounds.Bottom - cornerRadiusY,
                    bounds.Left, bounds.Top + cornerRadiusY);
                rect.X = bounds.Left;
                rect.Y = bounds.Top;
                innerPath.AddArc(rect, 180, 90);
            }
            else
                innerPath.AddLine(bounds.Left, bounds.Bottom, bounds.Left, bounds.Top);
            innerPath.CloseFigure();
            return innerPath;
        }

        /// <summary>
        /// The apex sits at the middle of the edge the arrow points to, and the base is parallel to
        /// the opposite edge, pulled inward by an offset.
        /// </summary>
        public static GraphicsPath CreateTrianglePath(Rectangle bounds, ArrowDirection arrowDirection)
        {
            if (bounds.IsEmpty) 
                throw new ArgumentNullException();
            GraphicsPath path = new GraphicsPath();
            PointF pt1 = new PointF(0, 0);
            PointF pt2 = new PointF(0, 0);
            PointF pt3 = new PointF(0, 0);
            // The offset is the half width times sin 30 degrees, truncated, which is a quarter of
            // the width. Bounds 20 wide give 5, and Width is used even for Up and Down, where the
            // offset moves the base vertically.
            float halfHypotenuse = (int)((bounds.Width / 2.0) * Math.Sin((Math.PI / 6)));
            switch (arrowDirection) 
            {
                case ArrowDirection.Left:
                    // For Left with bounds 0,0,20,10 the points are 0,5 then 15,0 then 15,10; the
                    // midpoint uses integer division before becoming a float.
                    pt1 = new PointF(bounds.Left, (bounds.Top + bounds.Bottom) / 2);
                    pt2 = new PointF(bounds.Right - halfHypotenuse, bounds.Top);
                    pt3 = new PointF(bounds.Right - halfHypotenuse, bounds.Bottom);
                    break;
                case ArrowDirection.Up:
                    pt1 = new PointF((bounds.Left + bounds.Right) / 2, bounds.Top);
                    pt2 = new PointF(bounds.Right, bounds.Bottom - halfHypotenuse);
                    pt3 = new PointF(bounds.Left, bounds.Bottom - halfHypotenuse);
                    break;
                case ArrowDirection.Right:
                    pt1 = new PointF(bounds.Right, (bounds.Top + bounds.Bottom) / 2);
                    pt2 = new PointF(bounds.Left + halfHypotenuse, bounds.Bottom);
                    pt3 = new PointF(bounds.Left + halfHypotenuse, bounds.Top);
                    break;
                case ArrowDirection.Down:
                    pt1 = new PointF((bounds.Left + bounds.Right) / 2, bounds.Bottom);
                    pt2 = new PointF(bounds.Left, bounds.Top + halfHypotenuse);
                    pt3 = new PointF(bounds.Right, bounds.Top + halfHypotenuse);
                    break;
            }
            path.AddLine(pt1, pt2);
            path.AddLine(pt2, pt3);
            path.AddLine(pt3, pt1);
            path.CloseFigure();
            return path;
        }
        #endregion

        /// <summary>
        /// Returns 0 for missing text, font, graphics or layout, and for a bad min and max pair. It
        /// returns the font's own size if the text measures zero.
        /// </summary>
        public static float CalculateFontSize(Graphics graphics, Font baseFont, string text, Size layoutSize, int minFontSize, int maxFontSize)
        {
            if (graphics == null || baseFont == null || string.IsNullOrEmpty(text) || layoutSize.IsEmpty)
                return 0;
            if (minFontSize <= 0 || maxFontSize <= 0 || maxFontSize < minFontSize)
                return 0;
            SizeF size = graphics.MeasureString(text, baseFont);
            if (size.Width == 0 || size.Height == 0)
                return baseFont.Size;
            // Each axis gets its own scale and the smaller one wins, so the text fits both ways.
            // For example, a size 10 font measuring 100x20 in a 50x30 box gives scales 0.5 and
            // 1.5, so 5, which a minFontSize of 6 raises to 6.
            float scaleX = layoutSize.Width / size.Width;
            float scaleY = layoutSize.Height / size.Height;
            float scaleToConform = scaleY < scaleX ? scaleY : scaleX;
            float fontSize = baseFont.Size * scaleToConform;
            // The result is clamped into the range from minFontSize to maxFontSize.
            if (fontSize < minFontSize)
                fontSize = minFontSize;
            else if (fontSize > maxFontSize)
                fontSize = maxFontSize;
            return fontSize;
        }

        #endregion
    }
}
