// Part of the phone platform stand-in: the services that Xamarin.Forms asks of a platform.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelleDex.Host
{
    class PlatformServices : IPlatformServices
    {
        readonly Phone phone;

        public PlatformServices(Phone phone)
        {
            this.phone = phone;
        }

        public bool IsInvokeRequired
        {
            get { return !phone.IsMainThread; }
        }

        public string RuntimePlatform
        {
            get { return "Phone stand-in"; }
        }

        public OSAppTheme RequestedTheme
        {
            // A device follows its light or dark setting. This stub always answers Light.
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            phone.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new FrameTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public string GetMD5Hash(string input)
        {
            return GetHash(input);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Real platforms size named fonts by device and platform. This stub gives fixed sizes,
            // and any other size, such as Default or Body, gets 14.
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                case NamedSize.Title:
                    return 22;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage(Path.Combine(Path.GetTempPath(), "TelleDex"));
        }

        public void OpenUriAction(Uri uri)
        {
            phone.OpenUri(uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }

        public void QuitApplication()
        {
            Console.WriteLine("[quit]");
        }

        /// <summary>
        /// Real renderers measure the native control. Here nothing is drawn, so every view gets a
        /// zero size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Size.Zero);
        }

        /// <summary>
        /// The app's own storage (Forms keeps its image cache there), in a folder of the machine.
        /// </summary>
        class IsolatedStorage : IIsolatedStorageFile
        {
            readonly string root;

            public IsolatedStorage(string root)
            {
                this.root = root;
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Path.Combine(root, path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
            }
        }

        /// <summary>
        /// Sends animation frames on the main thread of the running phone, about sixty a second.
        /// </summary>
        class FrameTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Phone.Running.Post(__ => SendSignals(-1), null), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
