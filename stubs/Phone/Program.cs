// The start (stands in for the phone's platform project): loads the app on the stand-in phone
// and lets a user work it from the console.
using System;

namespace RackLog.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = Phone.Start(Array.IndexOf(args, "--qc") >= 0);
            Console.WriteLine("Commands: tap N | type N text | pick N item | toggle N | date N dd.MM.yyyy | back | quit");
            while (true)
            {
                Console.WriteLine();
                Console.Write(phone.Render());
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit")
                    return 0;
                if (line.Trim().Length == 0)
                    continue;
                try
                {
                    phone.Execute(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[error] {ex.Message}");
                    phone.Settle();
                }
            }
        }
    }
}
