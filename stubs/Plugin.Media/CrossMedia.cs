// Stand-in for the Plugin.Media camera and gallery (a device; not served here). The photo taken
// or picked is the image file named by the environment variable RACKLOG_PHOTO; when it is unset
// or empty the user counts as having cancelled, as on the phone.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();

        class FileMedia : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(ChosenPhoto());

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(ChosenPhoto());

            static MediaFile ChosenPhoto()
            {
                var path = Environment.GetEnvironmentVariable("RACKLOG_PHOTO");
                return string.IsNullOrEmpty(path) ? null : new MediaFile(Path.GetFullPath(path));
            }
        }
    }
}
