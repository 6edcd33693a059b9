/*
 * Defines three status levels, numbered 0 to 2: Green, Yellow and Red.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CustomColumnAndCell
{
    public enum StatusImage
    {
        Green = 0,
        Yellow = 1,
        Red = 2,
    }
}
