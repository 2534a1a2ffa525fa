/*
 * Declares a centred-text label like DatePickerLabel, but its painter uses a taller text filling
 * factor of 0.8 by 0.7.
 */
namespace SyreRex.DateTimePicker
{
    using System.Drawing;
    using System.Windows.Forms;
    using CommonControls;

    class DatePickerLabelYearMonth : LabelControl
    {
        public DatePickerLabelYearMonth()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            myPainter.TextFillingFactor = new SizeF(0.8f, 0.7f);
        }
    }
}
