/*
 * Turns a message's font name, size, color and text into a fixed 3085-byte block and back. The
 * block holds four zero-padded UTF-8 fields at fixed offsets: font name 0–59, size 60–69, color
 * 70–84 and content 85–3084. The text constructor encodes once and the byte constructor decodes
 * once. No member changes the fields afterwards, so InfoBytes and the properties stay consistent.
 */
using System;
using System.Text;

namespace EasyMessenger.ClassLib
{
    /**
     * TeleMessage类，表示一个消息对象。
     * 
     *            MsgContent      InfoBytes
     * TeleMessage -------> Encode -------> Sent By Net
     *               <-------- Decode <-------
     **/
    public class TeleMessage
    {
        //字体名字最大长度
        private const int FontLength = 60; 

        //字体大小最大长度
        private const int FontSizeLength = 10; 

        //字体颜色最大长度
        private const int FontColorLength = 15; 

        //消息内容最大长度
        private const int MsgContentLength = 3000;

        //消息结构长度
        public const int MsgInfoLength = 3085; 
        //# MsgInfoLength = FontLength + FontSizeLength 
        //#                 + FontColorLength + MsgContentLength
        //#               = 60 + 10 + 15 + 3000
        //#               = 3085;

        //消息字体
        private System.Drawing.Font m_MsgFont;

        //消息字体颜色
        private System.Drawing.Color m_FontColor;

        //消息内容
        private string m_MsgContent = string.Empty;


        //## 编码解码中使用的结构 ##//
        //消息结构体Byte数组
        private byte[] m_InfoBytes = new byte[MsgInfoLength];

        //只读属性
        public System.Drawing.Font MsgFont
        { get { return m_MsgFont; } }

        public System.Drawing.Color FontColor
        { get { return m_FontColor; } }

        public string MsgContent
        { get { return m_MsgContent; } }

        public byte[] InfoBytes
        { get { return m_InfoBytes; } }

        /**
         * 构造函数
         * @param
         *      msgfont : 消息字体
         *      fontColor : 消息字体颜色
         *      msgContent : 消息内容
         **/
        public TeleMessage(System.Drawing.Font msgfont, System.Drawing.Color fontColor, string msgContent)
        {
            m_MsgFont = msgfont;
            m_FontColor = fontColor;
            m_MsgContent = msgContent;

            encodeMessage();
        }


        /**
         * 从字节数组中解码恢复一个消息对象
         * @param
         *      infoBytes : 消息结构体的字节数组
         **/
        public TeleMessage(byte[] infoBytes)
        {
            // An array of 3085 bytes or more is kept rather than copied, so it is shared with the
            // caller, and bytes past 3085 are ignored. A shorter array is copied into the zeroed
            // buffer, and null leaves every field empty.
            if (infoBytes != null && infoBytes.Length >= MsgInfoLength)
                m_InfoBytes = infoBytes;
            else if (infoBytes != null)
                System.Array.Copy(infoBytes, m_InfoBytes, infoBytes.Length);

            decodeMessage();
        }


        //私有方法，编码消息
        private void encodeMessage()
        {
            int offset = 0;

            // Every byte not written below must be zero, because decoding strips the padding by
            // trimming '\0'.
            System.Array.Clear(m_InfoBytes, 0, m_InfoBytes.Length);

            System.Text.Encoding myEncoding = System.Text.Encoding.UTF8;

            //解析消息字体
            byte[] tmpBytes = myEncoding.GetBytes(m_MsgFont.FontFamily.Name);
            // Each field loop advances offset by exactly its width: "Arial" fills 5 of the 60
            // bytes and leaves 55 zeros, and a longer name is cut at byte 60.
            for (int i = 0; i < FontLength; ++i)
            {
                if (i < tmpBytes.Length)
                    m_InfoBytes[offset++] = tmpBytes[i];
                else
                    offset++;
            }

            //解析消息字体大小
            tmpBytes = myEncoding.GetBytes(m_MsgFont.Size.ToString());
            for (int i = 0; i < FontSizeLength; ++i)
            {
                if (i < tmpBytes.Length)
                    m_InfoBytes[offset++] = tmpBytes[i];
                else
                    offset++;
            }

            //解析消息字体颜色大小
            tmpBytes = myEncoding.GetBytes(m_FontColor.Name);
            for (int i = 0; i < FontColorLength; ++i)
            {
                if (i < tmpBytes.Length)
                    m_InfoBytes[offset++] = tmpBytes[i];
                else
                    offset++;
            }

            //解析消息内容
            tmpBytes = myEncoding.GetBytes(m_MsgContent);
            // The content is cut at 3000 bytes, not characters: 1200 Chinese characters take 3600
            // UTF-8 bytes, so the last 600 bytes are dropped.
            for (int i = 0; i < MsgContentLength; ++i)
            {
                if (i < tmpBytes.Length)
                    m_InfoBytes[offset++] = tmpBytes[i];
                else
                    offset++;
            }
        }


        //私有方法，解析消息
        private void decodeMessage()
        {
            System.Text.Encoding encode = System.Text.Encoding.UTF8;
            int offset = 0;

            // Fields are read in the order and widths encodeMessage writes them, with the zero
            // padding trimmed from both ends.
            string msgFontName = encode.GetString(m_InfoBytes, offset, FontLength).Trim(new char[]{'\0'});
            offset += FontLength;

            string msgFontSizeString = encode.GetString(m_InfoBytes, offset, FontSizeLength).Trim(new char[]{'\0'});
            offset += FontSizeLength;

            string msgFontColorString = encode.GetString(m_InfoBytes, offset, FontColorLength).Trim(new char[]{'\0'});
            offset += FontColorLength;

            string msgContentString = encode.GetString(m_InfoBytes, offset, MsgContentLength).Trim(new char[]{'\0'});
            

            float msgFontSize;
            // An empty, unparsable, NaN, infinite or non-positive size falls back to the default
            // font size, so an all-zero block still yields a usable font.
            if (!float.TryParse(msgFontSizeString, out msgFontSize)
                || float.IsNaN(msgFontSize) || float.IsInfinity(msgFontSize) || msgFontSize <= 0)
            {
                msgFontSize = System.Drawing.SystemFonts.DefaultFont.Size;
            }

            m_MsgFont = new System.Drawing.Font(msgFontName, msgFontSize);
            m_FontColor = System.Drawing.Color.FromName(msgFontColorString);
            m_MsgContent = msgContentString;
        }
    }
}
