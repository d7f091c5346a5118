/*
 * Carries an auto-reply on/off flag and its reply text as two public, freely writable fields.
 */
using System.Windows.Forms;

namespace EasyMessenger.ClassLib
{
	public class AutoReplyInfo
	{
		public bool AutoReplyFlag;
		public string AutoReplyMsg;

		public AutoReplyInfo( bool autoReplyFlag,string autoReplyMsg )
		{
			this.AutoReplyFlag=autoReplyFlag;
			this.AutoReplyMsg=autoReplyMsg;
		}
	}
}
