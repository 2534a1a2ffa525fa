/*
 * Paints a rounded rectangle background either as one flat color or with a shaded 3D look, picking
 * the pressed or normal back color from the Pressed state. For the 3D look the rectangle is split
 * into a 3x3 grid of cells (center, four sides, four corners) spanned by sixteen edge points. Each
 * cell is filled with its own path gradient brush whose vertex colors are the base color with its
 * brightness scaled per point. The nine brushes are cached in fields between paints and thrown
 * away when Bounds or the corner radius changes or Dispose runs, so the next paint rebuilds them
 * for the new geometry.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyreRex.CommonControls
{
    /// <summary>
    /// Provides 3D effect background painting
    /// </summary>
    public class Painter3DBackground : PainterBase
    {
        /// <summary>
        /// One vertex of the 3D shading grid: its pixel position plus two brightness multipliers
        /// for the base color, upColor while not pressed and downColor while pressed. For example,
        /// a base brightness of 0.8 with a multiplier of 0.5 gives a vertex brightness of 0.4.
        /// </summary>
        protected struct EdgePoint
        {
            public Point position;
            public float upColor;
            public float downColor;
            public EdgePoint(int x, int y, float up, float down)
            {
                this.position = new Point(x, y);
                this.upColor = up;
                this.downColor = down;
            }
        }

        #region Fields
        /// <summary>
        /// Cached gradient brushes, one per grid cell; FillEdge builds each from its cell's points
        /// on first use only, so a brush stays tied to the geometry it was built from until
        /// DisposeEdgeBrushes nulls it.
        /// </summary>
        private PathGradientBrush leftBrush;
        private PathGradientBrush topBrush;
        private PathGradientBrush rightBrush;
        private PathGradientBrush bottomBrush;
        private PathGradientBrush centerBrush;
        private PathGradientBrush topLeftBrush;
        private PathGradientBrush topRightBrush;
        private PathGradientBrush bottomRightBrush;
        private PathGradientBrush bottomLeftBrush;
        #endregion //Fields

        #region Properties

        /// <summary>
        /// When true, PaintBackground draws a single-color fill plus border instead of the shaded
        /// grid.
        /// </summary>
        public bool FlatLook { get; set; }

        #endregion //Properties

        #region Methods

        #region Constructor

        /// <summary>
        /// Defaults to the 3D look with a white border; BorderColor frames both looks.
        /// </summary>
        public Painter3DBackground()
        {
            FlatLook = false;
            BorderColor = Color.White;
        }

        #endregion //Constructor

        /// <summary>
        /// Releases the cached edge brushes; because they are nulled, a later 3D paint recreates
        /// them.
        /// </summary>
        public override void Dispose()
        {
            DisposeEdgeBrushes();
        }

        #region Event Handlers

        /// <summary>
        /// Brush geometry is fixed when a brush is created, so new Bounds must drop the cached
        /// brushes or the next paint would shade the old rectangle's cells.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            DisposeEdgeBrushes();
        }

        /// <summary>
        /// The radius decides where the inner grid points lie, so a change also invalidates every
        /// cached brush.
        /// </summary>
        protected override void OnCornerRadiusChanged()
        {
            DisposeEdgeBrushes();
        }

        #endregion //Event Handlers

        #region Overridden Painter Methods

        protected override void PaintBackground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }
            if (Bounds.IsEmpty)
            {
                return;
            }
            //compute the radius
            int radius = CornerRadiuses.All;
            // A CornerRadiuses.All of -1 selects an automatic radius of half the shorter side
            // minus 2; for 100x40 bounds that is 40/2-2 = 18.
            if (CornerRadiuses.All == -1)
            {
                radius = (Math.Min(Bounds.Width, Bounds.Height) / 2) - 2;
            }
            // A radius too large for the shorter side is reduced the same way: with All = 30 on
            // 100x40 bounds, 40 < (30+2)*2 = 64, so radius becomes 18. This keeps radius below
            // half of each side, which both paint methods require.
            if (Math.Min(Bounds.Width, Bounds.Height) < (radius + 2) * 2)
            {
                radius = (Math.Min(Bounds.Width, Bounds.Height) / 2) - 2;
            }
            // A result under 1 paints nothing, for example auto mode with a shorter side of 5
            // (5/2-2 = 0) or an All of 0.
            if (radius < 1)
            {
                return;
            }

            // Pressed selects the base color here and, further down, which multiplier of each
            // EdgePoint is used.
            Color color = Pressed ? BackPressedColor : BackColor;
            if (FlatLook)
            {
                PaintFlatBackground(graphics, Bounds, radius, color, Pressed);
                return;
            }
            Paint3DBackground(graphics, Bounds, radius, color, Pressed);
        }

        /// <summary>
        /// Fills and borders the rounded shape in one color. Nothing is drawn when radius reaches
        /// half the width or height; the shape itself is taken from CornerRadiuses, not from
        /// radius.
        /// </summary>
        protected void PaintFlatBackground(Graphics graphics, Rectangle rc, int radius, Color baseColor, bool buttonDown)
        {
            if ((graphics == null) || (rc.IsEmpty) || (radius < 1) || baseColor.IsEmpty)
            {
                return;
            }
            if ((radius >= (rc.Width / 2)) || (radius >= (rc.Height / 2)))
            {
                return;
            }
            FillRoundCorneredRectangle(graphics, rc, CornerRadiuses, baseColor, 255);
            DrawBorderRoundCorneredRectangle(graphics, rc, CornerRadiuses, BorderColor, 255, BorderWidth);
        }

        /// <summary>
        /// Builds the 3x3 shading grid, fills each cell with a path gradient brush, then draws the
        /// border. Radius must be at least 1 and below half of both width and height so the inner
        /// points stay ordered left to right and top to bottom.
        /// </summary>
        protected void Paint3DBackground(Graphics graphics, Rectangle rc, int radius, Color baseColor, bool buttonDown)
        {
            if ((graphics == null) || (rc.IsEmpty) || (radius < 1) || baseColor.IsEmpty)
            {
                return;
            }
            if ((radius >= (rc.Width / 2)) || (radius >= (rc.Height / 2)))
            {
                return;
            }
            //create edge points and compute colors for them
            //edges names
            EdgePoint edgeTL = new EdgePoint(rc.Left, rc.Top, 1f, 0.75f);
            // Outer points on the boundary: the four true corners plus, on each side, the two
            // points one radius in from the corners, where the arcs meet the straight edges.
            EdgePoint edgeTLH = new EdgePoint(rc.Left + radius, rc.Top, 1f, 0.5f);
            EdgePoint edgeTRH = new EdgePoint(rc.Right - radius, rc.Top, 1f, 0.5f);
            EdgePoint edgeTR = new EdgePoint(rc.Right, rc.Top, 0.825f, 0.65f);
            EdgePoint edgeRTV = new EdgePoint(rc.Right, rc.Top + radius, 0.65f, 0.8f);
            EdgePoint edgeRBV = new EdgePoint(rc.Right, rc.Bottom - radius, 0.65f, 0.8f);
            EdgePoint edgeBR = new EdgePoint(rc.Right, rc.Bottom, 0.825f, 0.8f);
            EdgePoint edgeBRH = new EdgePoint(rc.Right - radius, rc.Bottom, 0.65f, 0.8f);
            EdgePoint edgeBLH = new EdgePoint(rc.Left + radius, rc.Bottom, 0.65f, 0.8f);
            EdgePoint edgeBL = new EdgePoint(rc.Left, rc.Bottom, 0.825f, 0.65f);
            EdgePoint edgeLBV = new EdgePoint(rc.Left, rc.Bottom - radius, 1f, 0.5f);
            EdgePoint edgeLTV = new EdgePoint(rc.Left, rc.Top + radius, 1f, 0.5f);

            // Inner points, inset by radius on both axes and shared by the center, side and corner
            // cells; with rc (0,0,100,40) and radius 18 they are (18,18), (82,18), (82,22) and
            // (18,22).
            EdgePoint edgeTLV = new EdgePoint(rc.Left + radius, rc.Top + radius, 1f, 0.8f);
            EdgePoint edgeTRV = new EdgePoint(rc.Right - radius, rc.Top + radius, 1f, 0.8f);
            EdgePoint edgeBRV = new EdgePoint(rc.Right - radius, rc.Bottom - radius, 1f, 0.8f);
            EdgePoint edgeBLV = new EdgePoint(rc.Left + radius, rc.Bottom - radius, 1f, 0.8f);

            //create rounded corners rectangle
            GraphicsPath path = CreateRoundCorneredRectanglePath(rc, new Padding(radius));
            // The same three arrays are refilled for every cell, and each cell is filled before
            // the next one overwrites them.
            EdgePoint[] edges = new EdgePoint[4];
            Point[] points = new Point[edges.Length];
            Color[] colors = new Color[edges.Length];
            //clear antialiasing
            SmoothingMode oldSmoothMode = graphics.SmoothingMode;
            // Antialiasing is turned off for the fills so that adjacent cells meet on hard pixel
            // boundaries; only the border below is antialiased.
            graphics.SmoothingMode = SmoothingMode.None;
            //fill center   
            edges[0] = edgeTLV;
            edges[1] = edgeTRV;
            edges[2] = edgeBRV;
            edges[3] = edgeBLV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            // Every cell fills the whole rounded path, but a path gradient brush paints only
            // inside its own quad, so each fill lands on its own cell and the path trims the
            // corners to the arcs. The center cell's focus sits at the middle of its left edge,
            // (18,20) in the example above.
            FillEdge(graphics,
                path,
                ref centerBrush,
                points,
                colors,
                new Point(points[0].X, (points[0].Y + points[3].Y) / 2),
                colors[0]);
            //fill left
            edges[0] = edgeLTV;
            edges[1] = edgeTLV;
            edges[2] = edgeBLV;
            edges[3] = edgeLBV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            // The left cell spans from the outer left edge to the inner points, and its focus is
            // the midpoint of that inner edge, so brightness blends outward from there.
            FillEdge(graphics,
                            path,
                            ref leftBrush,
                            points,
                            colors,
                            new Point(points[1].X, (points[1].Y + points[2].Y) / 2),
                            colors[1]);
            //fill top
            edges[0] = edgeTLH;
            edges[1] = edgeTRH;
            edges[2] = edgeTRV;
            edges[3] = edgeTLV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            // The focus is the middle of the inner edge, ((82+18)/2, 18) = (50,18) in the example.
            FillEdge(graphics,
                            path,
                            ref topBrush,
                            points,
                            colors,
                            new Point((points[2].X + points[3].X)/ 2, points[2].Y),
                            colors[2]);
            //fill right
            edges[0] = edgeTRV;
            edges[1] = edgeRTV;
            edges[2] = edgeRBV;
            edges[3] = edgeBRV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            // The right and bottom cells likewise focus on the midpoints of their inner edges,
            // (82,20) and (50,22) in the example.
            FillEdge(graphics,
                            path,
                            ref rightBrush,
                            points,
                            colors,
                            new Point(points[0].X, (points[0].Y + points[3].Y) / 2),
                            colors[0]);
            //fill bottom
            edges[0] = edgeBLV;
            edges[1] = edgeBRV;
            edges[2] = edgeBRH;
            edges[3] = edgeBLH;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            FillEdge(graphics,
                            path,
                            ref bottomBrush,
                            points,
                            colors,
                            new Point((points[0].X + points[1].X) / 2, points[0].Y),
                            colors[0]);
            //fill top left corner
            edges[0] = edgeTL;
            edges[1] = edgeTLH;
            edges[2] = edgeTLV;
            edges[3] = edgeLTV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            // Each corner cell is the square between a true corner and its inner point. Its focus
            // is the inner point so the shade spreads toward the corner, and clipping to the path
            // turns the square into the arc.
            FillEdge(graphics,
                            path,
                            ref topLeftBrush,
                            points,
                            colors,
                            points[2],
                            colors[2]);
            //fill top right corner
            edges[0] = edgeTRH;
            edges[1] = edgeTR;
            edges[2] = edgeRTV;
            edges[3] = edgeTRV;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            FillEdge(graphics,
                            path,
                            ref topRightBrush,
                            points,
                            colors,
                            points[3],
                            colors[3]);
            //fill bottom right corner
            edges[0] = edgeBRV;
            edges[1] = edgeRBV;
            edges[2] = edgeBR;
            edges[3] = edgeBRH;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            FillEdge(graphics,
                            path,
                            ref bottomRightBrush,
                            points,
                            colors,
                            points[0],
                            colors[0]);
            //fill bottom left corner
            edges[0] = edgeLBV;
            edges[1] = edgeBLV;
            edges[2] = edgeBLH;
            edges[3] = edgeBL;
            EdgePointsToPointsAndColors(edges, baseColor, buttonDown, points, colors);
            FillEdge(graphics,
                            path,
                            ref bottomLeftBrush,
                            points,
                            colors,
                            points[1],
                            colors[1]);
            //draw a colored frame
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The border is drawn along the same path on top of the fills, this time antialiased.
            using (Pen pen = new Pen(BorderColor, BorderWidth))
            {
                graphics.DrawPath(pen, path);
            }
            //restore graphics state
            graphics.SmoothingMode = oldSmoothMode;
        }

        /// <summary>
        /// Copies each EdgePoint's position into points and derives its color by keeping the base
        /// hue and saturation and multiplying the brightness by the up or down factor. All factors
        /// used in this file are at most 1, so no vertex is brighter than the base color. A null
        /// array or a length mismatch returns with both arrays unchanged.
        /// </summary>
        private void EdgePointsToPointsAndColors(EdgePoint[] edges,
            Color baseColor,
            bool down,
            Point[] points,
            Color[] colors)
        {
            if ((edges == null) || baseColor.IsEmpty ||
                (points == null) || (colors == null) ||
                (points.Length != edges.Length) ||
                (colors.Length != edges.Length))
            {
                return;
            }
            float lum;
            for (int i = 0; i < edges.Length; i++)
            {
                points[i] = edges[i].position;
                lum = down ? edges[i].downColor : edges[i].upColor;
                colors[i] = ColorSpaceConverter.HsbToRgb(baseColor.GetHue(),
                    baseColor.GetSaturation(),
                    baseColor.GetBrightness() * lum);
            }
        }

        /// <summary>
        /// The brush is built from points only when the cached one is null; later calls reuse its
        /// shape. The surround colors, focus point and focus color are reassigned every time, which
        /// lets a Pressed change repaint without rebuilding the brush. Because the brush is passed
        /// by ref, a newly created brush is stored back into its field.
        /// </summary>
        private void FillEdge(Graphics graphics,
            GraphicsPath path,
            ref PathGradientBrush brush,
            Point[] points,
            Color[] colors,
            Point centerPoint,
            Color centerColor)
        {
            if ((graphics == null) || (path == null) ||
                (points == null) || (colors == null))
            {
                return;
            }
            //create brush based on points
            if (brush == null)
            {
                brush = new PathGradientBrush(points);
            }
            brush.SurroundColors = colors;
            brush.CenterPoint = (PointF)centerPoint;
            brush.CenterColor = centerColor;
            //fill path using brush
            graphics.FillPath(brush, path);
        }

        /// <summary>
        /// Nulling each field after disposal is what makes FillEdge build a fresh brush next time,
        /// and it keeps repeated calls from disposing the same brush twice.
        /// </summary>
        private void DisposeEdgeBrushes()
        {
            if (leftBrush != null)
            {
                leftBrush.Dispose();
                leftBrush = null;
            }
            if (topBrush != null)
            {
                topBrush.Dispose();
                topBrush = null;
            }
            if (rightBrush != null)
            {
                rightBrush.Dispose();
                rightBrush = null;
            }
            if (bottomBrush != null)
            {
                bottomBrush.Dispose();
                bottomBrush = null;
            }
            if (centerBrush != null)
            {
                centerBrush.Dispose();
                centerBrush = null;
            }
            if (topLeftBrush != null)
            {
                topLeftBrush.Dispose();
                topLeftBrush = null;
            }
            if (topRightBrush != null)
            {
                topRightBrush.Dispose();
                topRightBrush = null;
            }
            if (bottomRightBrush != null)
            {
                bottomRightBrush.Dispose();
                bottomRightBrush = null;
            }
            if (bottomLeftBrush != null)
            {
                bottomLeftBrush.Dispose();
                bottomLeftBrush = null;
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle path with one radius. Each side is a straight line
        /// between the points one radius from its corners, joined by quarter arcs going clockwise
        /// from the top edge. Returns null for an empty rectangle or a radius under 1.
        /// </summary>
        private GraphicsPath CreateRoundCorneredRectangle(Rectangle rc, int radius)
        {
            if (rc.IsEmpty || radius < 1)
            {
                return null;
            }
            GraphicsPath path = new GraphicsPath();
            Rectangle rcCorner = rc;
            rcCorner.Width = radius * 2;
            rcCorner.Height = radius * 2;

            //top lines and top right corner
            path.AddLine(rc.Left + radius, rc.Top, rc.Right - radius, rc.Top);
            rcCorner.X = rc.Right - radius * 2;
            rcCorner.Y = rc.Top;
            path.AddArc(rcCorner, 270F, 90F);
            //right line and bottom right corner
            path.AddLine(rc.Right, rc.Top + radius, rc.Right, rc.Bottom - radius);
            rcCorner.X = rc.Right - radius * 2;
            rcCorner.Y = rc.Bottom - radius * 2;
            path.AddArc(rcCorner, 0F, 90F);
            //bottom line and bottom left corner
            path.AddLine(rc.Right - radius, rc.Bottom, rc.Left + radius, rc.Bottom);
            rcCorner.X = rc.Left;
            rcCorner.Y = rc.Bottom - radius * 2;
            path.AddArc(rcCorner, 90F, 90F);
            //left line and top left corner
            path.AddLine(rc.Left, rc.Bottom - radius, rc.Left, rc.Top + radius);
            rcCorner.X = rc.Left;
            rcCorner.Y = rc.Top;
            path.AddArc(rcCorner, 180F, 90F);
            //close path
            path.CloseFigure();

            return path;
        }

        #endregion //Overridden Painter Methods

        #endregion //Methods
    }
}
