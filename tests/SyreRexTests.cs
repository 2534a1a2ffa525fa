using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyreRex.CommonControls;
using SyreRex.DateTimePicker;
using SyreRex.Keyboard;
using SyreRexExample;
using Xunit;

namespace CfmTests
{
    /// <summary>
    /// The SyreRex controls as the example form joins them. Clicks and drags go through the
    /// controls' own mouse handlers; the on-screen keyboard types through stubs/win32 into the
    /// example's text box on the X display.
    /// </summary>
    public class SyreRexTests
    {
        static ExampleForm Open()
        {
            ExampleForm form = new ExampleForm();
            form.Show();
            // The USB drive scan reports once; wait for it so it cannot overwrite a later report.
            Pump(() => form.Report.Text.StartsWith("USB drives"));
            return form;
        }

        static void Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Let the last key events in (a key-up after the text changed), so they reach this form.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }
        }

        static void Call(Control control, string handler, EventArgs e)
        {
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        static void Mouse(Control control, string handler, int x, int y)
        {
            Call(control, "OnMouse" + handler, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        static void Click(Control control)
        {
            Call(control, "OnClick", EventArgs.Empty);
        }

        static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        static void Press(ExampleForm form, params string[] keys)
        {
            foreach (string key in keys)
            {
                Control control = Find(form.Keyboard, key);
                Mouse(control, "Down", 5, 5);
                Mouse(control, "Up", 5, 5);
            }
        }

        /// <summary>
        /// Presses and releases on-screen keys, then waits until the text box shows the text.
        /// </summary>
        static void Type(ExampleForm form, string expected, params string[] keys)
        {
            Press(form, keys);
            Pump(() => form.TextBox.Text == expected);
        }

        static ExampleForm OpenForTyping()
        {
            ExampleForm form = Open();
            form.Activate();
            form.TextBox.Focus();
            Pump(() => form.TextBox.Focused);
            return form;
        }

        [Fact]
        public void ButtonClickIsReported()
        {
            using (ExampleForm form = Open())
            {
                form.Button.PerformClick();
                Assert.Equal("ButtonControl clicked", form.Report.Text);
                Click(form.SimpleButton);
                Assert.Equal("SimpleButton clicked", form.Report.Text);
            }
        }

        [Fact]
        public void CheckAndRadioStatesFollowClicks()
        {
            using (ExampleForm form = Open())
            {
                Click(form.CheckBox);
                Assert.True(form.CheckBox.Checked);
                Assert.Equal("CheckBoxControl checked", form.Report.Text);
                Click(form.CheckBox);
                Assert.Equal("CheckBoxControl unchecked", form.Report.Text);

                // Radio buttons on one form exclude each other.
                Click(form.RadioA);
                Click(form.RadioB);
                Assert.False(form.RadioA.Checked);
                Assert.True(form.RadioB.Checked);
                Assert.Equal("RadioButtonControl: Radio B", form.Report.Text);
            }
        }

        [Fact]
        public void ScrollBarArrowsStepBySmallChangeAndTrackByLargeChange()
        {
            using (ExampleForm form = Open())
            {
                ScrollBarControl3DH bar = form.ScrollBar3DH;
                bar.SmallChange = 2;
                Mouse(bar, "Down", bar.Width - 5, bar.Height / 2);
                Mouse(bar, "Up", bar.Width - 5, bar.Height / 2);
                Assert.Equal(2, bar.Value);
                Assert.Equal("3D horizontal scroll bar: 2", form.Report.Text);

                // A click on the track after the thumb pages forward, one before it pages back.
                Mouse(bar, "Down", bar.Width * 3 / 4, bar.Height / 2);
                Mouse(bar, "Up", bar.Width * 3 / 4, bar.Height / 2);
                Assert.Equal(12, bar.Value);
                Mouse(form.ScrollBarFlatV, "Down", 5, form.ScrollBarFlatV.Height - 5);
                Mouse(form.ScrollBarFlatV, "Up", 5, form.ScrollBarFlatV.Height - 5);
                Assert.Equal("Flat vertical scroll bar: 1", form.Report.Text);
            }
        }

        [Fact]
        public void ScrollBarValueStaysWithinItsLimits()
        {
            using (ExampleForm form = Open())
            {
                ScrollBarControlFlatH bar = form.ScrollBarFlatH;
                // Like a system scroll bar, the last page stays in view: 100 - LargeChange 10.
                bar.Value = 500;
                Assert.Equal(90, bar.Value);
                bar.MimicWindowsScrollBar = false;
                bar.Value = 500;
                Assert.Equal(100, bar.Value);
                bar.Value = -5;
                Assert.Equal(0, bar.Value);

                // The left arrow at the minimum leaves the value (and the report) alone.
                Mouse(bar, "Down", 5, bar.Height / 2);
                Mouse(bar, "Up", 5, bar.Height / 2);
                Assert.Equal(0, bar.Value);
                Assert.Equal("Flat horizontal scroll bar: 0", form.Report.Text);

                // Steps that are not positive or exceed the range are ignored.
                bar.LargeChange = 0;
                bar.LargeChange = 101;
                bar.SmallChange = -1;
                Assert.Equal(10, bar.LargeChange);
                Assert.Equal(1, bar.SmallChange);

                // Lowering the maximum pulls the value down with it.
                bar.Value = 80;
                bar.Maximum = 50;
                Assert.Equal(50, bar.Value);
            }
        }

        [Fact]
        public void DraggingThePicturePansIt()
        {
            using (ExampleForm form = Open())
            {
                PictureBoxControl box = form.PictureBox;
                Assert.Equal(0, box.Position);
                Mouse(box, "Down", 100, 100);
                Mouse(box, "Move", 100, 60);
                Mouse(box, "Up", 100, 60);
                Assert.Equal(40, box.Position);

                // Position is clamped to the vertical range.
                box.Position = -10;
                Assert.Equal(0, box.Position);
            }
        }

        [Fact]
        public void ClickingADaySelectsIt()
        {
            using (ExampleForm form = Open())
            {
                DatePicker picker = form.DatePicker;
                picker.SelectedDate = new DateTime(2024, 2, 10);
                Control day = All(picker).First(c => c.Tag is DateTime && ((DateTime)c.Tag).Day == 29);
                Click(day);
                Assert.Equal(new DateTime(2024, 2, 29), picker.SelectedDate);
                Assert.Equal("Date: 2024-02-29", form.Report.Text);
            }
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void DatePickerStepsMonthsAndYearsAndReturnsToToday()
        {
            using (ExampleForm form = Open())
            {
                DatePicker picker = form.DatePicker;
                picker.SelectedDate = new DateTime(2024, 1, 31);
                // A month step keeps the day within the month: Jan 31 becomes Feb 29 (leap year).
                Click(Find(picker, "buttonMonthUp"));
                Assert.Equal(new DateTime(2024, 2, 29), picker.SelectedDate);
                Click(Find(picker, "buttonYearUp"));
                Assert.Equal(new DateTime(2025, 2, 28), picker.SelectedDate);
                Click(Find(picker, "buttonMonthDown"));
                Click(Find(picker, "buttonYearDown"));
                Assert.Equal(new DateTime(2024, 1, 28), picker.SelectedDate);
                // Only the days of the shown month have buttons.
                Assert.Equal(31, All(picker).Count(c => c.Tag is DateTime && c.Visible));

                Click(Find(picker, "buttonToday"));
                Assert.Equal(DateTime.Today, picker.SelectedDate);
                Assert.Equal("Date: " + DateTime.Today.ToString("yyyy-MM-dd"), form.Report.Text);
                Assert.NotNull(((SimpleButton)Find(picker, "buttonToday")).Image);
            }
        }

        [Fact]
        public void TimePickerScrollBarsSelectHourAndMinute()
        {
            using (ExampleForm form = Open())
            {
                Control hour = Find(form.TimePicker, "scrollBarHour");
                Control minute = Find(form.TimePicker, "scrollBarMinute");
                Mouse(hour, "Down", hour.Width - 5, hour.Height / 2);
                Mouse(hour, "Up", hour.Width - 5, hour.Height / 2);
                Mouse(minute, "Down", minute.Width * 5 / 8, minute.Height / 2);
                Mouse(minute, "Up", minute.Width * 5 / 8, minute.Height / 2);
                Assert.Equal(1, form.TimePicker.SelectedTime.Value.Hour);
                Assert.Equal(10, form.TimePicker.SelectedTime.Value.Minute);
                Assert.Equal("Time: 01:10", form.Report.Text);
                Assert.Equal("Hour", Find(form.TimePicker, "labelHourLabel").Text);
            }
        }

        [Fact]
        public void TimePickerStopsAtTheLastHourAndMinute()
        {
            using (ExampleForm form = Open())
            {
                form.TimePicker.SelectedTime = new DateTime(2024, 5, 6, 23, 59, 0);
                Control hour = Find(form.TimePicker, "scrollBarHour");
                Control minute = Find(form.TimePicker, "scrollBarMinute");
                Mouse(hour, "Down", hour.Width - 5, hour.Height / 2);
                Mouse(hour, "Up", hour.Width - 5, hour.Height / 2);
                Mouse(minute, "Down", minute.Width - 5, minute.Height / 2);
                Mouse(minute, "Up", minute.Width - 5, minute.Height / 2);
                Assert.Equal(new DateTime(2024, 5, 6, 23, 59, 0), form.TimePicker.SelectedTime);
                Assert.Equal("23", Find(form.TimePicker, "labelHour").Text);

                form.TimePicker.SelectedTime = new DateTime(2024, 5, 6, 0, 0, 0);
                Mouse(minute, "Down", 5, minute.Height / 2);
                Mouse(minute, "Up", 5, minute.Height / 2);
                Assert.Equal("Time: 00:00", form.Report.Text);
            }
        }

        [Fact]
        public void KeyboardTypesIntoTheTextBox()
        {
            using (ExampleForm form = OpenForTyping())
            {
                Type(form, "hi 1", "keyH", "keyI", "keySpace", "key1");
                Assert.Equal("hi 1", form.TextBox.Text);
            }
        }

        [Fact]
        public void ShiftAndAltGrLastOneKeyAndChangeTheLabels()
        {
            using (ExampleForm form = OpenForTyping())
            {
                Press(form, "keyShift");
                Assert.Equal("A", Find(form.Keyboard, "keyA").Text);
                Assert.Equal("!", Find(form.Keyboard, "key1").Text);
                Type(form, "A", "keyA");
                Assert.Equal("A", form.TextBox.Text);
                Assert.Equal("a", Find(form.Keyboard, "keyA").Text);

                // A US layout has no AltGr characters: the letter labels go blank for one key.
                Press(form, "keyRAlt");
                Assert.Equal("", Find(form.Keyboard, "keyQ").Text);
                Assert.Equal("Backspace", Find(form.Keyboard, "keyBacksp").Text);
                Type(form, "A", "keyQ");
                Assert.Equal("q", Find(form.Keyboard, "keyQ").Text);
                Type(form, "Aw", "keyW");
                Assert.Equal("Aw", form.TextBox.Text);
            }
        }

        [Fact]
        public void CapsLockFollowsTheXKeyboardAndShiftReversesIt()
        {
            using (ExampleForm form = OpenForTyping())
            {
                try
                {
                    Type(form, "B", "keyCapsLock", "keyB");
                    Assert.Equal("B", form.TextBox.Text);
                    Assert.Equal("Q", Find(form.Keyboard, "keyQ").Text);
                    // Shift with Caps Lock shows the plain label of letters, not of digits.
                    Press(form, "keyShift");
                    Assert.Equal("q", Find(form.Keyboard, "keyQ").Text);
                    Assert.Equal("!", Find(form.Keyboard, "key1").Text);
                    Type(form, "Bq", "keyQ");
                    Assert.Equal("Bq", form.TextBox.Text);
                    Assert.Equal("Q", Find(form.Keyboard, "keyQ").Text);
                    Assert.True(((BaseControl)Find(form.Keyboard, "keyCapsLock")).Checked);
                }
                finally
                {
                    // Caps Lock is the X display's own state: leave it off.
                    if (((BaseControl)Find(form.Keyboard, "keyCapsLock")).Checked)
                        Press(form, "keyCapsLock");
                }
                Assert.Equal("q", Find(form.Keyboard, "keyQ").Text);
            }
        }

        [Fact]
        public void KeysSendTheirScanCodesAndCombos()
        {
            using (ExampleForm form = OpenForTyping())
            {
                // Extended keys: arrows and Del; Backspace; a Unicode string; Ctrl+A then Del.
                Type(form, "abc", "keyA", "keyB", "keyC");
                Type(form, "ab", "keyLeft", "keyDel");
                Type(form, "abmV", "keyRight", "comboKey8");
                Type(form, "abm", "keyBacksp");
                Type(form, "", "comboKeyClearAll");
                Assert.Equal("", form.TextBox.Text);
            }
        }

        [Fact]
        public void UsbDriveScanFindsNoUsbDriveHere()
        {
            using (ExampleForm form = Open())
            {
                Assert.Equal("USB drives: none", form.Report.Text);
                Assert.Empty(form.UsbDriveMonitor.UsbDrives);
                Assert.False(SyreRex.DriveMonitor.UsbDriveMonitor.IsUsbDrive("/"));
                Assert.Throws<ArgumentNullException>(() => SyreRex.DriveMonitor.UsbDriveMonitor.IsUsbDrive(""));
            }
        }
    }
}
