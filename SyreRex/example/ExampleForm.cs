/*
 * Shows each SyreRex control on one form and reports their events through the top label. The
 * constructor places every control at fixed bounds and wires each event to Say, which sets the
 * label text. OnLoad starts a second thread that creates the USB drive monitor and runs its own
 * message loop, and that thread's change events are passed back to the form's thread with
 * BeginInvoke. OnFormClosed runs Stop on the monitor's thread and waits for that thread to end.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyreRex.CommonControls;
using SyreRex.DateTimePicker;
using SyreRex.DriveMonitor;
using SyreRex.Keyboard;

namespace SyreRexExample
{
    /// <summary>
    /// Every SyreRex control on one form; the label at the top shows what the controls report.
    /// </summary>
    public class ExampleForm : Form
    {
        public readonly LabelControl Report = new LabelControl { Text = "Use the controls", FitTextToSize = true };
        public readonly ButtonControl Button = new ButtonControl { Text = "Button" };
        public readonly CheckBoxControl CheckBox = new CheckBoxControl { Text = "Check" };
        public readonly RadioButtonControl RadioA = new RadioButtonControl { Text = "Radio A" };
        public readonly RadioButtonControl RadioB = new RadioButtonControl { Text = "Radio B" };
        public readonly SimpleButton SimpleButton = new SimpleButton { Text = "Simple" };
        public readonly ScrollBarControl3DH ScrollBar3DH = new ScrollBarControl3DH();
        public readonly ScrollBarControl3DV ScrollBar3DV = new ScrollBarControl3DV();
        public readonly ScrollBarControlFlatH ScrollBarFlatH = new ScrollBarControlFlatH();
        public readonly ScrollBarControlFlatV ScrollBarFlatV = new ScrollBarControlFlatV();
        public readonly PictureBoxControl PictureBox = new PictureBoxControl();
        public readonly DatePicker DatePicker = new DatePicker();
        public readonly TimePicker TimePicker = new TimePicker();
        public readonly TextBox TextBox = new TextBox();
        public readonly OnscreenKeyboard Keyboard = new OnscreenKeyboard();
        /// <summary>
        /// Assigned on the USB thread, so it stays null until that thread has created the monitor;
        /// OnFormClosed checks for this.
        /// </summary>
        public UsbDriveMonitor UsbDriveMonitor { get; private set; }
        Thread usbThread;

        public ExampleForm()
        {
            Text = "SyreRex example";
            // The size fits the layout below: the right column starts at x 620 and is 400 wide, so
            // it ends at 1020, and the keyboard starts at y 380 and is 240 high, so it ends at
            // 620.
            ClientSize = new Size(1030, 630);
            Place(Report, 10, 10, 600, 40);
            Place(Button, 10, 60, 110, 45);
            Place(CheckBox, 130, 60, 110, 45);
            Place(RadioA, 250, 60, 110, 45);
            Place(RadioB, 370, 60, 110, 45);
            Place(SimpleButton, 490, 60, 110, 45);
            Place(ScrollBar3DH, 10, 120, 300, 35);
            Place(ScrollBarFlatH, 10, 165, 300, 35);
            Place(ScrollBar3DV, 320, 120, 35, 200);
            Place(ScrollBarFlatV, 365, 120, 35, 200);
            Place(PictureBox, 410, 120, 200, 200);
            Place(DatePicker, 620, 10, 400, 240);
            Place(TimePicker, 620, 260, 400, 175);
            Place(TextBox, 10, 335, 595, 30);
            Place(Keyboard, 10, 380, 595, 240);
            // The 600 by 450 picture is larger than the 200 by 200 box it goes into.
            PictureBox.Image = MakePicture(600, 450);

            Button.Click += (s, e) => Say("ButtonControl clicked");
            SimpleButton.Click += (s, e) => Say("SimpleButton clicked");
            CheckBox.CheckedChanged += (s, e) => Say("CheckBoxControl " + (CheckBox.Checked ? "checked" : "unchecked"));
            // The guard reports only the radio button that is now checked, so an unchecking never
            // overwrites the report.
            RadioA.CheckedChanged += (s, e) => { if (RadioA.Checked) Say("RadioButtonControl: Radio A"); };
            RadioB.CheckedChanged += (s, e) => { if (RadioB.Checked) Say("RadioButtonControl: Radio B"); };
            ScrollBar3DH.ValueChanged += (s, e) => Say("3D horizontal scroll bar: " + ScrollBar3DH.Value);
            ScrollBar3DV.ValueChanged += (s, e) => Say("3D vertical scroll bar: " + ScrollBar3DV.Value);
            ScrollBarFlatH.ValueChanged += (s, e) => Say("Flat horizontal scroll bar: " + ScrollBarFlatH.Value);
            ScrollBarFlatV.ValueChanged += (s, e) => Say("Flat vertical scroll bar: " + ScrollBarFlatV.Value);
            DatePicker.SelectedDateChanged += (s, e) => Say("Date: " + e.Date.ToString("yyyy-MM-dd"));
            TimePicker.SelectedTimeChanged += (s, e) => Say("Time: " + e.Time.ToString("HH:mm"));
        }

        void Place(Control control, int x, int y, int width, int height)
        {
            control.SetBounds(x, y, width, height);
            // The bounds are set before the control is added, so it is added already in place.
            Controls.Add(control);
        }

        void Say(string report)
        {
            Report.Text = report;
            // Say sets a control's text, so it must run on the form's thread; the USB handler
            // therefore reaches it through BeginInvoke.
            Report.Invalidate();
        }

        /// <summary>
        /// A picture larger than the picture box: a gradient with a grid, so panning is visible.
        /// </summary>
        static Bitmap MakePicture(int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.SteelBlue, Color.Orange, 45f))
            {
                g.FillRectangle(brush, 0, 0, width, height);
                // For 600 by 450, i takes the values 0, 50 and so on up to 550. The horizontal
                // lines past 450 fall outside the bitmap, and each label is drawn along the
                // diagonal at (i+2, i+2).
                for (int i = 0; i < Math.Max(width, height); i += 50)
                {
                    g.DrawLine(Pens.White, i, 0, i, height);
                    g.DrawLine(Pens.White, 0, i, width, i);
                    g.DrawString(i.ToString(), SystemFonts.DefaultFont, Brushes.Black, i + 2, i + 2);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// The USB drive monitor runs on its own message-loop thread, as CfmServer runs it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            usbThread = new Thread(() =>
            {
                // The monitor is created inside the thread, so it belongs to the message loop that
                // this thread runs below.
                UsbDriveMonitor = new UsbDriveMonitor();
                UsbDriveMonitor.UsbDeviceListChanged += (s, a) =>
                {
                    // The drive list is read on the monitor's thread; only the finished string is
                    // passed to the form's thread.
                    string drives = string.Join(", ", UsbDriveMonitor.UsbDrives.Select(d => d.Name));
                    // BeginInvoke queues the update without waiting for it. An empty list shows
                    // "none".
                    BeginInvoke((Action)(() => Say("USB drives: " + (drives.Length > 0 ? drives : "none"))));
                };
                // Runs this thread's message loop with the monitor as its form, and returns only
                // when that loop ends.
                Application.Run(UsbDriveMonitor);
            });
            usbThread.Priority = ThreadPriority.Lowest;
            // As a background thread it does not keep the process alive once the form's loop has
            // ended.
            usbThread.IsBackground = true;
            usbThread.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (UsbDriveMonitor != null)
            {
                // Invoke runs Stop on the monitor's own thread and waits for it to finish. Join
                // then waits until that thread's Application.Run has returned.
                UsbDriveMonitor.Invoke(new UsbDriveMonitor.StopDelegate(UsbDriveMonitor.Stop));
                usbThread.Join();
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Windows Forms requires the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Mono's X input method support can crash when the form's and the USB drive monitor's
            // threads create their input contexts at once; the keyboard does not need it.
            Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
            Application.Run(new ExampleForm());
        }
    }
}
