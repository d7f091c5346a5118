/*
 * Defines numeric codes for kinds of chat message and for the byte-sized function codes used on
 * the wire, plus a callback type whose handlers receive a User.
 */
namespace EasyMessenger.ClassLib
{
    public enum MessageType
    {
        P2PMessage = 1,
        AutoReplyMessage = 2,
        GroupMessage = 3,
        AddGroup = 4,
        RequestFaceFile = 5
    }

    public enum TeleFunctionType : byte
    {
        Alive = 1,
        Login = 2,
        Logoff = 3,
        P2PMessage = 4,
        GroupMessage = 5,
        AddGroup = 7,
        AutoReplyMessage = 8,
        SystemMessage = 9,
        FaceFileRequest = 10
    }

    public delegate void UserHandler(User user);
}
