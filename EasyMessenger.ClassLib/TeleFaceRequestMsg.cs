/*
 * Builds and parses the face-file request telegram, which carries only a sender and a receiver
 * user block after the base header. The parsing constructor reads From at MsgHeaderLength and To
 * right after it, in the order the other constructor writes them.
 */
namespace EasyMessenger.ClassLib
{
    //表情请求
    public class TeleFaceRequestMsg : TeleBase
    {
        private TeleUser m_From;
        public TeleUser From
        { get { return m_From; } }

        private TeleUser m_To;
        public TeleUser To
        { get { return m_To; } }

        private TeleMessage m_Msg;
        public TeleMessage Msg
        { get { return m_Msg; } }


        public TeleFaceRequestMsg(TeleUser from, TeleUser to)
            : base((byte)TeleFunctionType.FaceFileRequest)
        {
            m_From = from;
            // Only the two user blocks are encoded; no message block follows them.
            m_To = to;
           
            
            //添加用户From
            AddInfoToBytes(m_From.InfoBytes, TeleUser.UserInfoLength);

            //添加用户To
            AddInfoToBytes(m_To.InfoBytes, TeleUser.UserInfoLength);

        }

        public TeleFaceRequestMsg(byte[] bytes)
            : base(bytes)
        {
            int offset = TeleBase.MsgHeaderLength;

            //解析用户From
            byte[] userInfoBytes = GetInfoFromBytes(offset, TeleUser.UserInfoLength);
            m_From = new TeleUser(userInfoBytes);

            //解析用户To
            offset += TeleUser.UserInfoLength;
            userInfoBytes = GetInfoFromBytes(offset, TeleUser.UserInfoLength);
            m_To = new TeleUser(userInfoBytes);

           
        }
    }
}
