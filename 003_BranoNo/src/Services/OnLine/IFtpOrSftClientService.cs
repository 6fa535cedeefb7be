namespace BranoNo.Services.OnLine
{
    public interface IFtpOrSftClientService
    {
        (bool result, string FileFullPathInFtp) IsFileInFtp(string[] filesInFtp, string searchFileName);
        void DownloadFileFromFtp(string fileNameOnFtp, string fileFullNameDestination);
        string[] GetFilesListWithPropertiesFromFtp();
    }
}
