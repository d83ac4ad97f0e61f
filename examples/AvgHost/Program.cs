using System;

namespace AvgHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Starts.Load(args[0], args[1], args.Length > 2 ? args[2] : "");
            return 0;
        }
    }
}
