/*
 * Shows the signed-in user's functional ID as three images (front, back and QR code), preferring a
 * copy stored in the local Realm database. The constructor sets the title, the iOS safe-area
 * margin and the QR width, then starts DataBind without awaiting it. DataBind uses the stored
 * record when it matches the current user and server type. Otherwise it downloads the images,
 * stores them and binds them, or shows an alert and navigates back on failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.DatabaseModel;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class IdentidadeFuncionalViewModel : ViewModelBase
    {

        /// <summary>
        /// Stays zero on every platform except iOS, where the constructor copies the safe-area
        /// insets so the content stays inside the safe area.
        /// </summary>
        private Thickness _pageMargin = new Thickness(0);
        public Thickness PageMargin
        {
            get => _pageMargin;
            set => SetProperty(ref _pageMargin, value);
        }

        private ImageSource _frente;
        public ImageSource Frente
        {
            get => _frente;
            set => SetProperty(ref _frente, value);
        }

        private ImageSource _verso;
        public ImageSource Verso
        {
            get => _verso;
            set => SetProperty(ref _verso, value);
        }

        private ImageSource _qrCode;
        public ImageSource QrCode
        {
            get => _qrCode;
            set => SetProperty(ref _qrCode, value);
        }

        private double _qrCodeWidth;
        public double QrCodeWidth
        {
            get => _qrCodeWidth;
            set => SetProperty(ref _qrCodeWidth, value);
        }

        IPageDialogService dialogService;
        public IdentidadeFuncionalViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, true)
        {
            TituloNavbar = "Identidade funcional";

            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });

            this.dialogService = dialogService;

            if (Device.RuntimePlatform == Device.iOS)
            {
                PageMargin = new Thickness(App.safeAreaInsets.Left,
                    App.safeAreaInsets.Top,
                    App.safeAreaInsets.Right,
                    App.safeAreaInsets.Bottom);
            }

            // Read once from the main page width at construction; later size changes are not
            // followed here.
            QrCodeWidth = Application.Current.MainPage.Width;
            DataBind();
        }
        /// <summary>
        /// Declared async void, so callers cannot await it and the constructor returns before the
        /// images are set.
        /// </summary>
        public async void DataBind()
        {
            IsBusy = true;

            var identidadeFuncional = App.realmDB.All<DatabaseModel.IdentidadeFuncional>().Where(x => x.IdUsuario == Settings.UsuarioLogado.Id).FirstOrDefault();
            // A stored record whose TipoServidor differs from the current user's is downloaded
            // again; a matching one is shown without any network call.
            if (identidadeFuncional != null && Settings.UsuarioLogado.TipoServidor == identidadeFuncional.TipoServidor)
            {
                var bytesFrente = identidadeFuncional.Frente;
                // The bytes are copied into a local so the lambda captures the array rather than
                // the Realm object. FromStream takes a factory, so each call opens a new
                // MemoryStream over the same bytes and the image can be loaded again after an
                // earlier stream is consumed.
                Frente = ImageSource.FromStream(() => new MemoryStream(bytesFrente));

                var bytesVerso = identidadeFuncional.Verso;
                Verso = ImageSource.FromStream(() => new MemoryStream(bytesVerso));

                var bytesQrCode = identidadeFuncional.QrCode;
                QrCode = ImageSource.FromStream(() => new MemoryStream(bytesQrCode));

                IsBusy = false;
                return;
            }

            await Task.Run(async () =>
            {
                try
                {
                    await RestService.For<IUsuario>(App.httpClient)
                        .GetIdentidadeFuncional().ContinueWith(r =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Indexes 0 to 2 are read below, so a response with fewer than three
                                // images is a failure; only the first image is checked for content.
                                if (r.Status == TaskStatus.RanToCompletion && r.Result.ImageByte.Count > 2 && r.Result.ImageByte[0].Length > 0)
                                {
                                    identidadeFuncional = new DatabaseModel.IdentidadeFuncional
                                    {
                                        IdUsuario = Settings.UsuarioLogado.Id,
                                        TipoServidor = r.Result.TipoServidor,
                                        Frente = r.Result.ImageByte[0],
                                        Verso = r.Result.ImageByte[1],
                                        QrCode = r.Result.ImageByte[2]
                                    };

                                    using (var transaction = App.realmDB.BeginWrite())
                                    {
                                        // Passing true tells Realm to update an object with the
                                        // same primary key instead of rejecting it as a duplicate.
                                        App.realmDB.Add(identidadeFuncional, true);
                                        transaction.Commit();
                                    }

                                    var bytesFrente = identidadeFuncional.Frente;
                                    Frente = ImageSource.FromStream(() => new MemoryStream(bytesFrente));

                                    var bytesVerso = identidadeFuncional.Verso;
                                    Verso = ImageSource.FromStream(() => new MemoryStream(bytesVerso));

                                    var bytesQrCode = identidadeFuncional.QrCode;
                                    QrCode = ImageSource.FromStream(() => new MemoryStream(bytesQrCode));
                                }
                                else
                                {
                                    // Any failure, including a missing or empty first image, shows
                                    // this alert and leaves the page, since there is nothing to
                                    // display.
                                    await dialogService.DisplayAlertAsync("Atenção",
                                            "Não foi possível obter a identidade funcional. Necessário uma conexão com a internet.", "OK");

                                    await NavigationService.GoBackAsync();
                                }

                                IsBusy = false;
                            });
                        });
                }
                catch (Exception)
                {
                    // This runs on the worker thread started by Task.Run, not on the UI thread.
                    IsBusy = false;
                }
            });
        }
    }
}
