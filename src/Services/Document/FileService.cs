using System;
using System.IO;
using RackLog.Services.Document;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileService))]
namespace RackLog.Services.Document
{
    /// <summary>
    /// Saves files into the app's documents folder and opens them with the device's viewer.
    /// </summary>
    public class FileService : IFileService
    {
        public async void SaveAndOpenFile(byte[] data, string fileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Documents");
            Directory.CreateDirectory(folder);

            var filePath = Path.Combine(folder, fileName);
            File.WriteAllBytes(filePath, data);

            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(filePath) });
        }
    }
}
