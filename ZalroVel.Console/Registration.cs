// The platform head's container: the services a phone head registers before it loads App.
using System.IO;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs.Serialization;
using ZalroVel.Head.Services;
using ZalroVel.Services;

namespace ZalroVel.Head
{
    public static class Registration
    {
        /// <summary>
        /// Fills a new container for the data folder (log, first-run marker, secure storage in
        /// "storage") and makes it the Resolver's.
        /// </summary>
        public static IDependencyContainer Register(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            var container = new SimpleContainer();
            container.Register<ILoggingService>(new LoggingService(dataFolder));
            container.Register<IInfoService>(new InfoService(dataFolder));
            container.Register<IBarcodeService>(new BarcodeService());
            container.Register<ISecureStorage>(new FileSecureStorage(Path.Combine(dataFolder, "storage")));
            container.Register<IByteSerializer>(new JsonByteSerializer());
            container.Register<IDependencyContainer>(container);
            Resolver.SetResolver(container.GetResolver());
            return container;
        }
    }
}
