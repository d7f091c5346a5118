/*
 * Wraps a login announcement: one user block follows the base header. It is written from a
 * TeleUser when sending and decoded into a new TeleUser from received bytes at MsgHeaderLength.
 */
namespace EasyMessenger.ClassLib
{
    //用户登录消息
    public class TeleLogin : TeleBase
    {
        private TeleUser m_UserInfo;

        public TeleUser UserInfo
        { get { return m_UserInfo; } }

        public TeleLogin(TeleUser user)
            : base((byte)TeleFunctionType.Login)
        {
            m_UserInfo = user;
            AddInfoToBytes(user.InfoBytes, TeleUser.UserInfoLength);
        }

        public TeleLogin(byte[] bytes)
            : base(bytes)
        {
            int offset = TeleBase.MsgHeaderLength;
            byte[] userInfoBytes = GetInfoFromBytes(offset, TeleUser.UserInfoLength);
            m_UserInfo = new TeleUser(userInfoBytes);
        }
    }
}
