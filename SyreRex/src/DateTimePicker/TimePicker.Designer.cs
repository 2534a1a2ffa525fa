using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SyreRex.CommonControls;

namespace SyreRex.DateTimePicker
{
    partial class TimePicker
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TimePickerLabel labelHourLabel;
        private TimePickerLabel labelMinuteLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOuter;
        private TimePickerLabelHourMinute labelHour;
        private TimePickerLabelHourMinute labelMinute;
        private ScrollBarControl3DH scrollBarHour;
        private ScrollBarControl3DH scrollBarMinute;
        private TimePickerLabel labelTimeSeperator;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimePicker));
            this.tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            this.labelHourLabel = new TimePickerLabel();
            this.labelMinuteLabel = new TimePickerLabel();
            this.labelHour = new TimePickerLabelHourMinute();
            this.labelMinute = new TimePickerLabelHourMinute();
            this.scrollBarHour = new ScrollBarControl3DH();
            this.scrollBarMinute = new ScrollBarControl3DH();
            this.labelTimeSeperator = new TimePickerLabel();
            this.tableLayoutPanelOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanelOuter, "tableLayoutPanelOuter");
            this.tableLayoutPanelOuter.Controls.Add(this.labelHourLabel, 1, 1);
            this.tableLayoutPanelOuter.Controls.Add(this.labelMinuteLabel, 3, 1);
            this.tableLayoutPanelOuter.Controls.Add(this.labelHour, 1, 2);
            this.tableLayoutPanelOuter.Controls.Add(this.labelMinute, 3, 2);
            this.tableLayoutPanelOuter.Controls.Add(this.scrollBarHour, 1, 3);
            this.tableLayoutPanelOuter.Controls.Add(this.scrollBarMinute, 3, 3);
            this.tableLayoutPanelOuter.Controls.Add(this.labelTimeSeperator, 2, 2);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            // 
            // labelHourLabel
            // 
            resources.ApplyResources(this.labelHourLabel, "labelHourLabel");
            this.labelHourLabel.FitTextToSize = true;
            this.labelHourLabel.Image = null;
            this.labelHourLabel.Name = "labelHourLabel";
            this.labelHourLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelMinuteLabel
            // 
            resources.ApplyResources(this.labelMinuteLabel, "labelMinuteLabel");
            this.labelMinuteLabel.FitTextToSize = true;
            this.labelMinuteLabel.Image = null;
            this.labelMinuteLabel.Name = "labelMinuteLabel";
            this.labelMinuteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelHour
            // 
            resources.ApplyResources(this.labelHour, "labelHour");
            this.labelHour.FitTextToSize = true;
            this.labelHour.Image = null;
            this.labelHour.Name = "labelHour";
            this.labelHour.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelMinute
            // 
            resources.ApplyResources(this.labelMinute, "labelMinute");
            this.labelMinute.FitTextToSize = true;
            this.labelMinute.Image = null;
            this.labelMinute.Name = "labelMinute";
            this.labelMinute.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // scrollBarHour
            // 
            resources.ApplyResources(this.scrollBarHour, "scrollBarHour");
            this.scrollBarHour.LargeChange = 10;
            this.scrollBarHour.Maximum = 100;
            this.scrollBarHour.MimicWindowsScrollBar = true;
            this.scrollBarHour.Minimum = 0;
            this.scrollBarHour.Name = "scrollBarHour";
            this.scrollBarHour.ScrollBackColorOverlay = System.Drawing.Color.LightSlateGray;
            this.scrollBarHour.SmallChange = 1;
            this.scrollBarHour.ThumbColor = System.Drawing.Color.LightSlateGray;
            this.scrollBarHour.TrackColor = System.Drawing.Color.LightSlateGray;
            this.scrollBarHour.Value = 0;
            this.scrollBarHour.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBar_Scroll);
            // 
            // scrollBarMinute
            // 
            resources.ApplyResources(this.scrollBarMinute, "scrollBarMinute");
            this.scrollBarMinute.LargeChange = 10;
            this.scrollBarMinute.Maximum = 100;
            this.scrollBarMinute.MimicWindowsScrollBar = true;
            this.scrollBarMinute.Minimum = 0;
            this.scrollBarMinute.Name = "scrollBarMinute";
            this.scrollBarMinute.ScrollBackColorOverlay = System.Drawing.Color.LightSlateGray;
            this.scrollBarMinute.SmallChange = 1;
            this.scrollBarMinute.ThumbColor = System.Drawing.Color.LightSlateGray;
            this.scrollBarMinute.TrackColor = System.Drawing.Color.LightSlateGray;
            this.scrollBarMinute.Value = 0;
            this.scrollBarMinute.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBar_Scroll);
            // 
            // labelTimeSeperator
            // 
            resources.ApplyResources(this.labelTimeSeperator, "labelTimeSeperator");
            this.labelTimeSeperator.FitTextToSize = true;
            this.labelTimeSeperator.Image = null;
            this.labelTimeSeperator.Name = "labelTimeSeperator";
            this.labelTimeSeperator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TimePicker
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.DoubleBuffered = true;
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.Name = "TimePicker";
            resources.ApplyResources(this, "$this");
            this.tableLayoutPanelOuter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
