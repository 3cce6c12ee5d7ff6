// Replacement of XLabs' platform services and serializer (XLabs is not served by NuGet here):
// a secure store kept as files in a folder, a JSON byte serializer over Newtonsoft.Json and the
// navigation service over a Forms INavigation.
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace XLabs.Platform.Services
{
    public interface ISecureStorage
    {
        void Store(string key, byte[] dataBytes);

        byte[] Retrieve(string key);

        void Delete(string key);

        bool Contains(string key);
    }

    /// <summary>Keeps each key as one file in the folder it is given.</summary>
    public class FileSecureStorage : ISecureStorage
    {
        private readonly string folder;

        public FileSecureStorage(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public void Store(string key, byte[] dataBytes) => File.WriteAllBytes(PathOf(key), dataBytes);

        public byte[] Retrieve(string key) => File.ReadAllBytes(PathOf(key));

        public void Delete(string key) => File.Delete(PathOf(key));

        public bool Contains(string key) => File.Exists(PathOf(key));

        private string PathOf(string key) => Path.Combine(folder, key);
    }

    public interface INavigationService
    {
    }
}

namespace XLabs.Forms.Services
{
    public class NavigationService : XLabs.Platform.Services.INavigationService
    {
        private readonly INavigation navigation;

        public NavigationService(INavigation navigation)
        {
            this.navigation = navigation;
        }
    }
}

namespace XLabs.Serialization
{
    public interface IByteSerializer
    {
        byte[] SerializeToBytes<T>(T obj);

        T Deserialize<T>(byte[] data);
    }

    public class JsonByteSerializer : IByteSerializer
    {
        public byte[] SerializeToBytes<T>(T obj) => Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(obj));

        public T Deserialize<T>(byte[] data) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
    }
}
