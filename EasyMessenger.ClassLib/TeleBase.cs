/*
 * Base of the fixed-layout packets: a 6-byte header whose byte 0 is the protocol version and byte
 * 1 the packet type, followed by fields that subclasses append in order with AddInfoToBytes and
 * read back by offset with GetInfoFromBytes.
 */
using System;

namespace EasyMessenger.ClassLib
{
    public class TeleBase
    {
        public const int MsgHeaderLength = 6;
        const int VersionIndex = 0;
        const int TeleTypeIndex = 1;

        /// <summary>
        /// Replaced by the byte[] constructor and by each AddInfoToBytes call, not grown in place.
        /// </summary>
        protected byte[] m_Bytes = new byte[MsgHeaderLength];

        /// <summary>
        /// 包的版本
        /// </summary>
        public byte TeleVersion
        {
            get
            {
                return m_Bytes[VersionIndex];
            }
        }

        /// <summary>
        /// 包的类型
        /// </summary>
        public byte TeleType
        {
            get
            {
                return m_Bytes[TeleTypeIndex];
            }
        }

        /// <summary>
        /// 字节形式
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return m_Bytes;
            }
        }

        /// <summary>
        /// Keeps the received array as it is, without checking its length.
        /// </summary>
        public TeleBase(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public TeleBase(byte functionType)
        {
            // Header bytes 2 to 5 stay zero.
            Array.Clear(m_Bytes, 0, m_Bytes.Length);
            m_Bytes[VersionIndex] = ConstData.Version;
            m_Bytes[TeleTypeIndex] = functionType;
        }

        protected void AddInfoToBytes(byte[] info, int length)
        {
            // Each field takes exactly length bytes: longer info is cut, shorter info is padded
            // with zeros. For example, a 6-byte header plus 3 bytes of info with length 5 gives 11
            // bytes, the last two zero.
            int newLength = m_Bytes.Length + length;
            byte[] newBytes = new byte[newLength];
            Array.Copy(m_Bytes, newBytes, m_Bytes.Length);
            newLength = (info.Length < length) ? info.Length : length;
            Array.Copy(info, 0, newBytes, m_Bytes.Length, newLength);

            m_Bytes = newBytes;
        }

        protected void AddInfoToBytes(byte[] info, int length, byte[] coder)
        {
            int newLength = m_Bytes.Length + length;
            byte[] newBytes = new byte[newLength];
            Array.Copy(m_Bytes, newBytes, m_Bytes.Length);
            newLength = (info.Length < length) ? info.Length : length;
            Array.Copy(info, 0, newBytes, m_Bytes.Length, newLength);

            m_Bytes = newBytes;
        }

        protected byte[] GetInfoFromBytes(int startIndex, int length)
        {
            byte[] info = new byte[length];
            // Reads past the end give zeros instead of throwing: with 10 bytes, startIndex 8 and
            // length 5, two bytes are copied and three stay zero, and a start beyond the end gives
            // only zeros.
            if (startIndex + length > m_Bytes.Length)
            {
                length = Math.Max(0, m_Bytes.Length - startIndex);
            }

            if (length > 0)
                Array.Copy(m_Bytes, startIndex, info, 0, length);

            return info;
        }

        protected void EndeCodeBuff(ref byte[] srcBuf, int len, byte[] endecodeBuf)
        {
            if (endecodeBuf.Length > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    // XORs the first len bytes in place with the key repeated; applying the same
                    // key twice restores the input, and a key with no bytes leaves the buffer
                    // unchanged.
                    srcBuf[i] ^= endecodeBuf[i % endecodeBuf.Length];
                }
            }
        }
    }
}
