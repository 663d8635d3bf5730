using System;
using System.Linq;

namespace AWNetInvoker.Example
{
    // Does the host application's part: its arguments are the command's fields
    // (type name, method name, then each argument); it prints the reply with (char)1 shown as '|'.
    static class Program
    {
        static void Main(string[] args)
        {
            string command = string.Join("" + (char)0x0001, args.Take(2));
            if (args.Length > 2)
            {
                command += (char)0x0001 + string.Join("" + (char)0x0002, args.Skip(2));
            }
            Console.WriteLine(AWInvoker.AWInvoke(command).Replace((char)0x0001, '|'));
        }
    }

    // A script of the kind a host calls.
    public static class Script
    {
        public static int Sum(string[] args, out string text)
        {
            text = string.Join("+", args);
            return args.Sum(int.Parse);
        }
    }
}
