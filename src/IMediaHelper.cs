/*
 * Hook for saving an image source to a file at full, screen or thumbnail size, with full as the
 * default.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalroVel
{
    public interface IMediaHelper
    {
        Task SavePictureToDisk(ImageSource imgSrc, string fileName, ImageSizeType imageSizeType = ImageSizeType.Full);
    }

    public enum ImageSizeType
    {
        Full = 0,
        Screen = 1,
        Thumbnail = 2
    }
}
