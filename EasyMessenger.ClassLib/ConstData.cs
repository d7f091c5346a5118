/*
 * Keeps the messenger's shared settings as mutable static fields: a one-byte protocol version, a
 * multicast address, keep-alive timing, transfer-type flags and six consecutive ports.
 * RefreshInterval is computed once from AliveInterval when the type initializes, 40000 × 2 = 80000
 * ms, so a later change to AliveInterval does not move it.
 */
using System;

namespace EasyMessenger.ClassLib
{
    //常量类
    public class ConstData
    {
        //版本
        public static byte Version = (byte)1;

        //原组播地址
        public static string UDPIP ="224.0.0.1";

        //版本
        public static string EMVersion = "2010第四版";

        //存活状态的间隔,发送Alive广播的间隔，单位为毫秒
        public static int AliveInterval = 40000;

        //刷新的间隔,检查收到的Alive消息的间隔，单位为毫秒
        public static int RefreshInterval = AliveInterval * 2;

        ///文件类型
        public static byte SendFile = (byte)0x01;
        public static byte SendFolder = (byte)0x02;


        //端口常量
        public static int UDPPort = 52020;   //upd监听端口
        public static int P2PMsgPort = 52021;  //点对点消息发送端口
        public static int ImageTransPort = 52022;  //图片传输端口
        public static int FileTransPort = 52023;  //文件传输端口
        public static int ServerMsgPort = 52024; //转发消息的服务器端口
        public static int ServerRecvPort = 52025; //转发消息时，服务器接受端口

        //标志位
        public static int HideID = System.AppDomain.GetCurrentThreadId();
    }
}
