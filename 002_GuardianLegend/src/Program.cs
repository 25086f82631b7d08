using System;

namespace GuardianLegend
{
    static class Program
    {
        /// <summary>
        /// Does the module start-up a C++/CLI host would run (nothing runs it under Mono), with the
        /// exit lists run when the program ends, then starts the game through WinMain.
        /// </summary>
        [STAThread]
        static unsafe int Main(string[] args)
        {
            CrtImplementationDetails.LanguageSupport languageSupport;
            Module1.AllocHandleStorage(&languageSupport);
            Module1.RegisterCppModule(&languageSupport);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                Module1.OnDomainUnload(sender, e);
                Module1.OnProcessExit(null);
            };

            IntPtr cmd = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(string.Join(" ", args));
            return Module1.WinMain(null, null, (sbyte*)cmd, 1);
        }
    }
}
