/*
 * Starts the app on an STA thread, as Windows Forms needs, by passing the protect form to
 * ApplicationStart.Run.
 */
using SoEasyTools.Common;
using System;
using System.Windows.Forms;

namespace ProtectSheet
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ApplicationStart.Run(new FrmProtectSheet());
		}
	}
}
