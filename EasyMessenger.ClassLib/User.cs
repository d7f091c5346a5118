/*
 * Mutable profile of a messenger user, local or remote: name, two addresses, face choice,
 * description, program version, group list and the time it was last seen alive. TeleUser turns it
 * into the wire block, and FromTeleUser rebuilds it from a received block.
 */
using System;
using System.Collections;

namespace EasyMessenger.ClassLib
{
    public class User
    {
        private string m_UserName;
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        private string m_IP;
        public string IP
        {
            get { return m_IP; }
            set { m_IP = value; }
        }

        private string m_UserDiscribe;
        public string UserDiscribe
        {
            get { return m_UserDiscribe; }
            set { m_UserDiscribe = value; }
        }

        private int m_FaceIndex;
        public int FaceIndex
        {
            get { return m_FaceIndex; }
            set { m_FaceIndex = value; }
        }

        private string m_EMVersion;
        public string EMVersion
        {
            get { return m_EMVersion; }
            set { m_EMVersion = value; }
        }

        private DateTime m_LastAliveTime;
        public DateTime LastAliveTime
        {
            get { return m_LastAliveTime; }
            set { m_LastAliveTime = value; }
        }

        private string m_RealIP;
        public string RealIP
        {
            get { return m_RealIP; }
            set { m_RealIP = value; }
        }

        private ArrayList m_GroupIDList;
        public ArrayList GroupIDList
        {
            get { return m_GroupIDList; }
            set { m_GroupIDList = value; }
        }

        private string m_FaceFileName;
        public string FaceFileName
        {
            get { return m_FaceFileName; }
            set { m_FaceFileName = value; }
        }

        /// <summary>
        /// Used for the local user: the version comes from ConstData.EMVersion and RealIP starts as
        /// an empty string.
        /// </summary>
        public User(string userName, string ip, int faceIndex, string userDiscribe, string faceFileName)
        {
            this.m_UserName = userName;
            this.m_IP = ip;
            this.m_FaceIndex = faceIndex;
            this.m_UserDiscribe = userDiscribe;
            this.m_EMVersion = ConstData.EMVersion;
            // Both constructors stamp the creation time as the last alive time and leave
            // GroupIDList null until it is assigned.
            this.m_LastAliveTime = DateTime.Now;
            this.m_RealIP = "";
            this.m_FaceFileName = faceFileName;
        }

        public User(string userName, string ip, int faceIndex,
            string userDiscribe, string emVersion, string realIP, string faceFileName)
        {
            this.m_UserName = userName;
            this.m_IP = ip;
            this.m_FaceIndex = faceIndex;
            this.m_UserDiscribe = userDiscribe;
            this.m_EMVersion = emVersion;
            this.m_LastAliveTime = DateTime.Now;
            this.m_RealIP = realIP;
            this.m_FaceFileName = faceFileName;
        }

        /// <summary>
        /// Copies every decoded field; LastAliveTime becomes now and GroupIDList stays null, since
        /// the block carries neither.
        /// </summary>
        public static User FromTeleUser(TeleUser teleUser)
        {
            return new User(teleUser.UserName, teleUser.IP,
                teleUser.FaceIndex, teleUser.UserDiscribe, 
                teleUser.EMVersion, teleUser.RealIP, teleUser.FaceFileName);
        }
    }
}
