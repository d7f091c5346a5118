/*
 * An empty class with only a constructor that does nothing.
 */
using System.Net.Sockets;

namespace EasyMessenger.ClassLib
{
	public class ShareManager
	{
		public ShareManager()
		{			
		}
	}
}
