/*
 * Shows one month of the UI culture's calendar in a WinForms user control and reports what the
 * user picks through two events. The constructor runs the designer layout and collects the weekday
 * labels and the 42 day buttons from the grid panel in screen order. It then swaps a neutral UI
 * culture for a specific one, tags each label with its weekday, and fills the buttons for
 * currentDate's month. Day clicks, the year and month arrows and Today all move currentDate
 * through ModifyCurrentDate, which redraws the grid on a month change and otherwise only moves the
 * highlight. Each of them then passes the same date to ModifySelectedDate, which raises
 * SelectedDateChanged when the selection changes. Every size change resizes the outer panel at a
 * fixed 12:7 ratio, centers it and rescales the day-button margins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyreRex.Properties;

namespace SyreRex.DateTimePicker
{
    /// <summary>
    /// This shows one month of the UI culture's calendar as 42 day buttons under seven weekday
    /// labels, with year and month arrows and a Today button. It keeps a displayed date
    /// (currentDate), which is highlighted, apart from an optional selected date.
    /// </summary>
    public class DatePicker : UserControl
    {

        #region Event Management
        /// <summary>
        /// Carries one date to the handlers of both events. Every date passed here comes from a
        /// button tag, DateTime.Today or a calendar step from currentDate, so it has no time part.
        /// </summary>
        public class DatePickerEventArgs : EventArgs
        {
            /// <summary>
            /// Only the constructor sets this, so no handler can change the date that a later
            /// handler sees.
            /// </summary>
            public DateTime Date { get; private set; }
            public DatePickerEventArgs(DateTime date)
            {
                this.Date = date;
            }
        }

        /// <summary>
        /// Raised only from ModifySelectedDate, so day clicks, the arrow buttons and Today can
        /// raise it, but assigning SelectedDate never does.
        /// </summary>
        public event EventHandler<DatePickerEventArgs> SelectedDateChanged;

        /// <summary>
        /// Raised by a day click and by Today, after any SelectedDateChanged from the same click.
        /// The year and month arrows never raise it.
        /// </summary>
        public event EventHandler<DatePickerEventArgs> DateClick;

        /// <summary>
        /// Handlers get the sender passed here, and both callers in this class pass the picker
        /// itself, not the clicked button.
        /// </summary>
        protected void OnDateClick(object sender, DatePickerEventArgs e)
        {
            if (this.DateClick != null)
            {
                this.DateClick(sender, e);
            }
        }

        protected void OnSelectedDateChanged(object sender, DatePickerEventArgs e)
        {
            if (this.SelectedDateChanged != null)
            {
                this.SelectedDateChanged(sender, e);
            }
        }
        #endregion // Event Management

        #region Constants
        /// <summary>
        /// DefaultMinimumSize and the clamp in ResizeOuterPanel both use this value, so the outer
        /// panel is never narrower than 400 pixels, even when the control is.
        /// </summary>
        private const int minWidth = 400;
        /// <summary>
        /// This serves as the designer Category for every color property and as the control's Name
        /// in InitializeComponent.
        /// </summary>
        private const string appearance = "DatePicker";
        #endregion Constants

        #region Ivar
        /// <summary>
        /// This is width divided by height for tableLayoutPanelOuter, about 1.714. The designer
        /// size 515 × 300 is close to it.
        /// </summary>
        private double aspectRatio = (double)12 / (double)7;
        /// <summary>
        /// This is the displayed date: its year and month choose the grid, and the button whose Tag
        /// equals it gets the highlight color. It starts at today, so a new picker shows this month
        /// with today highlighted and nothing selected.
        /// </summary>
        private DateTime currentDate = DateTime.Today;
        /// <summary>
        /// PopulateControlLists fills this once, in week-row-by-column order, so SetupDayButtons
        /// can place day 1 at the weekday offset by index alone.
        /// </summary>
        private List<DatePickerButton> dayButtonList = new List<DatePickerButton>();
        /// <summary>
        /// Holds the seven labels in screen order. After SetupWeekdayLabels each Tag holds its
        /// DayOfWeek, which GetIndexOfWeekday reads.
        /// </summary>
        private List<DatePickerLabel> weekdayLabelList = new List<DatePickerLabel>();
        /// <summary>
        /// Used for every day button except the one whose Tag matches currentDate.
        /// </summary>
        private Color dayButtonBackColor = Color.LightSteelBlue;
        private Color dayButtonForeColor = Color.DarkBlue;
        private Color currentDayButtonBackColor = Color.CornflowerBlue;
        private Color yearMonthButtonBackColor = Color.LightSteelBlue;
        private Color yearMonthButtonForeColor = Color.Black;
        private Color weekdayRowBackColor = Color.LemonChiffon;
        /// <summary>
        /// Despite the name, this is applied to the weekday labels through WeekdayRowForeColor.
        /// </summary>
        private Color weekdayButtonForeColor = Color.Black;
        /// <summary>
        /// Null until Initializecontrol sets it; the refresh methods return early while it is null.
        /// </summary>
        private CultureInfo currentCulture;
        private Color backgroundColor = Color.Empty;
        /// <summary>
        /// Kept apart from currentDate: null means nothing is selected while the grid still shows a
        /// month.
        /// </summary>
        private DateTime? selectedDate = null;
        #endregion // ivar

        #region Properties
        /// <summary>
        /// No field backs this; the value lives in the outer panel, whose designer value matches
        /// the default.
        /// </summary>
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "SlateGray")]
        public Color BorderColor
        {
            get
            {
                return this.tableLayoutPanelOuter.BorderColor;
            }
            set
            {
                this.tableLayoutPanelOuter.BorderColor = value;
            }
        }
        /// <summary>
        /// This writes only tableLayoutPanelRight's grid lines. The outer panel's own GridLineColor
        /// from the designer is left as it is.
        /// </summary>
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "LightSlateGray")]
        public Color GridLineColor
        {
            get
            {
                return this.tableLayoutPanelRight.GridLineColor;
            }
            set
            {
                this.tableLayoutPanelRight.GridLineColor = value;
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "LightSteelBlue")]
        public Color DayButtonBackColor
        {
            get
            {
                return this.dayButtonBackColor;
            }
            set
            {
                this.dayButtonBackColor = value;
                // Only the back colors are refreshed; true selects back color and false selects
                // fore color.
                this.UpdateDayBackColorOverlay(true);
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "DarkBlue")]
        public Color DayButtonForeColor
        {
            get
            {
                return this.dayButtonForeColor;
            }
            set
            {
                this.dayButtonForeColor = value;
                this.UpdateDayBackColorOverlay(false);
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "CornflowerBlue")]
        public Color CurrentDayButtonBackColor
        {
            get
            {
                return this.currentDayButtonBackColor;
            }
            set
            {
                this.currentDayButtonBackColor = value;
                this.UpdateDayBackColorOverlay(true);
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "LightSteelBlue")]
        public Color YearMonthButtonBackColor
        {
            get
            {
                return this.yearMonthButtonBackColor;
            }
            set
            {
                this.yearMonthButtonBackColor = value;
                this.UpdateYearMonthBackColorOverlay(true);
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "Black")]
        public Color YearMonthButtonForeColor
        {
            get
            {
                return this.yearMonthButtonForeColor;
            }
            set
            {
                this.yearMonthButtonForeColor = value;
                this.UpdateYearMonthBackColorOverlay(false);
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "LemonChiffon")]
        public Color WeekdayRowBackColor
        {
            get
            {
                return this.weekdayRowBackColor;
            }
            set
            {
                this.weekdayRowBackColor = value;
                this.UpdateWeekdayRowBackColor();
            }
        }
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "Black")]
        public Color WeekdayRowForeColor
        {
            get
            {
                return this.weekdayButtonForeColor;
            }
            set
            {
                this.weekdayButtonForeColor = value;
                this.UpdateWeekdayRowForeColor();
            }
        }
        /// <summary>
        /// Assigning Color.Empty makes the outer panel take its back color from its parent again,
        /// as WinForms does for an unset BackColor.
        /// </summary>
        [Browsable(true),
        Category(appearance),
        DefaultValue(typeof(Color), "Empty")]
        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                this.backgroundColor = value;
                this.tableLayoutPanelOuter.BackColor = value;
            }
        }

        [Browsable(true),
        Category(appearance)]
        public DateTime? SelectedDate
        {
            get
            {
                return this.selectedDate;
            }
            set
            {
                // DateTime.MinValue clears the selection, as null does.
                if (value != null && value == DateTime.MinValue)
                {
                    value = null;
                    
                }
                // The time part is dropped so the selection matches the midnight dates held in the
                // button tags. This setter does not raise SelectedDateChanged.
                this.selectedDate = value == null ? value : value.Value.Date;
                // A null selection shows today's month.
                this.ModifyCurrentDate(selectedDate.GetValueOrDefault(DateTime.Today));
            }
        }
        #endregion // properties

        #region DefaultMinimumSize override
        protected override Size DefaultMinimumSize
        {
            get
            {
                // 400 / (12 / 7) = 233.33, so the default minimum size is 400 × 233.
                return new Size(DatePicker.minWidth, (int)((double)DatePicker.minWidth / aspectRatio));
            }
        }
        #endregion // DefaultMinimumSize

        #region Constructors
        /// <summary>
        /// InitializeComponent must run first, because Initializecontrol finds the labels and day
        /// buttons by the grid cells the designer code puts them in.
        /// </summary>
        public DatePicker()
        {
            InitializeComponent();
            this.Initializecontrol();
            // The control itself never takes focus; clicks go to its child buttons.
            this.SetStyle(ControlStyles.Selectable, false); //can't focus
        }
        #endregion // Constructors

        #region Overrides
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // At design time the panel is laid out when the control is created. At run time
            // LayoutControl runs from OnSizeChanged.
            if (this.DesignMode)
            {
                this.LayoutControl();
            }
        }

        /// <summary>
        /// Runs on every size change, so the outer panel is re-centered and the margins recomputed
        /// each time.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.LayoutControl();
        }
        #endregion // Overrides

        #region Private members
        /// <summary>
        /// Runs once, from the constructor. The color passes come before the culture is set because
        /// they don't need it. The labels and the grid read currentCulture and return early without
        /// it.
        /// </summary>
        private void Initializecontrol()
        {
            //Since the tlp columns only contain days we want them in an array for easier use
            this.PopulateControlLists();

            //Not possible to set the app dialogues needed for arrows so lets do it in code
            this.buttonYearDown.ArrowDirection = ArrowDirection.Left;
            // The designer sets all four arrow buttons to Left; these lines give the up buttons
            // their Right arrows.
            this.buttonYearUp.ArrowDirection = ArrowDirection.Right;
            this.buttonMonthDown.ArrowDirection = ArrowDirection.Left;
            this.buttonMonthUp.ArrowDirection = ArrowDirection.Right;

            //Get user colors for the backgrounds of year, month, day and weekday-rows
            this.UpdateWeekdayRowBackColor();
            this.UpdateWeekdayRowForeColor();
            // Back and fore colors take separate calls because one flag chooses which of the two
            // each call sets.
            this.UpdateYearMonthBackColorOverlay(true);
            this.UpdateYearMonthBackColorOverlay(false);
            this.UpdateDayBackColorOverlay(true);
            this.UpdateDayBackColorOverlay(false);

            // Get Current Culture
            this.currentCulture = CultureInfo.CurrentUICulture;
            // A neutral culture is replaced by a specific one so the calendar and first day of the
            // week come from a specific culture. If that fails, the invariant culture is used.
            if (this.currentCulture.IsNeutralCulture)
            {
                Trace.WriteLine(string.Format("CurrentCulture ({0}) is a neutral culture, we'll create a specific culture.", this.currentCulture.Name));
                try
                {
                    this.currentCulture = CultureInfo.CreateSpecificCulture(this.currentCulture.Name);
                }
                catch (ArgumentException)
                {
                    Trace.WriteLine(string.Format("Can't create specific culture for ({0}), use invariant culture instead.", this.currentCulture.Name));
                    this.currentCulture = CultureInfo.InvariantCulture;
                }
            }

            // This must run before RefreshYearMonthDays. GetIndexOfWeekday reads the DayOfWeek
            // stored in each label's Tag, and without it every month would start in the first
            // column.
            this.SetupWeekdayLabels();

            // At construction currentDate is today, so this shows today's month.
            this.RefreshYearMonthDays();
        }

        /// <summary>
        /// The lists are only appended to and never cleared, so the index order holds only if this
        /// runs once, as Initializecontrol does.
        /// </summary>
        private void PopulateControlLists()
        {
            if (this.weekdayLabelList == null || this.dayButtonList == null)
                return;

            DatePickerLabel label;
            // Column 0 is the 4-pixel spacer with no control, so the labels are listed in screen
            // order from column 1 to 7.
            for (int i = 0; i < this.tableLayoutPanelRight.ColumnCount; i++)
            {
                // GetControlFromPosition gives null for the empty spacer cell, and the as-cast
                // gives null for any other type, so only labels are kept.
                label = this.tableLayoutPanelRight.GetControlFromPosition(i, 0) as DatePickerLabel;
                if (label != null)
                {
                    this.weekdayLabelList.Add(label);
                }
            }
            DatePickerButton button;
            // Row 0 holds the weekday labels and row 1 is the 2-pixel separator with no controls,
            // so day buttons come from rows 2 to 7. They are collected row by row, left to right,
            // which gives 42 buttons where index = week * 7 + column. SetupDayButtons relies on
            // this order.
            for (int i = 1; i < this.tableLayoutPanelRight.RowCount; i++)
            {
                for (int j = 0; j < this.tableLayoutPanelRight.ColumnCount; j++)
                {
                    // Row 1 and column 0 yield null and are skipped. Example: column 1, row 2
                    // becomes index 0, and column 7, row 7 becomes index 41.
                    button = this.tableLayoutPanelRight.GetControlFromPosition(j, i) as DatePickerButton;
                    if (button != null)
                    {
                        this.dayButtonList.Add(button);
                    }
                }
            }
        }

        private void SetupWeekdayLabels()
        {
            if (this.weekdayLabelList == null || this.weekdayLabelList.Count == 0)
                return;
            if (this.currentCulture == null || this.currentCulture.DateTimeFormat == null)
                return; 

            // The loop steps forward seven times from this day, so the seven labels cover each
            // weekday once.
            DayOfWeek firstDayOfWeek = this.currentCulture.DateTimeFormat.FirstDayOfWeek;

            foreach (Control control in this.weekdayLabelList)
            {
                control.Text = this.currentCulture.DateTimeFormat.GetAbbreviatedDayName(firstDayOfWeek);
                // The Tag is what GetIndexOfWeekday matches against, so the label text is for
                // display only.
                control.Tag = firstDayOfWeek;
                // DayOfWeek runs from Sunday (0) to Saturday (6), so the step wraps from Saturday
                // back to Sunday. Example: a culture whose week starts on Monday gives the columns
                // Mon … Sat, Sun.
                firstDayOfWeek = firstDayOfWeek == DayOfWeek.Saturday ? DayOfWeek.Sunday : firstDayOfWeek + 1;
            }
        }

        /// <summary>
        /// Both headings use the culture's DateTimeFormat, whose calendar is the one
        /// SetupDayButtons reads, so the headings and the grid show the same month.
        /// </summary>
        private void RefreshYearMonthDays()
        {
            if (this.currentCulture == null || this.currentCulture.DateTimeFormat == null)
                return; 

            this.labelYear.Text = this.currentDate.ToString("yyyy", this.currentCulture.DateTimeFormat);
            this.labelMonth.Text = this.currentDate.ToString("MMMM", this.currentCulture.DateTimeFormat);
            this.SetupDayButtons();
        }

        /// <summary>
        /// Each pass sets Text, Tag and Visible together, so no button keeps a date or label from
        /// the month shown before.
        /// </summary>
        private void SetupDayButtons()
        {
            // check to see if we have any work to do
            if (this.dayButtonList == null || this.dayButtonList.Count == 0)
                return;
            if (this.currentCulture == null || this.currentCulture.DateTimeFormat == null)
                return; 

            Calendar calendar = this.currentCulture.DateTimeFormat.Calendar;
            // Year and month come from the culture's calendar, not DateTime.Year and Month, so for
            // a non-Gregorian calendar the grid follows that calendar's month boundaries.
            int year = calendar.GetYear(this.currentDate);
            int month = calendar.GetMonth(this.currentDate);

            // calculate the first date of the month
            var firstDayOfMonth = new DateTime(year, month, 1, calendar);

            DayOfWeek weekdayOfFirstDayOfMonth = calendar.GetDayOfWeek(firstDayOfMonth);

            // get the offset to the first day of the month.
            int firstDayOffset = this.GetIndexOfWeekday(weekdayOfFirstDayOfMonth);
            int dayOffset;
            // Example: with a Sunday-first row, a month starting on a Wednesday gets offset 3, so
            // buttons 0 to 2 are hidden.
            for (dayOffset = 0; dayOffset < firstDayOffset; dayOffset++)
            {
                this.dayButtonList[dayOffset].Text = "";
                this.dayButtonList[dayOffset].Tag = null;
                this.dayButtonList[dayOffset].Visible = false;
            }

            // Example: a 28-day month at offset 0 fills indexes 0 to 27, and the last pass hides
            // 28 to 41.
            int daysInMonth = calendar.GetDaysInMonth(year, month);
            // There are 42 buttons. A 31-day month whose first day is in the last column (offset
            // 6) fills indexes 6 to 36.
            for (int i = 0; i < daysInMonth; ++i)
            {
                // A lone "d" is the short-date standard pattern. The "%" prefix makes it the
                // custom day-of-month specifier.
                this.dayButtonList[firstDayOffset + i].Text = firstDayOfMonth.ToString("%d", this.currentCulture.DateTimeFormat); 
                // The Tag holds that day's date at midnight. A null Tag marks an empty cell, which
                // buttonDay_Click ignores and the highlight pass treats as not current.
                this.dayButtonList[firstDayOffset + i].Tag = firstDayOfMonth; 
                this.dayButtonList[firstDayOffset + i].Visible = true;
                // Stepping with the same calendar keeps the loop date in line with that calendar's
                // day count.
                firstDayOfMonth = calendar.AddDays(firstDayOfMonth, 1);
            }

            // clear the rest of the buttons
            for (int i = firstDayOffset + daysInMonth; i < this.dayButtonList.Count; ++i)
            {
                this.dayButtonList[i].Text = "";
                this.dayButtonList[i].Tag = null;
                this.dayButtonList[i].Visible = false;
            }

            // Button tags have changed, so the current-day highlight is applied again.
            this.UpdateDayBackColorOverlay(true);
        }

        /// <summary>
        /// This returns 0 when no label carries the weekday, so the month then starts in the first
        /// column.
        /// </summary>
        private int GetIndexOfWeekday( DayOfWeek dayOfWeek)
        {
            // get the index of this weekday
            if (this.weekdayLabelList == null || this.weekdayLabelList.Count == 0)
                return 0;
            // This compares Tags only, so the result depends on SetupWeekdayLabels having run.
            // Example: with a Monday-first row, Sunday returns 6.
            for (int i = 0; i < this.weekdayLabelList.Count; i++)
            {
                if ((this.weekdayLabelList[i].Tag != null) && (dayOfWeek == (DayOfWeek)this.weekdayLabelList[i].Tag))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Used by the four arrow handlers. Example for the Gregorian calendar: Year up from 29
        /// February of a leap year lands on 28 February, because AddYears stays in the target
        /// month. The grid then redraws for the new year, and that day becomes the selection.
        /// </summary>
        private void AddYearMonthToCurrentDate(int yearOffset, int monthOffset)
        {
            if (this.currentCulture == null || this.currentCulture.DateTimeFormat == null)
                return;
            var calendar = this.currentCulture.DateTimeFormat.Calendar;
            var newDate = this.currentDate;
            if (yearOffset != 0)
            {
                // Each offset is applied to currentDate on its own, and the month result replaces
                // the year result. The click handlers pass only one nonzero offset.
                // Calendar.AddMonths and AddYears keep the day within the target month, so Jan 31
                // plus one month becomes the last day of February.
                newDate = calendar.AddYears(this.currentDate, yearOffset);
            }
            if (monthOffset != 0)
            {
                newDate = calendar.AddMonths(this.currentDate, monthOffset);
            }
            this.ModifyCurrentDate(newDate);
            // Stepping the year or month also moves the selection and can raise
            // SelectedDateChanged.
            this.ModifySelectedDate(newDate);
        }

        /// <summary>
        /// Called from the SelectedDate setter, the arrows, day clicks and Today. It picks the
        /// smallest redraw needed: nothing for the same date, a full refresh for another month, and
        /// a highlight pass otherwise.
        /// </summary>
        private void ModifyCurrentDate(DateTime newDate)
        {
            DateTime oldDate = this.currentDate;
            // currentDate is stored before the culture checks, so it updates even when no redraw
            // is possible.
            this.currentDate = newDate;
            if (this.currentCulture == null || this.currentCulture.DateTimeFormat == null)
                return;
            var calendar = this.currentCulture.DateTimeFormat.Calendar;
            if (calendar == null)
                return;

            if (this.currentDate != oldDate)
            {
                // Labels and buttons are rebuilt only when the year or month changes in the
                // culture's calendar. A move within the same month only moves the highlight.
                if (calendar.GetYear(oldDate) != calendar.GetYear(this.currentDate) ||
                    calendar.GetMonth(oldDate) != calendar.GetMonth(this.currentDate))
                {
                    // RefreshYearMonthDays ends in a highlight pass, so returning here keeps it
                    // from running twice.
                    this.RefreshYearMonthDays();
                    return;
                }
                this.UpdateDayBackColorOverlay(true);
            }
        }

        /// <summary>
        /// The date is stored as given. Unlike the SelectedDate setter, this does not strip the
        /// time, and each caller passes a date with no time part.
        /// </summary>
        private void ModifySelectedDate(DateTime newDate)
        {
            // This compares the new date with the stored selection.
            // The event fires only when the selection was null or differs.
            if (this.selectedDate == null || newDate != this.selectedDate.GetValueOrDefault())
            {
                this.selectedDate = newDate;
                this.OnSelectedDateChanged(this, new DatePickerEventArgs(newDate));
            }
        }

        /// <summary>
        /// ResizeOuterPanel must come first, because the margins are derived from the outer panel's
        /// new height.
        /// </summary>
        private void LayoutControl()
        {
            this.ResizeOuterPanel();
            this.SetDayButtonMargins();
        }

        private void ResizeOuterPanel()
        {
            // The client area is read once; the outer panel is then sized inside it and centered.
            var displayRect = this.DisplayRectangle;

            // establish new width and height of tlpOuter
            int w;
            // If the area is wider than the ratio, height limits the width; otherwise the full
            // width is used. Example: 600 × 300 gives 2.0 ≥ 1.714, so w = 300 * 12 / 7 = 514 and h
            // = 514 * 7 / 12 = 299.
            if ((double)displayRect.Width / (double)displayRect.Height >= aspectRatio)
            {
                w = (int)((double)displayRect.Height * aspectRatio);
            }
            else
            {
                w = displayRect.Width;
            }

            // clamp with minimum
            if (w < DatePicker.minWidth)
            {
                // A zero height makes the ratio infinite, so w comes out 0 above. Zero by zero
                // gives NaN, which fails the comparison and leaves w at 0. Both cases end at 400 ×
                // 233.
                w = DatePicker.minWidth;
            }
            // Height follows from the clamped width, so the panel keeps the 12:7 ratio even when
            // it is larger than the control.
            int h = (int)((double)w / aspectRatio);
            this.tableLayoutPanelOuter.Width = w;
            this.tableLayoutPanelOuter.Height = h;

            // position tlpOuter
            this.tableLayoutPanelOuter.Left = Math.Max(0, (displayRect.Width - this.tableLayoutPanelOuter.Width) / 2) + this.DisplayRectangle.Left;
            // Math.Max stops Left and Top from going negative. With a 300-wide control and the 400
            // minimum, Left is 0 and the panel runs 100 pixels past the right edge. Example: 600 ×
            // 300 gives Left = (600 - 514) / 2 = 43.
            this.tableLayoutPanelOuter.Top = Math.Max(0, (displayRect.Height - this.tableLayoutPanelOuter.Height) / 2) + this.DisplayRectangle.Top;
        }

        private void SetDayButtonMargins()
        {
            // Height / 7 is integer division done before the conversion to float. Example: height
            // 299 gives 42, not 42.71.
            float rowHeight = this.tableLayoutPanelOuter.Height / 7;

            // Adding 0.5 rounds to the nearest pixel. Example: row 42 gives horizontal (int)(5.25
            // + 0.5) = 5 and vertical (int)(3.5 + 0.5) = 4.
            int horzMargin = (int)(rowHeight / 8 + 0.5);
            int vertMargin = (int)(rowHeight / 12 + 0.5);
            var hmHalf = horzMargin / 2;
            var hmRemainder = horzMargin - hmHalf;
            var vmHalf = vertMargin / 2;
            var vmRemainder = vertMargin - vmHalf;

            // Only DatePickerButtons get new margins; the weekday labels keep their designer
            // margin of 0, 0, 0, 2.
            foreach (Control control in this.tableLayoutPanelRight.Controls)
            {
                if (control is DatePickerButton)
                {
                    // The odd pixel goes to the right edge and to the top edge. Example: 5 and 4
                    // give Padding(2, 2, 3, 2).
                    control.Margin = new Padding(hmHalf, vmRemainder, hmRemainder, vmHalf);
                    control.Padding = new Padding(0);
                }
            }
        }

        /// <summary>
        /// This walks the grid panel's controls rather than dayButtonList. Hidden empty cells have
        /// a null Tag and get the plain back color. The Today button sits in another panel and is
        /// not reached, so it keeps its designer Gainsboro.
        /// </summary>
        private void UpdateDayBackColorOverlay(Boolean backColor)
        {
            foreach (Control control in this.tableLayoutPanelRight.Controls)
            {
                if (!(control is DatePickerButton))
                    continue;
                if (backColor)
                {
                    // This is exact DateTime equality. Tags are midnight dates, and every caller
                    // of ModifyCurrentDate passes a date with no time part, so a match means the
                    // same day.
                    if (control.Tag != null && (DateTime)control.Tag == this.currentDate)
                    {
                        ((DatePickerButton)control).BackColor = this.currentDayButtonBackColor;
                    }
                    else
                    {
                        ((DatePickerButton)control).BackColor = this.dayButtonBackColor;
                    }
                }
                else
                {
                    // Fore color needs no date check: every day button gets the same one, hidden
                    // cells included.
                    control.ForeColor = this.dayButtonForeColor;
                }
            }
        }

        /// <summary>
        /// Only the four arrow buttons are colored; the year and month labels and the Today button
        /// keep their own colors.
        /// </summary>
        private void UpdateYearMonthBackColorOverlay(Boolean backColor)
        {
            if (backColor)
            {
                this.buttonYearDown.BackColor = this.yearMonthButtonBackColor;
                this.buttonYearUp.BackColor = this.yearMonthButtonBackColor;
                this.buttonMonthDown.BackColor = this.yearMonthButtonBackColor;
                this.buttonMonthUp.BackColor = this.yearMonthButtonBackColor;
            }
            else
            {

                this.buttonYearDown.ForeColor = this.yearMonthButtonForeColor;
                this.buttonYearUp.ForeColor = this.yearMonthButtonForeColor;
                this.buttonMonthDown.ForeColor = this.yearMonthButtonForeColor;
                this.buttonMonthUp.ForeColor = this.yearMonthButtonForeColor;
            }
        }

        /// <summary>
        /// The color goes to the grid panel rather than to the labels, whose designer BackColor is
        /// Transparent.
        /// </summary>
        private void UpdateWeekdayRowBackColor()
        {
            this.tableLayoutPanelRight.SetWeekdayRowBackColor(this.weekdayRowBackColor);
        }

        private void UpdateWeekdayRowForeColor()
        {
            if (this.weekdayLabelList == null || this.weekdayLabelList.Count == 0)
                return;

            foreach (Control control in this.weekdayLabelList)
            {
                // This reads WeekdayRowForeColor, which returns weekdayButtonForeColor.
                control.ForeColor = this.WeekdayRowForeColor;
            }
        }
        #endregion // private members

        #region Event processing
        /// <summary>
        /// ModifyCurrentDate runs first, so the highlight has already moved when
        /// SelectedDateChanged handlers run. Clicking the day that is already selected raises only
        /// DateClick.
        /// </summary>
        private void buttonDay_Click(Object sender, EventArgs e)
        {
            if (sender is DatePickerButton && ((DatePickerButton)sender).Tag != null)
            {
                this.ModifyCurrentDate((DateTime)((Control)sender).Tag);
                this.ModifySelectedDate((DateTime)((Control)sender).Tag);
                // This is raised after any SelectedDateChanged, with currentDate, which equals the
                // clicked date.
                this.OnDateClick(this, new DatePickerEventArgs(this.currentDate));
            }
        }

        /// <summary>
        /// Each arrow handler passes one nonzero offset, so only one calendar step runs in
        /// AddYearMonthToCurrentDate.
        /// </summary>
        private void buttonYearDown_Click(Object sender, EventArgs e)
        {
            this.AddYearMonthToCurrentDate(-1, 0);
        }
        private void buttonYearUp_Click(Object sender, EventArgs e)
        {
            this.AddYearMonthToCurrentDate(1, 0);
        }
        private void buttonMonthDown_Click(Object sender, EventArgs e)
        {
            this.AddYearMonthToCurrentDate(0, -1);
        }
        private void buttonMonthUp_Click(Object sender, EventArgs e)
        {
            this.AddYearMonthToCurrentDate(0, 1);
        }
        /// <summary>
        /// From another month, this redraws the grid for today's month. If today is already
        /// selected, SelectedDateChanged is not raised.
        /// </summary>
        private void buttonToday_Click(Object sender, EventArgs e)
        {
            var todaysDate = DateTime.Today;
            this.ModifyCurrentDate(todaysDate);
            this.ModifySelectedDate(todaysDate);
            // DateClick is raised even when today is already selected. SelectedDateChanged fires
            // only if the selection changes.
            this.OnDateClick(this, new DatePickerEventArgs(this.currentDate));
        }
        #endregion // Event processing
        #region Generated code processing
        #region Dispose Processing
        /// <summary>
        /// Disposes the designer container when disposing is true; the base Control.Dispose
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelOuter = new SyreRex.DateTimePicker.TableLayoutPanelOuter();
            this.tableLayoutPanelRight = new SyreRex.DateTimePicker.TableLayoutPanelRight();
            this.button67 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button63 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button61 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button57 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button56 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button55 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button54 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button53 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button52 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button51 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button47 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button46 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button45 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button44 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button43 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button42 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button41 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button37 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button36 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button35 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button34 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button33 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button32 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button31 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button27 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button26 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button25 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button24 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button23 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button22 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button21 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button17 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button16 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button15 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button14 = new SyreRex.DateTimePicker.DatePickerButton();
            this.labelSat = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelFri = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelThu = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelWed = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelTue = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelMon = new SyreRex.DateTimePicker.DatePickerLabel();
            this.labelSun = new SyreRex.DateTimePicker.DatePickerLabel();
            this.button62 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button64 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button65 = new SyreRex.DateTimePicker.DatePickerButton();
            this.button66 = new SyreRex.DateTimePicker.DatePickerButton();
            this.tableLayoutPanelLeft = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelYear = new System.Windows.Forms.TableLayoutPanel();
            this.buttonYearDown = new SyreRex.DateTimePicker.DatePickerButtonYearMonth();
            this.buttonYearUp = new SyreRex.DateTimePicker.DatePickerButtonYearMonth();
            this.labelYear = new SyreRex.DateTimePicker.DatePickerLabelYearMonth();
            this.tableLayoutPanelMonth = new System.Windows.Forms.TableLayoutPanel();
            this.buttonMonthUp = new SyreRex.DateTimePicker.DatePickerButtonYearMonth();
            this.labelMonth = new SyreRex.DateTimePicker.DatePickerLabelYearMonth();
            this.buttonMonthDown = new SyreRex.DateTimePicker.DatePickerButtonYearMonth();
            this.tableLayoutPanelAuxButtons = new System.Windows.Forms.TableLayoutPanel();
            this.buttonToday = new SyreRex.DateTimePicker.DatePickerButton();
            SyreRex.DateTimePicker.DatePickerButton button13 = new SyreRex.DateTimePicker.DatePickerButton();
            SyreRex.DateTimePicker.DatePickerButton button12 = new SyreRex.DateTimePicker.DatePickerButton();
            SyreRex.DateTimePicker.DatePickerButton button11 = new SyreRex.DateTimePicker.DatePickerButton();
            this.tableLayoutPanelOuter.SuspendLayout();
            this.tableLayoutPanelRight.SuspendLayout();
            this.tableLayoutPanelLeft.SuspendLayout();
            this.tableLayoutPanelYear.SuspendLayout();
            this.tableLayoutPanelMonth.SuspendLayout();
            this.tableLayoutPanelAuxButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.BorderColor = System.Drawing.Color.SlateGray;
            this.tableLayoutPanelOuter.ColumnCount = 2;
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 75F));
            this.tableLayoutPanelOuter.Controls.Add(this.tableLayoutPanelRight, 1, 0);
            this.tableLayoutPanelOuter.Controls.Add(this.tableLayoutPanelLeft, 0, 0);
            this.tableLayoutPanelOuter.GridLineColor = System.Drawing.Color.LightSlateGray;
            this.tableLayoutPanelOuter.Location = new System.Drawing.Point(3, 2);
            this.tableLayoutPanelOuter.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            this.tableLayoutPanelOuter.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tableLayoutPanelOuter.RowCount = 1;
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.Size = new System.Drawing.Size(515, 300);
            this.tableLayoutPanelOuter.TabIndex = 1;
            // 
            // tableLayoutPanelRight
            // 
            this.tableLayoutPanelRight.BorderColor = System.Drawing.Color.SlateGray;
            this.tableLayoutPanelRight.ColumnCount = 8;
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanelRight.Controls.Add(this.button67, 7, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button63, 3, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button61, 1, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button57, 7, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button56, 6, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button55, 5, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button54, 4, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button53, 3, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button52, 2, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button51, 1, 6);
            this.tableLayoutPanelRight.Controls.Add(this.button47, 7, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button46, 6, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button45, 5, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button44, 4, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button43, 3, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button42, 2, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button41, 1, 5);
            this.tableLayoutPanelRight.Controls.Add(this.button37, 7, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button36, 6, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button35, 5, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button34, 4, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button33, 3, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button32, 2, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button31, 1, 4);
            this.tableLayoutPanelRight.Controls.Add(this.button27, 7, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button26, 6, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button25, 5, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button24, 4, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button23, 3, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button22, 2, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button21, 1, 3);
            this.tableLayoutPanelRight.Controls.Add(this.button17, 7, 2);
            this.tableLayoutPanelRight.Controls.Add(this.button16, 6, 2);
            this.tableLayoutPanelRight.Controls.Add(this.button15, 5, 2);
            this.tableLayoutPanelRight.Controls.Add(this.button14, 4, 2);
            this.tableLayoutPanelRight.Controls.Add(button13, 3, 2);
            this.tableLayoutPanelRight.Controls.Add(button12, 2, 2);
            this.tableLayoutPanelRight.Controls.Add(button11, 1, 2);
            this.tableLayoutPanelRight.Controls.Add(this.labelSat, 7, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelFri, 6, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelThu, 5, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelWed, 4, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelTue, 3, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelMon, 2, 0);
            this.tableLayoutPanelRight.Controls.Add(this.labelSun, 1, 0);
            this.tableLayoutPanelRight.Controls.Add(this.button62, 2, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button64, 4, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button65, 5, 7);
            this.tableLayoutPanelRight.Controls.Add(this.button66, 6, 7);
            this.tableLayoutPanelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelRight.GridLineColor = System.Drawing.Color.LightSlateGray;
            this.tableLayoutPanelRight.Location = new System.Drawing.Point(130, 2);
            this.tableLayoutPanelRight.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelRight.Name = "tableLayoutPanelRight";
            this.tableLayoutPanelRight.RowCount = 8;
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanelRight.Size = new System.Drawing.Size(382, 296);
            this.tableLayoutPanelRight.TabIndex = 0;
            // 
            // button67
            // 
            this.button67.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button67.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button67.Image = null;
            this.button67.Location = new System.Drawing.Point(331, 256);
            this.button67.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button67.Name = "button67";
            this.button67.Size = new System.Drawing.Size(48, 38);
            this.button67.TabIndex = 3;
            this.button67.Text = "67";
            this.button67.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button67.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button63
            // 
            this.button63.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button63.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button63.Image = null;
            this.button63.Location = new System.Drawing.Point(115, 256);
            this.button63.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button63.Name = "button63";
            this.button63.Size = new System.Drawing.Size(48, 38);
            this.button63.TabIndex = 3;
            this.button63.Text = "63";
            this.button63.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button63.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button61
            // 
            this.button61.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button61.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button61.Image = null;
            this.button61.Location = new System.Drawing.Point(7, 256);
            this.button61.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button61.Name = "button61";
            this.button61.Size = new System.Drawing.Size(48, 38);
            this.button61.TabIndex = 2;
            this.button61.Text = "61";
            this.button61.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button61.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button57
            // 
            this.button57.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button57.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button57.Image = null;
            this.button57.Location = new System.Drawing.Point(331, 214);
            this.button57.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button57.Name = "button57";
            this.button57.Size = new System.Drawing.Size(48, 38);
            this.button57.TabIndex = 49;
            this.button57.Text = "57";
            this.button57.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button57.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button56
            // 
            this.button56.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button56.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button56.Image = null;
            this.button56.Location = new System.Drawing.Point(277, 214);
            this.button56.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button56.Name = "button56";
            this.button56.Size = new System.Drawing.Size(48, 38);
            this.button56.TabIndex = 48;
            this.button56.Text = "56";
            this.button56.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button56.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button55
            // 
            this.button55.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button55.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button55.Image = null;
            this.button55.Location = new System.Drawing.Point(223, 214);
            this.button55.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button55.Name = "button55";
            this.button55.Size = new System.Drawing.Size(48, 38);
            this.button55.TabIndex = 47;
            this.button55.Text = "55";
            this.button55.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button55.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button54
            // 
            this.button54.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button54.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button54.Image = null;
            this.button54.Location = new System.Drawing.Point(169, 214);
            this.button54.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button54.Name = "button54";
            this.button54.Size = new System.Drawing.Size(48, 38);
            this.button54.TabIndex = 46;
            this.button54.Text = "54";
            this.button54.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button54.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button53
            // 
            this.button53.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button53.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button53.Image = null;
            this.button53.Location = new System.Drawing.Point(115, 214);
            this.button53.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button53.Name = "button53";
            this.button53.Size = new System.Drawing.Size(48, 38);
            this.button53.TabIndex = 45;
            this.button53.Text = "53";
            this.button53.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button53.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button52
            // 
            this.button52.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button52.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button52.Image = null;
            this.button52.Location = new System.Drawing.Point(61, 214);
            this.button52.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button52.Name = "button52";
            this.button52.Size = new System.Drawing.Size(48, 38);
            this.button52.TabIndex = 44;
            this.button52.Text = "52";
            this.button52.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button52.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button51
            // 
            this.button51.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button51.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button51.Image = null;
            this.button51.Location = new System.Drawing.Point(7, 214);
            this.button51.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button51.Name = "button51";
            this.button51.Size = new System.Drawing.Size(48, 38);
            this.button51.TabIndex = 43;
            this.button51.Text = "51";
            this.button51.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button51.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button47
            // 
            this.button47.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button47.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button47.Image = null;
            this.button47.Location = new System.Drawing.Point(331, 172);
            this.button47.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button47.Name = "button47";
            this.button47.Size = new System.Drawing.Size(48, 38);
            this.button47.TabIndex = 41;
            this.button47.Text = "47";
            this.button47.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button47.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button46
            // 
            this.button46.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button46.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button46.Image = null;
            this.button46.Location = new System.Drawing.Point(277, 172);
            this.button46.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button46.Name = "button46";
            this.button46.Size = new System.Drawing.Size(48, 38);
            this.button46.TabIndex = 40;
            this.button46.Text = "46";
            this.button46.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button46.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button45
            // 
            this.button45.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button45.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button45.Image = null;
            this.button45.Location = new System.Drawing.Point(223, 172);
            this.button45.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button45.Name = "button45";
            this.button45.Size = new System.Drawing.Size(48, 38);
            this.button45.TabIndex = 39;
            this.button45.Text = "45";
            this.button45.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button45.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button44
            // 
            this.button44.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button44.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button44.Image = null;
            this.button44.Location = new System.Drawing.Point(169, 172);
            this.button44.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button44.Name = "button44";
            this.button44.Size = new System.Drawing.Size(48, 38);
            this.button44.TabIndex = 38;
            this.button44.Text = "44";
            this.button44.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button44.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button43
            // 
            this.button43.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button43.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button43.Image = null;
            this.button43.Location = new System.Drawing.Point(115, 172);
            this.button43.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button43.Name = "button43";
            this.button43.Size = new System.Drawing.Size(48, 38);
            this.button43.TabIndex = 37;
            this.button43.Text = "43";
            this.button43.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button43.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button42
            // 
            this.button42.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button42.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button42.Image = null;
            this.button42.Location = new System.Drawing.Point(61, 172);
            this.button42.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button42.Name = "button42";
            this.button42.Size = new System.Drawing.Size(48, 38);
            this.button42.TabIndex = 36;
            this.button42.Text = "42";
            this.button42.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button42.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button41
            // 
            this.button41.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button41.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button41.Image = null;
            this.button41.Location = new System.Drawing.Point(7, 172);
            this.button41.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button41.Name = "button41";
            this.button41.Size = new System.Drawing.Size(48, 38);
            this.button41.TabIndex = 35;
            this.button41.Text = "41";
            this.button41.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button41.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button37
            // 
            this.button37.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button37.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button37.Image = null;
            this.button37.Location = new System.Drawing.Point(331, 130);
            this.button37.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button37.Name = "button37";
            this.button37.Size = new System.Drawing.Size(48, 38);
            this.button37.TabIndex = 33;
            this.button37.Text = "37";
            this.button37.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button37.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button36
            // 
            this.button36.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button36.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button36.Image = null;
            this.button36.Location = new System.Drawing.Point(277, 130);
            this.button36.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button36.Name = "button36";
            this.button36.Size = new System.Drawing.Size(48, 38);
            this.button36.TabIndex = 32;
            this.button36.Text = "36";
            this.button36.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button36.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button35
            // 
            this.button35.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button35.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button35.Image = null;
            this.button35.Location = new System.Drawing.Point(223, 130);
            this.button35.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button35.Name = "button35";
            this.button35.Size = new System.Drawing.Size(48, 38);
            this.button35.TabIndex = 31;
            this.button35.Text = "35";
            this.button35.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button35.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button34
            // 
            this.button34.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button34.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button34.Image = null;
            this.button34.Location = new System.Drawing.Point(169, 130);
            this.button34.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button34.Name = "button34";
            this.button34.Size = new System.Drawing.Size(48, 38);
            this.button34.TabIndex = 30;
            this.button34.Text = "34";
            this.button34.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button34.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button33
            // 
            this.button33.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button33.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button33.Image = null;
            this.button33.Location = new System.Drawing.Point(115, 130);
            this.button33.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button33.Name = "button33";
            this.button33.Size = new System.Drawing.Size(48, 38);
            this.button33.TabIndex = 29;
            this.button33.Text = "33";
            this.button33.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button33.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button32
            // 
            this.button32.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button32.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button32.Image = null;
            this.button32.Location = new System.Drawing.Point(61, 130);
            this.button32.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button32.Name = "button32";
            this.button32.Size = new System.Drawing.Size(48, 38);
            this.button32.TabIndex = 28;
            this.button32.Text = "32";
            this.button32.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button32.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button31
            // 
            this.button31.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button31.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button31.Image = null;
            this.button31.Location = new System.Drawing.Point(7, 130);
            this.button31.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button31.Name = "button31";
            this.button31.Size = new System.Drawing.Size(48, 38);
            this.button31.TabIndex = 24;
            this.button31.Text = "31";
            this.button31.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button31.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button27
            // 
            this.button27.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button27.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button27.Image = null;
            this.button27.Location = new System.Drawing.Point(331, 88);
            this.button27.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button27.Name = "button27";
            this.button27.Size = new System.Drawing.Size(48, 38);
            this.button27.TabIndex = 22;
            this.button27.Text = "27";
            this.button27.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button27.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button26
            // 
            this.button26.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button26.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button26.Image = null;
            this.button26.Location = new System.Drawing.Point(277, 88);
            this.button26.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button26.Name = "button26";
            this.button26.Size = new System.Drawing.Size(48, 38);
            this.button26.TabIndex = 21;
            this.button26.Text = "26";
            this.button26.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button26.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button25
            // 
            this.button25.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button25.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button25.Image = null;
            this.button25.Location = new System.Drawing.Point(223, 88);
            this.button25.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button25.Name = "button25";
            this.button25.Size = new System.Drawing.Size(48, 38);
            this.button25.TabIndex = 20;
            this.button25.Text = "25";
            this.button25.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button25.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button24
            // 
            this.button24.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button24.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button24.Image = null;
            this.button24.Location = new System.Drawing.Point(169, 88);
            this.button24.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button24.Name = "button24";
            this.button24.Size = new System.Drawing.Size(48, 38);
            this.button24.TabIndex = 19;
            this.button24.Text = "24";
            this.button24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button24.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button23
            // 
            this.button23.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button23.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button23.Image = null;
            this.button23.Location = new System.Drawing.Point(115, 88);
            this.button23.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button23.Name = "button23";
            this.button23.Size = new System.Drawing.Size(48, 38);
            this.button23.TabIndex = 18;
            this.button23.Text = "23";
            this.button23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button23.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button22
            // 
            this.button22.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button22.Image = null;
            this.button22.Location = new System.Drawing.Point(61, 88);
            this.button22.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button22.Name = "button22";
            this.button22.Size = new System.Drawing.Size(48, 38);
            this.button22.TabIndex = 17;
            this.button22.Text = "22";
            this.button22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button22.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button21
            // 
            this.button21.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button21.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button21.Image = null;
            this.button21.Location = new System.Drawing.Point(7, 88);
            this.button21.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button21.Name = "button21";
            this.button21.Size = new System.Drawing.Size(48, 38);
            this.button21.TabIndex = 16;
            this.button21.Text = "21";
            this.button21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button21.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button17
            // 
            this.button17.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button17.Image = null;
            this.button17.Location = new System.Drawing.Point(331, 46);
            this.button17.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button17.Name = "button17";
            this.button17.Size = new System.Drawing.Size(48, 38);
            this.button17.TabIndex = 14;
            this.button17.Text = "17";
            this.button17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button17.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button16
            // 
            this.button16.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button16.Image = null;
            this.button16.Location = new System.Drawing.Point(277, 46);
            this.button16.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button16.Name = "button16";
            this.button16.Size = new System.Drawing.Size(48, 38);
            this.button16.TabIndex = 13;
            this.button16.Text = "16";
            this.button16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button16.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button15
            // 
            this.button15.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button15.Image = null;
            this.button15.Location = new System.Drawing.Point(223, 46);
            this.button15.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button15.Name = "button15";
            this.button15.Size = new System.Drawing.Size(48, 38);
            this.button15.TabIndex = 12;
            this.button15.Text = "15";
            this.button15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button15.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button14
            // 
            this.button14.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button14.Image = null;
            this.button14.Location = new System.Drawing.Point(169, 46);
            this.button14.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button14.Name = "button14";
            this.button14.Size = new System.Drawing.Size(48, 38);
            this.button14.TabIndex = 11;
            this.button14.Text = "14";
            this.button14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button14.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button13
            // 
            button13.BorderColor = System.Drawing.Color.WhiteSmoke;
            button13.Dock = System.Windows.Forms.DockStyle.Fill;
            button13.Image = null;
            button13.Location = new System.Drawing.Point(115, 46);
            button13.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            button13.Name = "button13";
            button13.Size = new System.Drawing.Size(48, 38);
            button13.TabIndex = 10;
            button13.Text = "13";
            button13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            button13.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button12
            // 
            button12.BorderColor = System.Drawing.Color.WhiteSmoke;
            button12.Dock = System.Windows.Forms.DockStyle.Fill;
            button12.Image = null;
            button12.Location = new System.Drawing.Point(61, 46);
            button12.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            button12.Name = "button12";
            button12.Size = new System.Drawing.Size(48, 38);
            button12.TabIndex = 9;
            button12.Text = "12";
            button12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            button12.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button11
            // 
            button11.BorderColor = System.Drawing.Color.WhiteSmoke;
            button11.Dock = System.Windows.Forms.DockStyle.Fill;
            button11.Image = null;
            button11.Location = new System.Drawing.Point(7, 46);
            button11.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            button11.Name = "button11";
            button11.Size = new System.Drawing.Size(48, 38);
            button11.TabIndex = 8;
            button11.Text = "11";
            button11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            button11.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // labelSat
            // 
            this.labelSat.BackColor = System.Drawing.Color.Transparent;
            this.labelSat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSat.FitTextToSize = true;
            this.labelSat.Image = null;
            this.labelSat.Location = new System.Drawing.Point(328, 0);
            this.labelSat.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelSat.Name = "labelSat";
            this.labelSat.Size = new System.Drawing.Size(54, 40);
            this.labelSat.TabIndex = 6;
            this.labelSat.Text = "Sat";
            this.labelSat.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelFri
            // 
            this.labelFri.BackColor = System.Drawing.Color.Transparent;
            this.labelFri.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFri.FitTextToSize = true;
            this.labelFri.Image = null;
            this.labelFri.Location = new System.Drawing.Point(274, 0);
            this.labelFri.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelFri.Name = "labelFri";
            this.labelFri.Size = new System.Drawing.Size(54, 40);
            this.labelFri.TabIndex = 5;
            this.labelFri.Text = "Fri";
            this.labelFri.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelThu
            // 
            this.labelThu.BackColor = System.Drawing.Color.Transparent;
            this.labelThu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelThu.FitTextToSize = true;
            this.labelThu.Image = null;
            this.labelThu.Location = new System.Drawing.Point(220, 0);
            this.labelThu.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelThu.Name = "labelThu";
            this.labelThu.Size = new System.Drawing.Size(54, 40);
            this.labelThu.TabIndex = 4;
            this.labelThu.Text = "Thu";
            this.labelThu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelWed
            // 
            this.labelWed.BackColor = System.Drawing.Color.Transparent;
            this.labelWed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelWed.FitTextToSize = true;
            this.labelWed.Image = null;
            this.labelWed.Location = new System.Drawing.Point(166, 0);
            this.labelWed.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelWed.Name = "labelWed";
            this.labelWed.Size = new System.Drawing.Size(54, 40);
            this.labelWed.TabIndex = 3;
            this.labelWed.Text = "Wed";
            this.labelWed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTue
            // 
            this.labelTue.BackColor = System.Drawing.Color.Transparent;
            this.labelTue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTue.FitTextToSize = true;
            this.labelTue.Image = null;
            this.labelTue.Location = new System.Drawing.Point(112, 0);
            this.labelTue.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelTue.Name = "labelTue";
            this.labelTue.Size = new System.Drawing.Size(54, 40);
            this.labelTue.TabIndex = 2;
            this.labelTue.Text = "Tue";
            this.labelTue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelMon
            // 
            this.labelMon.BackColor = System.Drawing.Color.Transparent;
            this.labelMon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMon.FitTextToSize = true;
            this.labelMon.Image = null;
            this.labelMon.Location = new System.Drawing.Point(58, 0);
            this.labelMon.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelMon.Name = "labelMon";
            this.labelMon.Size = new System.Drawing.Size(54, 40);
            this.labelMon.TabIndex = 1;
            this.labelMon.Text = "Mon";
            this.labelMon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSun
            // 
            this.labelSun.BackColor = System.Drawing.Color.Transparent;
            this.labelSun.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSun.FitTextToSize = true;
            this.labelSun.Image = null;
            this.labelSun.Location = new System.Drawing.Point(4, 0);
            this.labelSun.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.labelSun.Name = "labelSun";
            this.labelSun.Size = new System.Drawing.Size(54, 40);
            this.labelSun.TabIndex = 0;
            this.labelSun.Text = "Sun";
            this.labelSun.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button62
            // 
            this.button62.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button62.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button62.Image = null;
            this.button62.Location = new System.Drawing.Point(61, 256);
            this.button62.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button62.Name = "button62";
            this.button62.Size = new System.Drawing.Size(48, 38);
            this.button62.TabIndex = 3;
            this.button62.Text = "62";
            this.button62.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button62.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button64
            // 
            this.button64.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button64.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button64.Image = null;
            this.button64.Location = new System.Drawing.Point(169, 256);
            this.button64.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button64.Name = "button64";
            this.button64.Size = new System.Drawing.Size(48, 38);
            this.button64.TabIndex = 3;
            this.button64.Text = "64";
            this.button64.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button64.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button65
            // 
            this.button65.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button65.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button65.Image = null;
            this.button65.Location = new System.Drawing.Point(223, 256);
            this.button65.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button65.Name = "button65";
            this.button65.Size = new System.Drawing.Size(48, 38);
            this.button65.TabIndex = 3;
            this.button65.Text = "65";
            this.button65.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button65.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // button66
            // 
            this.button66.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.button66.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button66.Image = null;
            this.button66.Location = new System.Drawing.Point(277, 256);
            this.button66.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button66.Name = "button66";
            this.button66.Size = new System.Drawing.Size(48, 38);
            this.button66.TabIndex = 3;
            this.button66.Text = "66";
            this.button66.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.button66.Click += new System.EventHandler(this.buttonDay_Click);
            // 
            // tableLayoutPanelLeft
            // 
            this.tableLayoutPanelLeft.ColumnCount = 1;
            this.tableLayoutPanelLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelLeft.Controls.Add(this.tableLayoutPanelYear, 0, 0);
            this.tableLayoutPanelLeft.Controls.Add(this.tableLayoutPanelMonth, 0, 1);
            this.tableLayoutPanelLeft.Controls.Add(this.tableLayoutPanelAuxButtons, 0, 2);
            this.tableLayoutPanelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelLeft.Location = new System.Drawing.Point(3, 2);
            this.tableLayoutPanelLeft.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.tableLayoutPanelLeft.Name = "tableLayoutPanelLeft";
            this.tableLayoutPanelLeft.RowCount = 3;
            this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44F));
            this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44F));
            this.tableLayoutPanelLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.tableLayoutPanelLeft.Size = new System.Drawing.Size(126, 296);
            this.tableLayoutPanelLeft.TabIndex = 1;
            // 
            // tableLayoutPanelYear
            // 
            this.tableLayoutPanelYear.ColumnCount = 5;
            this.tableLayoutPanelYear.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelYear.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelYear.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanelYear.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelYear.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelYear.Controls.Add(this.buttonYearDown, 1, 2);
            this.tableLayoutPanelYear.Controls.Add(this.buttonYearUp, 3, 2);
            this.tableLayoutPanelYear.Controls.Add(this.labelYear, 0, 1);
            this.tableLayoutPanelYear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelYear.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelYear.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelYear.Name = "tableLayoutPanelYear";
            this.tableLayoutPanelYear.RowCount = 4;
            this.tableLayoutPanelYear.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanelYear.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this.tableLayoutPanelYear.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this.tableLayoutPanelYear.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanelYear.Size = new System.Drawing.Size(126, 130);
            this.tableLayoutPanelYear.TabIndex = 2;
            // 
            // buttonYearDown
            // 
            this.buttonYearDown.ArrowDirection = System.Windows.Forms.ArrowDirection.Left;
            this.buttonYearDown.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.buttonYearDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonYearDown.Image = null;
            this.buttonYearDown.Location = new System.Drawing.Point(11, 64);
            this.buttonYearDown.Margin = new System.Windows.Forms.Padding(0);
            this.buttonYearDown.Name = "buttonYearDown";
            this.buttonYearDown.Size = new System.Drawing.Size(45, 44);
            this.buttonYearDown.TabIndex = 0;
            this.buttonYearDown.Click += new System.EventHandler(this.buttonYearDown_Click);
            // 
            // buttonYearUp
            // 
            this.buttonYearUp.ArrowDirection = System.Windows.Forms.ArrowDirection.Left;
            this.buttonYearUp.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.buttonYearUp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonYearUp.Image = null;
            this.buttonYearUp.Location = new System.Drawing.Point(68, 64);
            this.buttonYearUp.Margin = new System.Windows.Forms.Padding(0);
            this.buttonYearUp.Name = "buttonYearUp";
            this.buttonYearUp.Size = new System.Drawing.Size(45, 44);
            this.buttonYearUp.TabIndex = 1;
            this.buttonYearUp.Click += new System.EventHandler(this.buttonYearUp_Click);
            // 
            // labelYear
            // 
            this.labelYear.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelYear.SetColumnSpan(this.labelYear, 5);
            this.labelYear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelYear.FitTextToSize = true;
            this.labelYear.Image = null;
            this.labelYear.Location = new System.Drawing.Point(3, 22);
            this.labelYear.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelYear.Name = "labelYear";
            this.labelYear.Size = new System.Drawing.Size(120, 40);
            this.labelYear.TabIndex = 2;
            this.labelYear.Text = "2008";
            this.labelYear.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanelMonth
            // 
            this.tableLayoutPanelMonth.ColumnCount = 5;
            this.tableLayoutPanelMonth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelMonth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelMonth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanelMonth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelMonth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelMonth.Controls.Add(this.buttonMonthUp, 3, 2);
            this.tableLayoutPanelMonth.Controls.Add(this.labelMonth, 0, 1);
            this.tableLayoutPanelMonth.Controls.Add(this.buttonMonthDown, 1, 2);
            this.tableLayoutPanelMonth.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMonth.Location = new System.Drawing.Point(0, 130);
            this.tableLayoutPanelMonth.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMonth.Name = "tableLayoutPanelMonth";
            this.tableLayoutPanelMonth.RowCount = 4;
            this.tableLayoutPanelMonth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanelMonth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this.tableLayoutPanelMonth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this.tableLayoutPanelMonth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16F));
            this.tableLayoutPanelMonth.Size = new System.Drawing.Size(126, 130);
            this.tableLayoutPanelMonth.TabIndex = 2;
            // 
            // buttonMonthUp
            // 
            this.buttonMonthUp.ArrowDirection = System.Windows.Forms.ArrowDirection.Left;
            this.buttonMonthUp.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.buttonMonthUp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonMonthUp.Image = null;
            this.buttonMonthUp.Location = new System.Drawing.Point(68, 64);
            this.buttonMonthUp.Margin = new System.Windows.Forms.Padding(0);
            this.buttonMonthUp.Name = "buttonMonthUp";
            this.buttonMonthUp.Size = new System.Drawing.Size(45, 44);
            this.buttonMonthUp.TabIndex = 4;
            this.buttonMonthUp.Click += new System.EventHandler(this.buttonMonthUp_Click);
            // 
            // labelMonth
            // 
            this.labelMonth.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelMonth.SetColumnSpan(this.labelMonth, 5);
            this.labelMonth.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMonth.FitTextToSize = true;
            this.labelMonth.Image = null;
            this.labelMonth.Location = new System.Drawing.Point(3, 22);
            this.labelMonth.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelMonth.Name = "labelMonth";
            this.labelMonth.Size = new System.Drawing.Size(120, 40);
            this.labelMonth.TabIndex = 5;
            this.labelMonth.Text = "January";
            this.labelMonth.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonMonthDown
            // 
            this.buttonMonthDown.ArrowDirection = System.Windows.Forms.ArrowDirection.Left;
            this.buttonMonthDown.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.buttonMonthDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonMonthDown.Image = null;
            this.buttonMonthDown.Location = new System.Drawing.Point(11, 64);
            this.buttonMonthDown.Margin = new System.Windows.Forms.Padding(0);
            this.buttonMonthDown.Name = "buttonMonthDown";
            this.buttonMonthDown.Size = new System.Drawing.Size(45, 44);
            this.buttonMonthDown.TabIndex = 3;
            this.buttonMonthDown.Click += new System.EventHandler(this.buttonMonthDown_Click);
            // 
            // tableLayoutPanelAuxButtons
            // 
            this.tableLayoutPanelAuxButtons.ColumnCount = 5;
            this.tableLayoutPanelAuxButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelAuxButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelAuxButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanelAuxButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36F));
            this.tableLayoutPanelAuxButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9F));
            this.tableLayoutPanelAuxButtons.Controls.Add(this.buttonToday, 1, 0);
            this.tableLayoutPanelAuxButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelAuxButtons.Location = new System.Drawing.Point(0, 260);
            this.tableLayoutPanelAuxButtons.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelAuxButtons.Name = "tableLayoutPanelAuxButtons";
            this.tableLayoutPanelAuxButtons.RowCount = 1;
            this.tableLayoutPanelAuxButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelAuxButtons.Size = new System.Drawing.Size(126, 36);
            this.tableLayoutPanelAuxButtons.TabIndex = 3;
            // 
            // buttonToday
            // 
            this.buttonToday.BackColor = System.Drawing.Color.Gainsboro;
            this.buttonToday.BorderColor = System.Drawing.Color.WhiteSmoke;
            this.buttonToday.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonToday.Image = global::SyreRex.Properties.Resources.calendar_image_16x16;
            this.buttonToday.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonToday.Location = new System.Drawing.Point(11, 0);
            this.buttonToday.Margin = new System.Windows.Forms.Padding(0);
            this.buttonToday.Name = "buttonToday";
            this.buttonToday.Size = new System.Drawing.Size(45, 36);
            this.buttonToday.TabIndex = 0;
            this.buttonToday.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonToday.Click += new System.EventHandler(this.buttonToday_Click);
            // 
            // DatePicker
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = DatePicker.appearance;
            this.Size = new System.Drawing.Size(521, 306);
            this.tableLayoutPanelOuter.ResumeLayout(false);
            this.tableLayoutPanelRight.ResumeLayout(false);
            this.tableLayoutPanelLeft.ResumeLayout(false);
            this.tableLayoutPanelYear.ResumeLayout(false);
            this.tableLayoutPanelMonth.ResumeLayout(false);
            this.tableLayoutPanelAuxButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion // Generated code functions

        #region Designer fields
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the weekday labels in row 0 and the 42 day buttons in rows 2 to 7.
        /// PopulateControlLists, the margin pass and both day-color passes work through its cells
        /// and Controls.
        /// </summary>
        private TableLayoutPanelRight tableLayoutPanelRight;
        /// <summary>
        /// The designer places it at column 7, row 3, which makes it dayButtonList index 13.
        /// SetupDayButtons replaces its designer text.
        /// </summary>
        private DatePickerButton button27;
        private DatePickerButton button26;
        private DatePickerButton button25;
        private DatePickerButton button24;
        private DatePickerButton button23;
        private DatePickerButton button22;
        private DatePickerButton button21;
        private DatePickerButton button17;
        private DatePickerButton button16;
        private DatePickerButton button15;
        /// <summary>
        /// button11 to button13 fill the cells to its left but are locals in InitializeComponent,
        /// not fields, so code reaches them only through the grid panel and dayButtonList.
        /// </summary>
        private DatePickerButton button14;
        /// <summary>
        /// Sits in column 7. SetupWeekdayLabels replaces its text and Tag with the culture's
        /// seventh weekday, so what it shows need not match the field name.
        /// </summary>
        private DatePickerLabel labelSat;
        private DatePickerLabel labelFri;
        private DatePickerLabel labelThu;
        private DatePickerLabel labelWed;
        private DatePickerLabel labelTue;
        private DatePickerLabel labelMon;
        private DatePickerLabel labelSun;
        private DatePickerButton button57;
        private DatePickerButton button56;
        private DatePickerButton button55;
        private DatePickerButton button54;
        private DatePickerButton button53;
        private DatePickerButton button52;
        private DatePickerButton button51;
        private DatePickerButton button47;
        private DatePickerButton button46;
        private DatePickerButton button45;
        private DatePickerButton button44;
        private DatePickerButton button43;
        private DatePickerButton button42;
        private DatePickerButton button41;
        private DatePickerButton button37;
        private DatePickerButton button36;
        private DatePickerButton button35;
        private DatePickerButton button34;
        private DatePickerButton button33;
        private DatePickerButton button32;
        private DatePickerButton button31;
        /// <summary>
        /// The two-column outer panel that ResizeOuterPanel sizes and centers; BorderColor and
        /// BackgroundColor write to it.
        /// </summary>
        private TableLayoutPanelOuter tableLayoutPanelOuter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelLeft;
        /// <summary>
        /// Its Click goes to buttonYearDown_Click, which steps currentDate back one year and
        /// selects the result.
        /// </summary>
        private DatePickerButtonYearMonth buttonYearDown;
        private DatePickerLabelYearMonth labelYear;
        /// <summary>
        /// The designer sets it to Left, and Initializecontrol sets it to Right.
        /// </summary>
        private DatePickerButtonYearMonth buttonYearUp;
        private DatePickerLabelYearMonth labelMonth;
        private DatePickerButtonYearMonth buttonMonthUp;
        private DatePickerButtonYearMonth buttonMonthDown;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelYear;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMonth;
        /// <summary>
        /// Sits at column 1, row 7, the first cell of the sixth week, which makes it dayButtonList
        /// index 35.
        /// </summary>
        private DatePickerButton button61;
        /// <summary>
        /// Sits at column 7, row 7, the last cell of the grid, which makes it dayButtonList index
        /// 41.
        /// </summary>
        private DatePickerButton button67;
        private DatePickerButton button63;
        private DatePickerButton button62;
        private DatePickerButton button64;
        private DatePickerButton button65;
        private DatePickerButton button66;
        /// <summary>
        /// Holds only the Today button.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelAuxButtons;
        /// <summary>
        /// A DatePickerButton outside the grid panel, so the day-color passes and the margin pass
        /// never touch it.
        /// </summary>
        private DatePickerButton buttonToday;
        #endregion // Designer fields
        #endregion // Generated code processing
    }
}
