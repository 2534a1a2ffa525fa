/*
 * Declares two centred-text labels: one with a text filling factor of 0.8 by 0.8, and an
 * hour-minute label at 0.9 by 0.8 whose background painter draws a Fixed3D border.
 */
namespace SyreRex.DateTimePicker
{
    using System.Drawing;
    using System.Windows.Forms;
    using CommonControls;

    class TimePickerLabel : LabelControl
    {
        public TimePickerLabel()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            myPainter.TextFillingFactor = new SizeF(0.8f, 0.8f);
        }
    }
    class TimePickerLabelHourMinute : LabelControl
    {
        public TimePickerLabelHourMinute()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            myPainter.TextFillingFactor = new SizeF(0.9f, 0.8f);
            myPainter.BackgroundPainter.BorderStyle = BorderStyle.Fixed3D;
        }
    }
}
