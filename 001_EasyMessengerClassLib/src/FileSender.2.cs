namespace EasyMessenger.ClassLib
{
    public delegate void FileSendHandler(FileSender fileSender);
}
