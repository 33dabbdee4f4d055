/*
 * ToolStripMenuItem that carries a host string, set and read through Host, and adds nothing else.
 */
#region Using Statements
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.ServiceProcess;
using PowerControlService;
#endregion


namespace PowerControlConfig
{
	class PowerTrayMenuItem  : ToolStripMenuItem
	{
		private string host;
		public PowerTrayMenuItem()
			: base()
		{
		}

		public string Host
		{
			set { host = value; }
			get { return host; }
		}
	}
}
