// The example host's program: plays the engine's part for the game (see Host), starts it at "Start",
// then runs typed commands, one a line, from standard input or from a script file named as an argument.
// Arguments "key=value" override host.cfg.
using System;
using System.IO;
using System.Linq;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strScript = args.FirstOrDefault(a => !a.Contains('='));
            bool bScript = strScript != null;
            TextReader input = bScript ? File.OpenText(strScript) : Console.In;
            if (Host.Start(args.Where(a => a.Contains('=')).ToArray()))
            {
                var rc = Reseption.RcClient.Instance.Rc;
                Console.WriteLine("Main menu: " + Host.Scene + " (account " + rc.AccountId + " " + rc.UserName + ")");
            }
            else
            {
                Console.WriteLine("Still on " + Host.Scene + ": the start did not reach the main menu.");
            }
            Host.Exec("help");
            string strLine;
            while ((strLine = input.ReadLine()) != null)
            {
                if (bScript)
                {
                    Console.WriteLine("> " + strLine);
                }
                if (!Host.Exec(strLine))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
