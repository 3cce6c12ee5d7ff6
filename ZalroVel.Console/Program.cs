// The platform head for this machine: what a phone head's MainActivity does (fill the container,
// start the platform, load App and send it start), on the phone stand-in of stubs/Device.
using System;
using System.IO;
using DeviceStandIn;

namespace ZalroVel.Head
{
    public static class Program
    {
        public static void Main()
        {
            var data = Environment.GetEnvironmentVariable("ZALROVEL_DATA");
            if (string.IsNullOrWhiteSpace(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalrovel");
            Registration.Register(data);
            Phone.Start(Console.Out, Path.Combine(data, "screens"));
            Phone.Launch(() => new App());
            Phone.RunLoop(Console.In, echo: Console.IsInputRedirected);
        }
    }
}
