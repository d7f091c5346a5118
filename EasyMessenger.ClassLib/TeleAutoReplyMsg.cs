/*
 * Builds and parses the auto-reply telegram: after the base header come the sender's user block,
 * the receiver's user block and one fixed-size TeleMessage block. The parsing constructor reads
 * these back at offsets built from MsgHeaderLength, UserInfoLength and MsgInfoLength.
 */
namespace EasyMessenger.ClassLib
{
    //自动消息
    public class TeleAutoReplyMsg : TeleBase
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


        //构造函数
        public TeleAutoReplyMsg(TeleUser from, TeleUser to, TeleMessage msg)
            : base((byte)TeleFunctionType.AutoReplyMessage)
        {
            // The three AddInfoToBytes calls must stay in From, To, message order, because the
            // parser reads them in that order.
            m_From = from;
            m_To = to;
            m_Msg = msg;
           
            
            //添加用户From
            AddInfoToBytes(m_From.InfoBytes, TeleUser.UserInfoLength);

            //添加用户To
            AddInfoToBytes(m_To.InfoBytes, TeleUser.UserInfoLength);

            //添加消息内容
            AddInfoToBytes(m_Msg.InfoBytes, TeleMessage.MsgInfoLength);
        }


        //通过解析构造Telegram
        public TeleAutoReplyMsg(byte[] bytes)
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

            //解析消息
            offset += TeleUser.UserInfoLength;
            // The message starts at MsgHeaderLength + 2 × UserInfoLength and spans 3085 bytes.
            byte[] msgBytes = GetInfoFromBytes(offset, TeleMessage.MsgInfoLength);
            m_Msg = new TeleMessage(msgBytes);
        }
    }
}
