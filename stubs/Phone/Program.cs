// Stand-in for the phone: starts the real DalsaVo app on a text screen and takes typed commands.
using System;

namespace Phone
{
    static class Program
    {
        static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            Console.WriteLine("commands: tap TEXT|N, type N TEXT, back, tab NAME, go ROUTE, quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0) Console.WriteLine(phone.Run(line));
            }
        }
    }
}
