using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using SyreRex.CommonControls;

namespace SyreRex.DateTimePicker
{
    public partial class TimePicker : UserControl
    {
        #region Event Handling
        private const int minWidth = 400;
        private double aspectRatio = 2.3;
        protected DateTime currentTime = DateTime.Today;
        protected DateTime? selectedTime = null;
        public DateTime? SelectedTime // Nullable so that the selected time can be cleared by setting it to null.
        {
            get
            {
                return selectedTime;
            }
            set
            {
                selectedTime = value;
                // A null value leaves currentTime unchanged, so the sliders and labels keep
                // showing the last time while SelectedTime is null. Setting this property never
                // raises SelectedTimeChanged.
                currentTime = value.GetValueOrDefault(currentTime);

                RefreshAll();
            }
        }

        public event EventHandler<TimePickerEventArgs> SelectedTimeChanged;
        protected void OnSelectedTimeChanged(object sender, TimePickerEventArgs e)
        {
            if (SelectedTimeChanged != null)
            {
                SelectedTimeChanged(sender, e);
            }
        }
        #endregion

        public TimePicker()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.Selectable, false);
            // Must run after InitializeComponent, because it overwrites the designer's scrollbar
            // settings (Maximum 100, LargeChange 10) with the hour and minute ranges.
            InitializeControl();
            RefreshAll();
        }

        #region Control Event Handling
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (this.DesignMode)
            {
                ResizeOuterPanel();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResizeOuterPanel();
        }

        protected override Size DefaultMinimumSize
        {
            get
            {
                // This is 400 wide and (int)(400 / 2.3) = 173 high, matching the layout's clamp.
                return new Size(minWidth, (int)(minWidth / aspectRatio));
            }
        }

        #endregion

        #region Layout Methods
        /// <summary>
        /// Initialize some aspects of the design-time pattern that can't be done in the designer.
        /// </summary>
        private void InitializeControl()
        {
            scrollBarHour.MimicWindowsScrollBar = false;
            scrollBarHour.Minimum = 0;
            scrollBarHour.Maximum = 23;
            scrollBarHour.SmallChange = 1;
            scrollBarHour.LargeChange = 5;
            scrollBarHour.Value = 0;
            scrollBarMinute.MimicWindowsScrollBar = false;
            scrollBarMinute.Minimum = 0;
            scrollBarMinute.Maximum = 59;
            scrollBarMinute.SmallChange = 1;
            scrollBarMinute.LargeChange = 10;
            scrollBarMinute.Value = 0;

        }

        /// <summary>
        /// Resize the outer panel based on current size.  All internal layout and painting is specified here in ratio to the outer panel dimensions.
        /// </summary>
        private void ResizeOuterPanel()
        {
            Rectangle rect = DisplayRectangle;

            // inset the outer panel to enforce an aspect-ratio
            int outerPanelWidth;
            // With a zero height the ratio is infinite or NaN, the width comes out as 0, and the
            // clamp below raises it to minWidth.
            if (rect.Width * 1.0 / rect.Height >= aspectRatio)
            {
                // Too wide: the panel width follows the height. For example, 1000x300 gives a
                // ratio of 3.33, so the panel is 690x300.
                outerPanelWidth = (int)(rect.Height * aspectRatio);
            }
            else
            {
                outerPanelWidth = rect.Width;
            }

            // The panel never shrinks below minWidth, so it can be larger than a small control.
            if (outerPanelWidth < minWidth)
            {
                outerPanelWidth = minWidth;
            }

            int outerPanelHeight = (int)(outerPanelWidth / aspectRatio);
            tableLayoutPanelOuter.Width = outerPanelWidth;
            tableLayoutPanelOuter.Height = outerPanelHeight;

            // Math.Max pins an oversized panel to the top left instead of giving it a negative
            // offset.
            tableLayoutPanelOuter.Left = (Math.Max(0, (rect.Width - tableLayoutPanelOuter.Width)) / 2) + DisplayRectangle.Left;
            tableLayoutPanelOuter.Top = (Math.Max(0, (rect.Height - tableLayoutPanelOuter.Height)) / 2) + DisplayRectangle.Top;
        }

        #endregion

        #region Display Methods
        /// <summary>
        /// Change everything on the control to match the CurrentTime
        /// </summary>
        private void RefreshAll()
        {
            // Hour 0-23 and minute 0-59 always fall within the ranges set in InitializeControl.
            scrollBarHour.Value = currentTime.Hour;
            scrollBarMinute.Value = currentTime.Minute;
            RefreshTimeLabels();
        }

        /// <summary>
        /// Refresh the hour and minute labels.  Use after manipulating CurrentTime here.
        /// </summary>
        private void RefreshTimeLabels()
        {
            labelHour.Text = currentTime.ToString("HH");
            labelMinute.Text = currentTime.ToString("mm");
        }
        #endregion

        #region Modification Methods

        /// <summary>
        /// Make the CurentTime match data currently in controls, and call methods to refresh the display. 
        /// </summary>
        private void ModifyCurrentTime()
        {
            // just use the controls rather than retrieving and re-parsing data from labels
            int hour = scrollBarHour.Value;
            int minute = scrollBarMinute.Value;
            // This keeps the date part of currentTime.
            currentTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, hour, minute, 0); //ignore seconds since scrollbar doesn't support it.  Set to zero.

            RefreshTimeLabels();
            ModifySelectedTime(currentTime);
        }

        private void ModifySelectedTime(DateTime newTime)
        {
            // This sets the field directly rather than the property, so the scrollbars are not
            // written back while they are scrolling.
            selectedTime = newTime;
            OnSelectedTimeChanged(this, new TimePickerEventArgs(newTime));
        }
        #endregion

        #region Event Handling

        // centralized handler for all scrollbar scroll events
        private void scrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Every scroll event raises SelectedTimeChanged, even when the value has not changed.
            ModifyCurrentTime();
        }

        #endregion

        #region Other Definitions

        public class TimePickerEventArgs : EventArgs
        {
            public TimePickerEventArgs(DateTime time)
            {
                Time = time;
            }

            public DateTime Time { get; private set; }
        }
        #endregion
    }


}
