/*
 * Front object that starts and stops the messaging, file receive and image receive services and
 * forwards their notifications to its public delegate fields. Start must run before any other
 * member, since every other member uses the managers it creates. Handlers must be assigned to the
 * On... fields before Start, because each field is wrapped once, at Start, as the delegate
 * instance it holds then; later assignments or additions are not forwarded.
 */
using System.Collections;

namespace EasyMessenger.ClassLib
{
    public class MainControl
    {
        private MessegeManager m_MsgManager;
        private FileRecvManager m_FileRecvManager;
        private ImageRecver m_ImageRecver;

        public MainControl()
        {

        }

        /// <summary>
        /// The message manager is wired and started first, then the file receive manager, then the
        /// image receiver, which gets no handlers here.
        /// </summary>
        public void Start(User myInfo)
        {
            m_MsgManager = new MessegeManager(myInfo);
            if (OnUserLogin != null)
                m_MsgManager.OnUserLogin += new UserHandler(this.OnUserLogin.Invoke);
            if (OnUserLogoff != null)
                m_MsgManager.OnUserLogoff += new UserHandler(this.OnUserLogoff.Invoke);
            if (OnUserInfoUpdated != null)
                m_MsgManager.OnUserInfoUpdated += new UserHandler(this.OnUserInfoUpdated.Invoke);
            if (OnMessageRecieved != null)
                m_MsgManager.OnMessageRecieved += new MessageHandler(this.OnMessageRecieved.Invoke);
            if (OnMessageSentFailed != null)
                m_MsgManager.OnMessageSentFailed += new MessageSentFailedHandler(OnMessageSentFailed.Invoke);
            if (OnGroupAdded != null)
                m_MsgManager.OnGroupAdded += new GroupAddedHandler(this.OnGroupAdded.Invoke);
            m_MsgManager.Start();

            m_FileRecvManager = new FileRecvManager();
            if (OnFileRecieving != null)
                m_FileRecvManager.OnFileRecieving += new FileRecvHandler(this.OnFileRecieving.Invoke);
            m_FileRecvManager.Start();

            m_ImageRecver = new ImageRecver();
            m_ImageRecver.Start();
        }

        public void Close()
        {
            // Throws NullReferenceException if Start was never called.
            m_MsgManager.Close();
            m_FileRecvManager.Close();
            m_ImageRecver.Close();
        }

        public void SetMyInfo(User myInfo)
        {
            // MyInfo is replaced first so the new info is in place when AliveMe runs.
            m_MsgManager.MyInfo = myInfo;
            m_MsgManager.AliveMe();
        }

        public User GetMyInfo()
        {
            return m_MsgManager.MyInfo;
        }

        public void SetAutoReply(AutoReplyInfo autoReply)
        {
            m_MsgManager.AutoReply = autoReply;
        }

        public AutoReplyInfo GetAutoReply()
        {
            return m_MsgManager.AutoReply;
        }

        public void SendMessage(EMMessage message)
        {
            m_MsgManager.SendMessage(message);
        }

        public ArrayList GetUserList()
        {
            return m_MsgManager.GetUserList();
        }

        public void QuitGroup(GroupInfo groupInfo)
        {
            m_MsgManager.QuitGroup(groupInfo);
        }

        /// <summary>
        /// Read only once, in Start.
        /// </summary>
        public UserHandler OnUserLogin;
        public UserHandler OnUserLogoff;
        public UserHandler OnUserInfoUpdated;
        public MessageHandler OnMessageRecieved;
        public MessageSentFailedHandler OnMessageSentFailed;
        public FileRecvHandler OnFileRecieving;
        public GroupAddedHandler OnGroupAdded;
    }
}
