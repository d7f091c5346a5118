/*
 * Group-message packet: after the header it holds the sender's TeleUser block, a fixed 1172-byte
 * UTF-8 group ID padded with zeros, and the TeleMessage block. One constructor builds the bytes
 * from objects; the other reads them back from the same offsets.
 */
using System;
using System.Text;

namespace EasyMessenger.ClassLib
{
    public class TeleGroupMsg : TeleBase
    {
        private const int GroupIDLength = 1172;
        private const int MessageLength = TeleMessage.MsgInfoLength;

        private TeleUser m_From;
        public TeleUser From
        {
            get { return m_From; }
        }

        private string m_GroupID;
        public string GroupID
        {
            get { return m_GroupID; }
        }

        private TeleMessage m_Msg;
        public TeleMessage Msg
        {
            get { return m_Msg; }
        }

        public TeleGroupMsg(TeleUser from, string groupID, TeleMessage msg)
            : base((byte)TeleFunctionType.GroupMessage)
        {
            m_From = from;
            m_Msg = msg;
            m_GroupID = groupID;

            AddInfoToBytes(m_From.InfoBytes, TeleUser.UserInfoLength);
            Encoding en = Encoding.UTF8;
            byte[] groupIDBytes = en.GetBytes(m_GroupID);
            AddInfoToBytes(groupIDBytes, GroupIDLength);
            AddInfoToBytes(msg.InfoBytes, MessageLength);
        }

        public TeleGroupMsg(byte[] bytes)
            : base(bytes)
        {
            // Offsets follow the build order: the user block at 6, the group ID at 6 +
            // TeleUser.UserInfoLength, and the message after the 1172 group-ID bytes; input that
            // is too short decodes as zeros because GetInfoFromBytes pads.
            int startIndex = TeleBase.MsgHeaderLength;
            byte[] infobytes = GetInfoFromBytes(startIndex, TeleUser.UserInfoLength);
            m_From = new TeleUser(infobytes);
            startIndex += TeleUser.UserInfoLength;

            infobytes = GetInfoFromBytes(startIndex, GroupIDLength);
            Encoding en = Encoding.UTF8;
            // Removes the zero padding; a group ID longer than 1172 UTF-8 bytes was already cut
            // when the packet was built.
            m_GroupID = en.GetString(infobytes).Trim(new char[] { '\0' });
            startIndex += GroupIDLength;

            infobytes = GetInfoFromBytes(startIndex, MessageLength);
            m_Msg = new TeleMessage(infobytes);
        }
    }
}
