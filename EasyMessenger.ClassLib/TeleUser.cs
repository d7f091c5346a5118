/*
 * Converts a user's profile to and from a fixed-size block of UserInfoLength bytes, used inside
 * packets and as the first message of file and image transfers. Each text field is UTF-8, cut or
 * zero-padded to its own width, and decoding trims zeros from both ends. Building from a User or
 * from separate values fills InfoBytes; building from bytes fills the fields.
 */
using System;
using System.Text;

namespace EasyMessenger.ClassLib
{
    public class TeleUser
    {
        const int UserNameLength = 64;
        const int UserIPLength = 20;
        const int UserFaceIndexLength = 1;
        const int UserEMVersionLength = 64;
        const int UserDiscribeLength = 150;
        const int UserFaceFileNameLength = 50;
        /// <summary>
        /// 64 + 20 + 1 + 64 + 150 + 20 + 50 = 369 bytes; the two 20s are IP and RealIP. The terms
        /// are not listed in wire order, which is set by encodeUserInfo and decodeUserInfo.
        /// </summary>
        public const int UserInfoLength =
            UserNameLength
            + UserIPLength
            + UserFaceIndexLength
            + UserEMVersionLength
            + UserDiscribeLength
            + UserIPLength
            + UserFaceFileNameLength;

        private string m_UserName;
        public string UserName
        {
            get { return m_UserName; }
        }

        private string m_IP;

        public string IP
        {
            get { return m_IP; }
        }

        private string m_RealIP;
        public string RealIP
        {
            get { return m_RealIP; }
        }

        private string m_UserDiscribe;
        public string UserDiscribe
        {
            get { return m_UserDiscribe; }
        }

        private string m_FaceFileName;
        public string FaceFileName
        {
            get { return m_FaceFileName; }
        }

        private int m_FaceIndex;
        public int FaceIndex
        {
            get { return m_FaceIndex; }
        }

        private string m_EMVersion;
        public string EMVersion
        {
            get { return m_EMVersion; }
        }

        /// <summary>
        /// This same array is cleared and filled by encodeUserInfo; the byte[] constructor replaces
        /// it with the caller's array.
        /// </summary>
        private byte[] m_InfoBytes = new byte[UserInfoLength];
        public byte[] InfoBytes
        {
            get { return m_InfoBytes; }
        }

        /// <summary>
        /// The array must hold at least UserInfoLength bytes, because decodeUserInfo reads each
        /// field at a fixed offset with Encoding.GetString, which throws
        /// ArgumentOutOfRangeException on a short array.
        /// </summary>
        public TeleUser(byte[] infoBytes)
        {
            this.m_InfoBytes = infoBytes;
            decodeUserInfo();
        }

        public TeleUser(string userName, string ip, int faceIndex,
            string userDiscribe, string emVersion, string realIP, string faceFileName)
        {
            this.m_UserName = userName;
            this.m_IP = ip;
            this.m_FaceIndex = faceIndex;
            this.m_EMVersion = emVersion;
            this.m_UserDiscribe = userDiscribe;
            this.m_RealIP = realIP;
            this.m_FaceFileName = faceFileName;
            encodeUserInfo();
        }

        public TeleUser(User user)
        {
            this.m_UserName = user.UserName;
            this.m_IP = user.IP;
            this.m_FaceIndex = user.FaceIndex;
            this.m_EMVersion = user.EMVersion;
            this.m_UserDiscribe = user.UserDiscribe;
            this.m_RealIP = user.RealIP;
            this.m_FaceFileName = user.FaceFileName;
            encodeUserInfo();
        }

        /// <summary>
        /// Wire order: name 64, IP 20, RealIP 20, face index 1, version 64, description 150, face
        /// file name 50. Text is cut at the field width in bytes, which can split a multi-byte
        /// UTF-8 character, and a null string field throws in GetBytes.
        /// </summary>
        private void encodeUserInfo()
        {
            int index = 0;

            Array.Clear(m_InfoBytes, 0, m_InfoBytes.Length);
            Encoding en = Encoding.UTF8;
            byte[] bytes = en.GetBytes(m_UserName);
            for (int i = 0; i < UserNameLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }

            bytes = en.GetBytes(m_IP);
            for (int i = 0; i < UserIPLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }

            bytes = en.GetBytes(m_RealIP);
            for (int i = 0; i < UserIPLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }

            // Only the low 8 bits are kept, so -1 is written as 255 and read back as -1; other
            // values outside 0 to 255 do not round-trip, for example 300 becomes 44.
            InfoBytes[index++] = (byte)m_FaceIndex;

            bytes = en.GetBytes(m_EMVersion);
            for (int i = 0; i < UserEMVersionLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }

            bytes = en.GetBytes(m_UserDiscribe);
            for (int i = 0; i < UserDiscribeLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }

            bytes = en.GetBytes(m_FaceFileName);
            for (int i = 0; i < UserFaceFileNameLength; i++)
            {
                if (i < bytes.Length)
                    InfoBytes[index++] = bytes[i];
                else
                    InfoBytes[index++] = 0;
            }
        }

        private void decodeUserInfo()
        {
            Encoding en = Encoding.UTF8;
            int index = 0;

            // Read offsets: name 0, IP 64, RealIP 84, face index 104, version 105, description
            // 169, face file name 319, ending at 369.
            m_UserName = en.GetString(m_InfoBytes, index, UserNameLength);
            this.m_UserName = m_UserName.Trim(new char[] { '\0' });
            index += UserNameLength;

            m_IP = en.GetString(m_InfoBytes, index, UserIPLength);
            this.m_IP = m_IP.Trim(new char[] { '\0' });
            index += UserIPLength;

            m_RealIP = en.GetString(m_InfoBytes, index, UserIPLength);
            this.m_RealIP = m_RealIP.Trim(new char[] { '\0' });
            index += UserIPLength;

            m_FaceIndex = m_InfoBytes[index];
            // Turns the 255 written for -1 back into -1.
            if (m_FaceIndex == 255)
                m_FaceIndex = -1;
            index += 1;

            m_EMVersion = en.GetString(m_InfoBytes, index, UserEMVersionLength);
            this.m_EMVersion = m_EMVersion.Trim(new char[] { '\0' });
            index += UserEMVersionLength;

            m_UserDiscribe = en.GetString(m_InfoBytes, index, UserDiscribeLength);
            this.m_UserDiscribe = m_UserDiscribe.Trim(new char[] { '\0' });
            index += UserDiscribeLength;

            m_FaceFileName = en.GetString(m_InfoBytes, index, UserFaceFileNameLength);
            this.m_FaceFileName = m_FaceFileName.Trim(new char[] { '\0' });
        }
    }
}
