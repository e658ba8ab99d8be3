// Stand-in for the client's updater, a separate program that is not in this repo.
// It prints one line naming the arguments it was started with, and exits.
using System;

namespace Elvidor.Stubs
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("updater stand-in started with: " + string.Join(" ", args));
        }
    }
}
