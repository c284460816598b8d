using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace RackLog.Services.Media
{
    /// <summary>
    /// Takes or picks a photo through the media plugin and hands back its bytes; null when the
    /// user cancelled.
    /// </summary>
    public class MediaService : IMediaService
    {
        public async Task<byte[]> TakePhotoAsync()
        {
            await CrossMedia.Current.Initialize();
            return ToBytes(await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()));
        }

        public async Task<byte[]> PickPhotoAsync()
        {
            await CrossMedia.Current.Initialize();
            return ToBytes(await CrossMedia.Current.PickPhotoAsync());
        }

        static byte[] ToBytes(MediaFile file)
        {
            if (file == null)
                return null;

            using (file)
            using (var stream = file.GetStream())
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
