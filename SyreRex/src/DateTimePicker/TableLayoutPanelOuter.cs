/*
 * Sets up the customizable table panel to draw its border and grid lines, but no style
 * backgrounds.
 */
namespace SyreRex.DateTimePicker
{
    using System.Windows.Forms;

    class TableLayoutPanelOuter : TableLayoutPanelWithCustomizableLook
    {
        public TableLayoutPanelOuter()
        {
            showBorder = true;
            showGridLine = true;
            showBackColor = false;
        }
    }
}
