// Stand-in for the Plugin.Media.Abstractions types that MediaService uses (see CrossMedia.cs).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public class StoreCameraMediaOptions
    {
    }

    public class PickMediaOptions
    {
    }

    /// <summary>
    /// A photo file on the device; GetStream opens it for reading.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public string Path { get; }

        public MediaFile(string path)
        {
            Path = path;
        }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
