// Stand-in of Xamarin.Forms.Platform.Android's Forms.Init: the platform services Forms needs (main thread,
// timers, animation ticker, sizes, device info) and the stores behind Application.Properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The app's data folder: QUOTETEST_DATA, or a folder under the temp path.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("QUOTETEST_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "QuoteTest");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            MainLoop.Attach();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here. The real Forms.Init picks Tablet on large screens.
            Device.SetIdiom(TargetIdiom.Phone);
            // As on a phone: the effects the assemblies export (ExportEffect, under their ResolutionGroupName); this host has no renderer attributes.
            Registrar.RegisterAll(Array.Empty<Type>());
            DependencyService.Register<AndroidSystemResourcesProvider>();
            DependencyService.Register<AndroidDeserializer>();
            IsInitialized = true;
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// Fixed at Light. On Android it follows the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here, whereas Forms on Android passes it to the HTTP
        /// request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        /// <summary>
        /// Only prints the URI. Android Forms starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open uri] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    MainLoop.Post(Tick, interval);
            }
            MainLoop.Post(Tick, interval);
        }

        public void QuitApplication() => Console.WriteLine("[quit application]");

        /// <summary>
        /// What an Android view would measure: text at about half its font size per character, wrapped to the width.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            var fontSize = 14.0;
            var height = 0.0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    height = 48;
                    break;
                case Entry entry:
                    text = entry.Text ?? entry.Placeholder;
                    fontSize = entry.FontSize;
                    height = 48;
                    break;
                case Editor editor:
                    text = editor.Text ?? editor.Placeholder;
                    fontSize = editor.FontSize;
                    height = 48;
                    break;
                default:
                    return new SizeRequest(new Size(40, 40));
            }
            // Estimates the text size instead of measuring a native view. For example, a
            // 20-character Label at font size 14 is 20 × 7.7 = 154 wide and 14 × 1.3 = 18.2 high;
            // with a widthConstraint of 100 it wraps to 2 lines, 36.4 high.
            var charWidth = Math.Max(1, fontSize) * 0.55;
            var textWidth = (text?.Length ?? 0) * charWidth;
            var width = double.IsInfinity(widthConstraint) ? textWidth : Math.Min(textWidth, widthConstraint);
            var lines = width > 0 ? Math.Max(1, Math.Ceiling(textWidth / width)) : 1;
            return new SizeRequest(new Size(width, Math.Max(height, lines * fontSize * 1.3)));
        }
    }

    class LoopTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            var current = ++generation;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (current == generation)
                    SendSignals(-1);
                return current == generation;
            });
        }

        protected override void DisableTimer() => generation++;
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed screen metrics, where Android reads them from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 2.75;
    }

    class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, while Android Forms supplies system styles such as the body and
        /// title text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in PropertyStore.forms in the app's data folder, as the Android platform does.
    /// </summary>
    class AndroidDeserializer : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string FilePath => Path.Combine(Forms.DataFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(FilePath))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var copy = new Dictionary<string, object>(properties);
            using (var stream = File.Create(FilePath))
                serializer.WriteObject(stream, copy);
            return Task.CompletedTask;
        }
    }

    class FolderStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Forms.DataFolder, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
