/*
 * Entry point: runs the copy-and-paste job with the command-line arguments and returns its result
 * as the exit code; any unhandled exception is logged and returns 99.
 */
using System;

namespace PasteToWord
{
    class Program
    {
        static int Main(string[] args)
        {
            TinyLog log = new TinyLog();

            try
            {
                var cap = new CopyAndPaste(args, log);
                return cap.Start();
            }
            catch (Exception e)
            {
                log.Warn("ERROR_UNHANDLED_EXCEPTION" + Environment.NewLine + e.ToString().Replace("\n", "\n\t\t"), 99);
                return 99;
            }
        }
    }
}
