/*
 * Wraps a logoff announcement with the same layout as the login telegram: one user block after the
 * base header. Only the Logoff function type passed to the base tells the two apart.
 */
namespace EasyMessenger.ClassLib
{
    //用户注销消息
    public class TeleLogoff : TeleBase
    {
        private TeleUser m_UserInfo;

        public TeleUser UserInfo
        { get { return m_UserInfo; } }

        public TeleLogoff(TeleUser user)
            : base((byte)TeleFunctionType.Logoff)
        {
            m_UserInfo = user;
            AddInfoToBytes(user.InfoBytes, TeleUser.UserInfoLength);
        }

        public TeleLogoff(byte[] bytes)
            : base(bytes)
        {
            int offset = TeleBase.MsgHeaderLength;
            byte[] userInfoBytes = GetInfoFromBytes(offset, TeleUser.UserInfoLength);
            m_UserInfo = new TeleUser(userInfoBytes);
        }
    }
}
