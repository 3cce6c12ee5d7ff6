/*
 * Contract that renders text as a barcode image stream, 300 by 130 by default.
 */
using System.IO;

namespace ZalroVel.Services
{
    public interface IBarcodeService
    {
        Stream ConvertImageStream(string text, int width = 300, int height = 130);
    }
}
