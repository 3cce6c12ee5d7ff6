// The head's barcode images: CODE_128 drawn by ZXing.Net, returned as a BMP built from its pixels.
using System;
using System.IO;
using ZXing;
using ZXing.Common;
using ZalroVel.Services;

namespace ZalroVel.Head.Services
{
    public class BarcodeService : IBarcodeService
    {
        public Stream ConvertImageStream(string text, int width = 300, int height = 130)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 10 },
            };
            var pixels = writer.Write(text);
            // A 32-bit top-down BMP: file header, info header, then the BGRA rows as ZXing gives them.
            var stream = new MemoryStream();
            var bmp = new BinaryWriter(stream);
            int size = pixels.Width * pixels.Height * 4;
            bmp.Write((byte)'B'); bmp.Write((byte)'M');
            bmp.Write(54 + size); bmp.Write(0); bmp.Write(54);
            bmp.Write(40); bmp.Write(pixels.Width); bmp.Write(-pixels.Height);
            bmp.Write((short)1); bmp.Write((short)32); bmp.Write(0); bmp.Write(size);
            bmp.Write(2835); bmp.Write(2835); bmp.Write(0); bmp.Write(0);
            bmp.Write(pixels.Pixels, 0, size);
            bmp.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
