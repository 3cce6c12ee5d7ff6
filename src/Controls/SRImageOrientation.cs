/*
 * Where an image sits relative to a control's content, stored as fixed values 0 to 4.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace ZalroVel.Controls
{
    public enum SRImageOrientation
    {
        ImageToLeft = 0,
        ImageOnTop = 1,
        ImageToRight = 2,
        ImageOnBottom = 3,
        ImageToCenter = 4,
    }
}
