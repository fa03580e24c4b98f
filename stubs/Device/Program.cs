// Stand-in for the Android phone, at the console: prints the screen whenever it changes and reads
// commands from stdin (tap N, type N text, pick N item, back, go URL, push JSON, open, quit; an
// empty line prints the screen again).
// Usage: Device [--data DIR]   (DIR defaults to run/device under the current folder)
using System;
using System.Threading;
using Device;

var data = args.Length > 1 && args[0] == "--data" ? args[1] : null;
var phone = Phone.Launch(data);
var shown = "";
new Thread(() =>
{
    for (var last = ""; ; Thread.Sleep(300))
    {
        var screen = phone.Screen();
        if (screen == last && screen != shown)
            Console.WriteLine("\n" + (shown = screen));
        last = screen;
    }
}) { IsBackground = true }.Start();

for (string command; (command = Console.ReadLine()) != null && command.Trim() != "quit";)
{
    try
    {
        if (command.Trim().Length > 0)
            phone.Run(command);
        else
            Console.WriteLine(phone.Screen());
    }
    catch (Exception ex)
    {
        Console.WriteLine("! " + ex.Message);
    }
}
