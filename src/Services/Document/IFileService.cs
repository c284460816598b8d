/*
 * Declares one operation that takes raw bytes and a file name, and saves and then opens them.
 */
namespace RackLog.Services.Document
{
    public interface IFileService
    {
        void SaveAndOpenFile(byte[] data, string fileName);
    }
}
