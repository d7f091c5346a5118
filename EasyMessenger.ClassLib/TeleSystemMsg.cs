/*
 * Builds or parses a system message packet that holds only the header and one fixed-length message
 * block, read back from MsgHeaderLength.
 */
namespace EasyMessenger.ClassLib
{
	/*
	 * 用于发送系统信息的类
	 */
	public class TeleSystemMsg : TeleBase
	{
		private TeleMessage m_Msg;

		public TeleMessage Msg
		{
			get
			{
				return m_Msg;
			}
		}

		//新建，发送
		public TeleSystemMsg(TeleMessage msg) : base((byte)TeleFunctionType.SystemMessage)
		{
			m_Msg=msg;

			AddInfoToBytes(msg.InfoBytes,TeleMessage.MsgInfoLength);
		}
	
		//接收，分解
		public TeleSystemMsg(byte[] bytes) : base(bytes)
		{
			int nIndex=TeleBase.MsgHeaderLength;

			//读取TeleMessage
			byte[] bytesMsg=GetInfoFromBytes(nIndex,TeleMessage.MsgInfoLength);
			m_Msg=new TeleMessage(bytesMsg);
		}
	}
}
