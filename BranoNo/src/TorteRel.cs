// FTP/SFTP settings, kept encrypted in a file or a QR code (FtpOrSftpParametersService).
namespace BranoNo
{
    public class TorteRel
    {
        public string FtpSftpUrl { get; set; }
        public string FtpSftpUserName { get; set; }
        public string FtpSftpUserPassword { get; set; }
        public string FtpSftpProductsFileName { get; set; }
        public string FtpSftpDirectory { get; set; }
        /// <summary>0 = none, 1 = FTP, 2 = SFTP</summary>
        public int FtpSftpUseEnum { get; set; }
        public bool FtpSftpAutomaticSync { get; set; }

        public static class EnumFtpSftpUse
        {
            public const int Ftp = 1, Sftp = 2;
        }
    }
}
