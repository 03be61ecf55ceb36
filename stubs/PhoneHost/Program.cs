// Stand-in for the phone platform: runs the classroom app in this console, reading the user's
// commands from standard input until "quit" or its end.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            var host = new Host(Console.Out);
            Console.Write(host.Settle());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    if (!host.Execute(line))
                        break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
                Console.Write(host.Settle());
            }
        }
    }
}
