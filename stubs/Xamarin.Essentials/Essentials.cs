// Stand-in for the Xamarin.Essentials device services the app calls (the served package's build
// for this platform only throws). Each service does what it can on this machine and says on the
// console what the phone would have done.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// On a phone the version comes from the app package, which the platform project builds;
        /// here that is the program that was started.
        /// </summary>
        public static string VersionString =>
            (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version?.ToString(3);
    }

    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                var path = Path.Combine(Path.GetTempPath(), "racklog-cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] opens {uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] \"{request.Title}\": {request.Text}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (!File.Exists(request.File.FullPath))
                throw new FileNotFoundException("Shared file not found", request.File.FullPath);

            Console.WriteLine($"[share] \"{request.Title}\": {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            if (!File.Exists(request.File.FullPath))
                throw new FileNotFoundException("File to open not found", request.File.FullPath);

            Console.WriteLine($"[open] {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }
}
