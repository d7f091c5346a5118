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
		public TeleSystemMsg(TeleMessage msg) : base(9)
		{
			m_Msg=msg;

			AddInfoToBytes(msg.InfoBytes,3085);
		}
	
		//接收，分解
		public TeleSystemMsg(byte[] bytes) : base(bytes)
		{
			int nIndex=6;

			//读取TeleMessage
			byte[] bytesMsg=GetInfoFromBytes(nIndex,3085);
			m_Msg=new TeleMessage(bytesMsg);
		}
	}
}
