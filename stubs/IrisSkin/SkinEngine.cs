// Stand-in for Sunisoft.IrisSkin.SkinEngine, a third-party skin library that no registry serves.
// It holds only what MainForm uses: it paints nothing and keeps the SkinFile it is given.
using System.ComponentModel;

namespace Sunisoft.IrisSkin
{
	public class SkinEngine : Component
	{
		public SkinEngine(Component owner)
		{
		}

		public bool Enable3rdControl { get; set; }

		public string SerialNumber { get; set; }

		public string SkinFile { get; set; }
	}
}
