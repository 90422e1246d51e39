// Stand-in for the phone's Xamarin.Forms platform: one main thread that runs queued work in order,
// timers, named font sizes, links opened (recorded), and a page life cycle like a renderer's: after
// each piece of work the page shown is worked out again, and the pages that became visible get
// Appearing while the ones hidden get Disappearing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

namespace Aparelho
{
    internal class Plataforma : IPlatformServices
    {
        private readonly BlockingCollection<Action> _fila = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private List<Page> _visiveis = new List<Page>();

        public Plataforma()
        {
            _thread = new Thread(Executar) { IsBackground = true, Name = "Principal" };
            _thread.Start();
        }

        private void Executar()
        {
            SynchronizationContext.SetSynchronizationContext(new Contexto(this));
            foreach (var acao in _fila.GetConsumingEnumerable())
            {
                try
                {
                    acao();
                }
                catch (Exception e)
                {
                    // An exception from queued work is recorded and printed here, and the loop
                    // goes on to the next action, whereas on a phone an exception left unhandled
                    // on the main thread ends the app.
                    Telefone.Erros.Add(e);
                    Console.Error.WriteLine(e);
                }
                AtualizarPaginas();
            }
        }

        private class Contexto : SynchronizationContext
        {
            private readonly Plataforma _plataforma;

            public Contexto(Plataforma plataforma)
            {
                _plataforma = plataforma;
            }

            public override void Post(SendOrPostCallback d, object state) => _plataforma.BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_plataforma.IsInvokeRequired)
                    _plataforma.Invocar(() => d(state)).Wait();
                else
                    d(state);
            }
        }

        public Task Invocar(Action acao)
        {
            var fim = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    acao();
                    fim.SetResult(true);
                }
                catch (Exception e)
                {
                    fim.SetException(e);
                }
            });
            return fim.Task;
        }

        /// <summary>
        /// The pages on screen: the top modal (or MainPage) and, through NavigationPage and
        /// TabbedPage, each current page inside it.
        /// </summary>
        public static List<Page> PaginasVisiveis()
        {
            var paginas = new List<Page>();
            var raiz = Application.Current?.MainPage;
            var pagina = raiz?.Navigation.ModalStack.LastOrDefault() ?? raiz;
            while (pagina != null)
            {
                paginas.Add(pagina);
                pagina = pagina is NavigationPage navegacao ? navegacao.CurrentPage
                       : pagina is MultiPage<Page> abas ? abas.CurrentPage
                       : null;
            }
            return paginas;
        }

        /// <summary>Set by a renderer once a page has a native view; alerts wait for it.</summary>
        private static readonly PropertyInfo Renderizada = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private void AtualizarPaginas()
        {
            var visiveis = PaginasVisiveis();
            if (visiveis.SequenceEqual(_visiveis))
                return;
            var anteriores = _visiveis;
            _visiveis = visiveis;
            foreach (var pagina in anteriores.Except(visiveis).Reverse())
                pagina.SendDisappearing();
            foreach (var pagina in visiveis.Except(anteriores))
            {
                Renderizada.SetValue(pagina, true);
                pagina.SendAppearing();
            }
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _thread;

        /// <summary>
        /// Always Light in this stub, while Xamarin.Forms on a phone reports the theme the system
        /// is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _fila.Add(action);

        public Ticker CreateTicker() => new Relogio(this);

        private class Relogio : Ticker
        {
            private readonly Plataforma _plataforma;
            private Timer _timer;

            public Relogio(Plataforma plataforma)
            {
                _plataforma = plataforma;
            }

            /// <summary>
            /// Frames come every 16 ms from a plain timer here, posted to the queue like any other
            /// work, while the Android ticker follows the display's animation frames.
            /// </summary>
            protected override void EnableTimer() =>
                _timer = new Timer(_ => _plataforma.BeginInvokeOnMainThread(() => SendSignals(16)), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(x => x.ToString("x2")));

        /// <summary>Android's sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var cliente = new HttpClient())
                return new MemoryStream(await cliente.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento();

        /// <summary>The app's storage (where images are cached): a folder in the phone's data folder.</summary>
        private class Armazenamento : IIsolatedStorageFile
        {
            private static string Caminho(string path) =>
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ".armazenamento", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Caminho(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
        }

        public void OpenUriAction(Uri uri) => Telefone.Abrir(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => _fila.CompleteAdding();

        /// <summary>Nothing is drawn on this phone, so views have no measured size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(Size.Zero);
    }

    /// <summary>
    /// Fixed screen figures in this stub, whereas on a phone Xamarin.Forms reads them from the
    /// device's display, so they follow the hardware and change when the screen rotates.
    /// </summary>
    internal class Tela : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(392.7, 850.9);

        public override double ScalingFactor => 2.75;
    }
}
