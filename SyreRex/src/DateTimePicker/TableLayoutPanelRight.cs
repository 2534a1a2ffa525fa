/*
 * Lays out a grid whose column widths and row heights are all set in absolute pixels after each
 * base layout. Its styles give row 0 a background and a partial grid line, and draw vertical lines
 * after column 0 and after the columns whose row 0 cell is tagged Friday or Sunday. The base
 * OnLayout sizes the style arrays and calls CustomizeUI before the sizes are fixed here.
 */
namespace SyreRex.DateTimePicker
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    class TableLayoutPanelRight : TableLayoutPanelWithCustomizableLook
    {

        public TableLayoutPanelRight()
        {
            showBorder = false;
            showGridLine = true;
            showBackColor = true;
        }

        /// <summary>
        /// Kept so that CustomizeUI can reapply the colour whenever the style arrays are rebuilt;
        /// Color.Empty means row 0 gets no fill.
        /// </summary>
        Color weekdayRowBackColor = Color.Empty;
        public void SetWeekdayRowBackColor(Color newColor)
        {
            weekdayRowBackColor = newColor;
            // Row 0 is changed at once only when the styles already match RowCount; otherwise the
            // stored colour takes effect at the next layout.
            if ( rowUIStyles != null && rowUIStyles.Length == RowCount)
            {
                rowUIStyles[0].BackColor = newColor;
                Refresh();
            }
        }

        protected override void CustomizeUI()
        {
            // The arrays are sized in the base OnLayout, so a call from OnCreateControl before any
            // layout finds them null or stale and styles nothing.
            if ( columnUIStyles == null || rowUIStyles == null || columnUIStyles.Length != ColumnCount
                || rowUIStyles.Length != RowCount )
            {
                return;
            }

            columnUIStyles[0].ShowGridLine = true;

            for (int i = 0; i < ColumnCount; i++)
            {
                // Row 0 cells are expected to carry a DayOfWeek in Tag; the cast throws for any
                // other non-null Tag.
                Control c = this.GetControlFromPosition(i, 0);
                if ( c != null && c.Tag != null)
                {
                    if (((DayOfWeek)c.Tag) == DayOfWeek.Friday || ((DayOfWeek)c.Tag) == DayOfWeek.Sunday)
                    {
                        columnUIStyles[i].ShowGridLine = true;
                    }
                }
            }
            rowUIStyles[0].ShowGridLine = true;
            // With To left at 0, the line and the fill run from the end of column 0 to the right
            // edge.
            rowUIStyles[0].From = 1; // skip the first column, we don't need the grid line for the weekdays.
            rowUIStyles[0].BackColor = weekdayRowBackColor;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ResizeRowAndColumn();
        }

        private void ResizeRowAndColumn()
        {
            int columnGridLineCount = ColumnCount - 1;
            if (columnGridLineCount <= 0)
            {
                return;
            }
            // Example: Width 100 with 8 columns gives seven shares of 14 px, and column 0 takes
            // the 2 px left over, so the widths add up to Width exactly.
            int columnWidthEach = Width / columnGridLineCount;
            int remainder = Width - columnGridLineCount * columnWidthEach;
            for (int i = 0; i < ColumnCount; i++)
            {
                if (i == 0)
                {
                    ColumnStyles[i].SizeType = System.Windows.Forms.SizeType.Absolute;
                    ColumnStyles[i].Width = remainder;
                }
                else
                {
                    ColumnStyles[i].SizeType = System.Windows.Forms.SizeType.Absolute;
                    ColumnStyles[i].Width = columnWidthEach;
                }
            }

            int rowGridLineCount = RowCount - 1;
            if (rowGridLineCount <= 0)
            {
                return;
            }
            // Rows are split the same way, but the leftover goes to row 1: Height 90 with 7 rows
            // gives six rows of 15 px and row 1 of 0 px.
            int rowHeightEach = Height / rowGridLineCount;
            remainder = Height - rowGridLineCount * rowHeightEach;
            for (int i = 0; i < RowCount; i++)
            {
                if (i == 1)
                {
                    RowStyles[i].SizeType = System.Windows.Forms.SizeType.Absolute;
                    RowStyles[i].Height = remainder;
                }
                else
                {
                    RowStyles[i].SizeType = System.Windows.Forms.SizeType.Absolute;
                    RowStyles[i].Height = rowHeightEach;
                }
            }
        }
    }
}
