/*
 * Command-line entry that picks a WhatsAppMessage send by the first argument and the exact
 * argument count, then passes the remaining arguments through in order.
 */
using System;

namespace SendWatsApp
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WhatsAppMessage message = new WhatsAppMessage();
            // Counts include the mode word, so serial needs two values after it and data needs
            // nine; any other shape prints the usage line and sends nothing.
            if (args.Length == 3 && args[0] == "serial")
                message.SendSerialNo(args[1], args[2]);
            else if (args.Length == 10 && args[0] == "data")
                message.SendSerialdata(args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9]);
            else
                Console.WriteLine("Usage: SendWatsAppExample.exe serial <text> <mobile> | data <mobile> <customer name> <telephone> <company> <address> <serial> <user> <modules> <contract value>");
        }
    }
}
