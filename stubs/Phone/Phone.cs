// Stand-in for the phone platform: what the Android and iOS heads do for Xamarin.Forms, without a
// renderer. It runs the app on a main-thread queue, sends Appearing to the page that comes on top,
// prints and answers alerts (with the accept button where there is one), prints the URIs that it
// opens and keeps Application.Properties in a file. In airplane mode, or once it loses the internet,
// the app's requests fail.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelleDex.Host
{
    public class Phone : SynchronizationContext
    {
        static readonly IWebProxy Internet = HttpClient.DefaultProxy;
        static readonly IWebProxy NoInternet = new WebProxy("http://127.0.0.1:1");
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread mainThread = Thread.CurrentThread;
        int operations;

        Phone(string propertiesFile)
        {
            PropertiesFile = propertiesFile;
        }

        public static Phone Running { get; private set; }

        public App App { get; private set; }

        public string PropertiesFile { get; }

        public List<string> Alerts { get; } = new List<string>();

        public List<Uri> OpenedUris { get; } = new List<Uri>();

        public bool IsMainThread
        {
            get { return Thread.CurrentThread == mainThread; }
        }

        /// <summary>
        /// Launches the app as the phone does, on the calling thread as its main thread. A second
        /// launch over the same properties file is a restart.
        /// </summary>
        public static Phone Start(string propertiesFile, bool airplaneMode = false)
        {
            if (Running == null)
            {
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesStore>();
            }
            else
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Running, Page.AlertSignalName);
            }
            var phone = Running = new Phone(propertiesFile);
            Device.PlatformServices = new PlatformServices(phone);
            CrossConnectivity.Current.AirplaneMode = airplaneMode;
            HttpClient.DefaultProxy = airplaneMode ? NoInternet : Internet;
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, phone.ShowAlert);
            phone.Do(() =>
            {
                phone.App = new App();
                var navigation = (NavigationPage)phone.App.MainPage;
                navigation.IsPlatformEnabled = true;
                navigation.Pushed += phone.OnNavigated;
                navigation.Popped += phone.OnNavigated;
                navigation.PoppedToRoot += phone.OnNavigated;
                phone.OnNavigated(navigation, EventArgs.Empty);
            });
            return phone;
        }

        /// <summary>
        /// The page on top of the app's navigation stack.
        /// </summary>
        public Page Top
        {
            get { return ((NavigationPage)App.MainPage).CurrentPage; }
        }

        /// <summary>
        /// Runs what a user does on the main thread, then lets the app settle: every queued call and
        /// every async void handler that it started runs to its end, and their exceptions surface here.
        /// </summary>
        public void Do(Action action)
        {
            var previous = SynchronizationContext.Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    if (queue.TryTake(out var next, 20))
                    {
                        next();
                    }
                    else if (operations == 0)
                    {
                        break;
                    }
                    else if (DateTime.UtcNow > deadline)
                    {
                        throw new TimeoutException("The app did not settle within 30 seconds.");
                    }
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// The phone stays on a network that no longer reaches the internet: it still reports a
        /// connection, but the app's requests fail.
        /// </summary>
        public void LoseInternet()
        {
            HttpClient.DefaultProxy = NoInternet;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            queue.Add(() => callback(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void OpenUri(Uri uri)
        {
            Console.WriteLine($"[open] {uri}");
            OpenedUris.Add(uri);
        }

        void ShowAlert(Page page, AlertArguments alert)
        {
            Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
            Alerts.Add(alert.Title);
            alert.SetResult(alert.Accept != null);
        }

        /// <summary>
        /// Pages that leave the top disappear, the new top appears and can show alerts.
        /// </summary>
        void OnNavigated(object sender, EventArgs e)
        {
            var navigation = (NavigationPage)sender;
            var leaving = navigation.Navigation.NavigationStack.Reverse().Skip(1).ToList();
            if (e is PoppedToRootEventArgs toRoot)
            {
                leaving.AddRange(toRoot.PoppedPages);
            }
            else if (e is NavigationEventArgs popped)
            {
                leaving.Add(popped.Page);
            }
            foreach (var page in leaving.Where(n => n != navigation.CurrentPage))
            {
                page.SendDisappearing();
            }
            navigation.CurrentPage.IsPlatformEnabled = true;
            navigation.CurrentPage.SendAppearing();
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        /// <summary>
        /// Application.Properties of the running phone, kept in its properties file. Application
        /// blocks on the read, so both calls answer at once.
        /// </summary>
        class PropertiesStore : IDeserializer
        {
            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var file = Running.PropertiesFile;
                IDictionary<string, object> properties = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
                    : new Dictionary<string, object>();
                return Task.FromResult(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Running.PropertiesFile)));
                File.WriteAllText(Running.PropertiesFile, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }
    }
}
