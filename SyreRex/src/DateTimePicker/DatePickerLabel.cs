/*
 * Declares a label with centred text whose painter uses a text filling factor of 0.8 wide by 0.5
 * high.
 */
namespace SyreRex.DateTimePicker
{
    using System.Drawing;
    using System.Windows.Forms;
    using CommonControls;

    class DatePickerLabel : LabelControl
    {
        public DatePickerLabel()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            myPainter.TextFillingFactor = new SizeF(0.8f, 0.5f);
        }
    }
}
