/*
 * Contract to list remote files, find one by name with its full path, and download it to a local
 * path.
 */
namespace BranoNo.Services.OnLine
{
    public interface IFtpOrSftpClientService
    {
        (bool result, string FileFullPathInFtp) IsFileInFtp(string[] filesInFtp, string searchFileName);
        void DownloadFileFromFtp(string fileNameOnFtp, string fileFullNameDestination);
        string[] GetFilesListWithPropertiesFromFtp();
    }
}
