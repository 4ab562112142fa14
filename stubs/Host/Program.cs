// Stand-in for Android itself, written for this build: the process that MainApplication and MainActivity
// run in. Sets up the device (folders, Essentials, UI thread), then the Phone starts the app and is its
// screen and finger until quit.
using System.Globalization;
using Microsoft.Maui.Controls.Internals;

namespace ZalreTia.Host;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        var timeout = 10.0;
        for (var i = 0; i + 1 < args.Length; i += 2)
            if (args[i] == "--data")
                data = args[i + 1];
            else if (args[i] == "--timeout")
                timeout = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
        if (data == null)
        {
            Console.Error.WriteLine("usage: ZalreTia.Host --data DIR [--timeout SECONDS]   (commands on standard input)");
            return 2;
        }

        // The app's folders, as Android lays them out: files/ (FileSystem.AppDataDirectory, and the Personal
        // folder, MyDocuments, which .NET takes from XDG_DOCUMENTS_DIR, else HOME/Documents) and cache/.
        data = Path.GetFullPath(data);
        var files = Path.Combine(data, "files");
        var cache = Path.Combine(data, "cache");
        Directory.CreateDirectory(files);
        Directory.CreateDirectory(cache);
        Environment.SetEnvironmentVariable("HOME", data);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);

        Network.Watch();
        var loop = new UiLoop();
        SynchronizationContext.SetSynchronizationContext(loop);
        DispatcherProvider.SetCurrent(loop);
        var phone = new Phone(loop, TimeSpan.FromSeconds(timeout));
        Essentials.Install(files, cache, phone, loop);
        DependencyService.Register<IFontNamedSizeService, FontNamedSizes>();

        loop.Post(phone.Start);
        phone.Run();
        return 0;
    }
}
