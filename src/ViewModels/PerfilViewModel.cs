/*
 * Backs the profile screen. It copies the logged-in user's name, CPF, e-mail and photo from
 * Settings into properties, and wires commands that open the password, functional identity,
 * personalization and follow-up pages or log the user out. The data is read once in the
 * constructor, which expects Settings.UsuarioLogado to be set. Logging out is delegated to the
 * base class, and the app returns to the navigation root when the base class reports success.
 */
using System;
using System.Threading.Tasks;
using BelriTia.Helpers;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Events;
using Prism.Mvvm;
using System.IO;

namespace BelriTia.ViewModels
{
    public class PerfilViewModel : ViewModelBase
    {
        private string _userNomeCompleto;

        /// <summary>
        /// Name, CPF and e-mail raise no change notification, so the view sees only the values they
        /// hold when it binds.
        /// </summary>
        public string UserNomeCompleto
        {
            get { return _userNomeCompleto; }
            set { _userNomeCompleto = value; }
        }

        private string _userCpf;

        public string UserCpf
        {
            get { return _userCpf; }
            set { _userCpf = value; }
        }

        private string _userEmail;

        public string UserEmail
        {
            get { return _userEmail; }
            set { _userEmail = value; }
        }

        /// <summary>
        /// Starts as the placeholder image resource and keeps it when the user has no photo.
        /// </summary>
        private ImageSource _userImage = "ic_perfil_placeholder";

        public ImageSource UserImage
        {
            get { return _userImage; }
            set
            {
                SetProperty(ref _userImage, value);
            }
        }


        public Command PersonalizacaoCommand { get; set; }
        public Command AcompanhamentosCommand { get; set; }
        public Command AlterarSenhaCommand { get; set; }
        public Command IdentidadeFuncionalCommand { get; set; }

        public PerfilViewModel(INavigationService navigationService) : base(navigationService, true)
        {

            TituloNavbar = "Perfil";

            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });

            AlterarSenhaCommand = new Command(async () =>
            {
                await ExecuteAlterarSenha();
            });

            PersonalizacaoCommand = new Command(async () =>
            {
                await ExecutePersonalizacao();
            });


            AcompanhamentosCommand = new Command(async () =>
            {
                await ExecuteAcompanhamentos();
            });


            // Runs through CommandBase and can run only while IsNotBusy.
            SairCommand = new Command(async () =>
            {
                await CommandBase(ExecuteSair, SairCommand);
            },
           () => IsNotBusy);

            IdentidadeFuncionalCommand = new Command(async () =>
            {
                await ExecuteIdentidadeFuncional();
            });

            // Fills the profile fields before the page binds to this view model.
            CarregaDadosPerfil();

        }

        private async Task ExecuteAlterarSenha()
        {
            await NavigationService.NavigateAsync(nameof(AlterarSenhaPage));
        }

        private async Task ExecuteIdentidadeFuncional()
        {
            await NavigationService.NavigateAsync(nameof(IdentidadeFuncionalPage));
        }

        private async Task ExecutePersonalizacao()
        {
            await NavigationService.NavigateAsync(nameof(ItemPersonalizacaoPage));
        }

        private async Task ExecuteAcompanhamentos()
        {
            await NavigationService.NavigateAsync(nameof(AcompanhamentosPage));
        }

        /// <summary>
        /// Starts the base logout without awaiting and reports true at once; the real outcome is
        /// handled in the continuation.
        /// </summary>
        public override Task<bool> ExecuteSair()
        {
            base.ExecuteSair().ContinueWith((r) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only a completed base call that returned true sends the app back to the root
                    // page; a fault or a false result leaves the profile open.
                    if (r.Status == TaskStatus.RanToCompletion)
                    {
                        if (r.Result)
                        {
                            NavigationService.GoBackToRootAsync();
                        }
                    }
                });
            });
            return Task.FromResult(true);
        }

        public void CarregaDadosPerfil()
        {
            UserNomeCompleto = Settings.UsuarioLogado.NomeCompleto;
            UserCpf = Settings.UsuarioLogado.Cpf;
            UserEmail = Settings.UsuarioLogado.Email;
            // The stream factory wraps the stored photo bytes in a new MemoryStream each time the
            // image source asks for one.
            UserImage = (Settings.UsuarioLogado.Foto == null) ? UserImage : ImageSource.FromStream(() => new MemoryStream(Settings.UsuarioLogado.Foto));
        }

    }
}
