/*
 * Lists the file-access kinds and the command keywords, such as FILEWRITE, FORMAT and NEWPASSWORD,
 * that appear in operator command strings.
 */
namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    enum FileAccess
    {
        READ_FILE,
        WRITE_FILE,
        DELETE_FILE,
        SEND_COMMAND
    }

    enum Command
    {
        GETELEMENTDIR,
        FILEOPEN,
        FILECLOSE,
        FILEREAD,
        FILEWRITE,
        FILEDEL,
        FORMAT,
        CREATEDIR,
        NEWPASSWORD
    }
}
