/*
 * A link's display text and target as public fields; DataManager.FindUrl matches links on the text
 * alone.
 */
using System.Windows.Forms;

namespace EasyMessenger.ClassLib
{
	public class URLInfo
	{
		public string URLText;
		public string URLLink;

		public URLInfo(string text,string link)
		{
			this.URLText=text;
			this.URLLink=link;
		}

		public URLInfo()
		{
		}
	}
}
