/*
 * Declares asynchronous photo picking and photo taking, each returning the image as a byte array.
 */
using System.Threading.Tasks;

namespace RackLog.Services.Media
{
    public interface IMediaService
    {
        Task<byte[]> PickPhotoAsync();

        Task<byte[]> TakePhotoAsync();
    }
}
