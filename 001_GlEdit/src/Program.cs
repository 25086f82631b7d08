using System;
using System.Windows.Forms;

namespace GlEdit
{
	static class Program
	{
		/// <summary>
		/// The editor's start: the main window, kept where the other windows reach it.
		/// </summary>
		[STAThread]
		static void Main()
		{
            clsGlobal.m_frmMain = new frmMain();
            Application.Run(clsGlobal.m_frmMain);
		}
	}
}
