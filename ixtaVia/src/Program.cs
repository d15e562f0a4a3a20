using System;
using System.Resources;

namespace ixtaVia
{
    internal static class Program
    {
        [STAThread]
        public static void Main()
        {
            ixtaVia.Main.Run();
        }
    }
}

namespace ixtaVia.My.Resources
{
    // VB's My.Resources: the program ships no resources, only the manager is used.
    internal static class Resources
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("ixtaVia.Resources", typeof(Resources).Assembly);
    }
}
