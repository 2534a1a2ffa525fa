/*
 * Draws per-row and per-column backgrounds, grid lines and a border behind a TableLayoutPanel's
 * cells. OnLayout recreates each axis's style array whenever the row or column count changes,
 * which resets every style to its defaults, and CustomizeUI then lets a subclass fill them in.
 * Painting sums the current cell sizes into pixel offsets and draws column fills, then row fills
 * over them, then lines, then the border.
 */
namespace SyreRex.DateTimePicker
{
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A table layout panel which can customize the look of the rows and columns
    /// line color, line width, back color, etc.
    /// </summary>
    class TableLayoutPanelWithCustomizableLook : TableLayoutPanel
    {
        /// <summary>
        /// Step 1: define the row and column style.
        /// Step 2: define the cells to be drawn with the style.
        /// </summary>
        protected struct RowColumnUIStyle
        {
            /// <summary>
            /// A default style draws no line and no fill; a line is drawn along the bottom of a row
            /// or the right of a column.
            /// </summary>
            public bool ShowGridLine { get; set; }
            public Color BackColor { get; set; }
            /// <summary>
            /// From and To pick the cell range a line or fill spans; a To at or below From means up
            /// to the last cell.
            /// </summary>
            public int From { get; set; }
            public int To { get; set; }
        };

        /// <summary>
        /// Index i styles row or column i, and the drawing methods skip an array whose length
        /// differs from RowCount or ColumnCount.
        /// </summary>
        protected RowColumnUIStyle[] columnUIStyles;
        protected RowColumnUIStyle[] rowUIStyles;

        protected bool showBorder = true;
        protected bool showGridLine = true;
        protected bool showBackColor = true;

        protected float borderWidth = 1.0f; 
        Color borderColor = Color.SlateGray;
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        protected float gridLineWidth = 0.5f;
        protected Color gridLineColor = Color.LightSlateGray;
        public Color GridLineColor
        {
            get { return gridLineColor; }
            set { gridLineColor = value; Invalidate(); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (columnUIStyles == null || columnUIStyles.Length != this.ColumnCount)
            {
                columnUIStyles = new RowColumnUIStyle[this.ColumnCount];
            }
            if (rowUIStyles == null || rowUIStyles.Length != this.RowCount)
            {
                rowUIStyles = new RowColumnUIStyle[this.RowCount];
            }
            // Reallocating on a count change discards the earlier styles, so CustomizeUI must run
            // afterwards to restore them.
            CustomizeUI();
        } 

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            CustomizeUI();
        }

        /// <summary>
        /// Customize the UI, Add your own code here to define the style and color for each grid line.
        /// </summary>
        protected virtual void CustomizeUI()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Base painting comes first so the styled fills, lines and border land on top of it;
            // row fills are drawn after column fills and cover them where they overlap.
            base.OnPaintBackground(e);
            if (showBackColor)
            {
                DrawColumnBackground(e.Graphics);
                DrawRowBackground(e.Graphics);
            }

            if (showGridLine)
            {
                DrawVerticalGridLines(e.Graphics);
                DrawHorizontalGridLines(e.Graphics);
            }

            if (showBorder)
            {
                using (Pen myPen = new Pen(BorderColor, borderWidth))
                {
                    // Width - 1 and Height - 1 keep the right and bottom edges inside the client
                    // area.
                    e.Graphics.DrawRectangle(myPen, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                }
            }
        }

        protected void DrawVerticalGridLines(Graphics graphics)
        {
            if (graphics == null || columnUIStyles == null || columnUIStyles.Length != this.ColumnCount)
            {
                return;
            }

            int left = 0;
            int[] columnWidths = GetColumnWidths();
            using (Pen myPen = new Pen(gridLineColor, gridLineWidth))
            {
                // The loop stops before the last column, so no line is drawn at the panel's right
                // edge.
                for (int i = 0; i < columnWidths.Length - 1; i++)
                {
                    left += columnWidths[i];
                    if (columnUIStyles[i].ShowGridLine)
                    {
                        int top, bottom;
                        // The line's vertical extent comes from the From/To row range in this
                        // column's style.
                        GetPixelPositions(GetRowHeights(), columnUIStyles[i].From, columnUIStyles[i].To, out top, out bottom);
                        graphics.DrawLine(myPen, new Point(left, top), new Point(left, bottom));
                    }
                }
            }
        }

        protected void DrawHorizontalGridLines(Graphics graphics)
        {
            if (graphics == null || rowUIStyles == null || rowUIStyles.Length != this.RowCount)
            {
                return;
            }
            using (Pen myPen = new Pen(gridLineColor, gridLineWidth))
            {
                int top = 0;
                int[] rowHeights = GetRowHeights();
                // Each line sits at the bottom of row i, none is drawn below the last row, and its
                // horizontal span comes from the From/To column range.
                for (int i = 0; i < rowHeights.Length - 1; i++)
                {
                    top += rowHeights[i];
                    if (rowUIStyles[i].ShowGridLine)
                    {
                        int left, right;
                        GetPixelPositions(GetColumnWidths(), rowUIStyles[i].From, rowUIStyles[i].To, out left, out right);
                        graphics.DrawLine(myPen, new Point(left, top), new Point(right, top));

                    }
                }
            }
        }

        protected void DrawColumnBackground(Graphics graphics)
        {
            if (graphics == null || columnUIStyles == null || columnUIStyles.Length != this.ColumnCount)
            {
                return;
            }

            int left = 0;
            int top, bottom;
            int[] columnWidths = GetColumnWidths();
            for (int i = 0; i < columnUIStyles.Length; i++)
            {
                // Empty and Transparent both mean no fill; the left offset still advances so that
                // later columns line up.
                if (columnUIStyles[i].BackColor != Color.Empty && columnUIStyles[i].BackColor != Color.Transparent )
                {
                    using (Brush brush = new SolidBrush(columnUIStyles[i].BackColor))
                    {
                        GetPixelPositions(GetRowHeights(), columnUIStyles[i].From, columnUIStyles[i].To, out top, out bottom);
                        graphics.FillRectangle(brush, left, top, columnWidths[i], bottom - top);
                    }
                }
                left += columnWidths[i];
            }
        }

        protected void DrawRowBackground(Graphics graphics)
        {
            if (graphics == null || rowUIStyles == null || rowUIStyles.Length != this.RowCount)
            {
                return;
            }

            int top = 0;
            int left, right;
            int[] rowHeights = GetRowHeights();
            for (int i = 0; i < rowUIStyles.Length; i++)
            {
                if (rowUIStyles[i].BackColor != Color.Empty && rowUIStyles[i].BackColor != Color.Transparent)
                {
                    using (Brush brush = new SolidBrush(rowUIStyles[i].BackColor))
                    {
                        GetPixelPositions(GetColumnWidths(), rowUIStyles[i].From, rowUIStyles[i].To, out left, out right);
                        graphics.FillRectangle(brush, left, top, right - left, rowHeights[i]);
                    }
                }
                top += rowHeights[i];
            }
        }

        /// <summary>
        /// Turns a cell range into pixel offsets along one axis: fromPixel sums the sizes before
        /// index from, and toPixel sums the sizes before index to, or all sizes when to is not
        /// above from. Example: sizes 10, 20 and 30 with from 1 and to 0 give 10 and 60; with from
        /// 0 and to 2 they give 0 and 30. Out-of-range input trips an assertion and yields 0 and 0.
        /// </summary>
        private void GetPixelPositions(int[] numberList, int from, int to, out int fromPixel, out int toPixel)
        {
            fromPixel = 0;
            toPixel = 0;
            if (from < 0 || to < 0 || numberList == null || numberList.Length < from || numberList.Length < to )
            {
                Trace.Assert(false);
                return;
            }
            if (from > 0)
            {
                fromPixel = CalculateSum(numberList, 0, from);
            }
            toPixel = CalculateSum(numberList, 0, (to > from ? to : numberList.Length));
        }

        /// <summary>
        /// Sums the half-open range [from, to); to must be greater than from and within the array,
        /// or it asserts and returns 0.
        /// </summary>
        private int CalculateSum(int[] numberList, int from, int to)
        {
            if (numberList == null ||  from < 0 || to <= from || numberList.Length < to)
            {
                Trace.Assert(false);
                return 0;
            }
            int result = 0;
            for (int i = from; i < to; i++)
            {
                result += numberList[i];
            }
            return result;
        }
    }
}
