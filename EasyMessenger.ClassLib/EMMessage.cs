/*
 * Carries one in-memory chat event: its type, sender and receiver, plus text with font and color,
 * a group, or nothing more, depending on the constructor. Every constructor stamps RecvTime with
 * the local time of construction.
 */
using System;

namespace EasyMessenger.ClassLib
{
    //封装EasyMessenger中的消息
    public class EMMessage
    {
        //必要属性：
        //消息类型
        public MessageType Type;

        //发送者
        public User From;

        //接收者
        public User To;

        //群ID（群消息使用）
        public string GroupID;

        //字体, 字体颜色, 消息内容
        public System.Drawing.Font MsgFont;
        public System.Drawing.Color FontColor;
        public string MsgContent;

        //## 附加属性 ##//

        //使用群信息
        public GroupInfo Group;

        //接受消息时间
        public DateTime RecvTime;

        //## 一般消息 ##//
        //构造函数
        public EMMessage(MessageType type, User from, User to, string groupID,
                                System.Drawing.Font msgFont, System.Drawing.Color fontColor, string msgContent)
        {
            // Used for plain or group text; Group stays null, so only the GroupID string
            // identifies the group.
            Type = type;
            From = from;
            To = to;
            GroupID = groupID;
            MsgFont = msgFont;
            FontColor = fontColor;
            MsgContent = msgContent;
            RecvTime = DateTime.Now;
        }

        //## 添加群组请求 ##// 
        public EMMessage(User from, User to, GroupInfo groupInfo)
        {
            // The type is fixed to AddGroup, and the text fields keep their defaults.
            Type = MessageType.AddGroup;    //消息类型为添加群组

            From = from;
            To = to;
            Group = groupInfo;
            RecvTime = DateTime.Now;
        }


        //## 用户登录退出消息
        public EMMessage(MessageType type, User from, User to)
        {
            // Used for login and logoff events; only the type and the two users are set.
            Type = type;
            From = from;
            To = to;
            Group = null;
            RecvTime = DateTime.Now;
        }

    }
}
