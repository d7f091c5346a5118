/*
 * Callback type whose handlers are given a FileRecver instance.
 */
namespace EasyMessenger.ClassLib
{
    public delegate void FileRecvHandler(FileRecver fileRecver);
}
