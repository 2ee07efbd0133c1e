// Stand-in for LiveUpdate.exe, the vendor's updater that checkVersion starts from the program's
// folder with the update package's URL (dlurl) and the program's exe name. It fetches the package
// into the program's folder; installing it and restarting the program are the real updater's.
using System;
using System.IO;
using System.Net;

class LiveUpdate
{
    static int Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string file = Path.Combine(dir, Path.GetFileName(new Uri(args[0]).AbsolutePath));
        using (WebClient client = new WebClient())
        {
            client.DownloadFile(args[0], file);
        }
        Console.WriteLine("LiveUpdate: " + file + " fetched for " + args[1]);
        return 0;
    }
}
