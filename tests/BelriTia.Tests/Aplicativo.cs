using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aparelho;
using Api;
using BelriTia.Helpers;
using BelriTia.ServiceApi;
using BelriTia.ViewModels;
using BelriTia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BelriTia.Tests
{
    [CollectionDefinition("App", DisableParallelization = true)]
    public class ColecaoApp
    {
    }

    /// <summary>
    /// The app as a person meets it: a new API stand-in on 127.0.0.1, the phone stand-in with an empty
    /// data folder, and App started on it. Each test begins from a new installation.
    /// </summary>
    public abstract class Aplicativo : IAsyncLifetime
    {
        public const string CpfCidadao = "529.982.247-25";
        public const string SenhaCidadao = "Cidadao@2024";
        public const string CpfServidor = "111.444.777-35";
        public const string SenhaServidor = "Servidor@2024";

        protected Servidor Servidor { get; private set; }

        private string _pastaDados;

        public async Task InitializeAsync()
        {
            _pastaDados = Path.Combine(Path.GetTempPath(), "belritia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_pastaDados);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _pastaDados);

            Servidor = Servidor.Criar(new[] { "--urls", "http://127.0.0.1:0" });
            await Servidor.App.StartAsync();
            Endpoints.ListaBaseUrl[Endpoints.LOCAL] = Servidor.Endereco;
            Endpoints.BaseUrl = Servidor.Endereco;

            Telefone.Iniciar();
            while (Telefone.Toques.TryDequeue(out _)) { }
            await Reabrir();
        }

        public async Task DisposeAsync()
        {
            await Servidor.App.StopAsync();
            await Telefone.Executar(() => Settings.UsuarioLogado = null);
            Settings.IsConnected = true;
            Directory.Delete(_pastaDados, true);
        }

        /// <summary>Starts the app again on the same phone, as after closing it.</summary>
        protected async Task Reabrir()
        {
            await Telefone.Executar(() =>
            {
                Settings.UsuarioLogado = null;
                new App();
            });
        }

        protected static TabbedPage Abas => (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;

        protected static Page PaginaAtualSincrona() => Telefone.PaginaNoTopo();

        /// <summary>Waits for a page of the type on top of the screen and gives its view model.</summary>
        protected static async Task<TViewModel> Tela<TPagina, TViewModel>() where TPagina : Page
        {
            try
            {
                await Telefone.Aguardar(() => PaginaAtualSincrona() is TPagina);
            }
            catch (TimeoutException e)
            {
                throw new TimeoutException($"Esperava {typeof(TPagina).Name}, a tela mostra {(await Telefone.PaginaAtual()).GetType().Name}. {e.Message}");
            }
            return await Telefone.Executar(() => (TViewModel)PaginaAtualSincrona().BindingContext);
        }

        private static IEnumerable<Element> Descendentes(Element elemento) =>
            ((IElementController)elemento).LogicalChildren.SelectMany(x => new[] { x }.Concat(Descendentes(x)));

        /// <summary>The list on the screen (the n-th when the page has several).</summary>
        protected static ListView Lista(int n = 0) => Descendentes(PaginaAtualSincrona()).OfType<ListView>().ElementAt(n);

        /// <summary>The button with the text on the screen.</summary>
        protected static Button Botao(string texto) => Descendentes(PaginaAtualSincrona()).OfType<Button>().First(x => x.Text == texto);

        /// <summary>Taps a row of the list on the screen, as the list's renderer reports it.</summary>
        protected static Task TocarItem(int indice, int lista = 0) => Telefone.Executar(() => Lista(lista).NotifyRowTapped(indice, null));

        /// <summary>Scrolls the list on the screen to its last row.</summary>
        protected static Task RolarAteOFim() => Telefone.Executar(() =>
        {
            var lista = Lista();
            var itens = (IList)lista.ItemsSource;
            lista.SendCellAppearing(((ITemplatedItemsView<Cell>)lista).TemplatedItems[itens.Count - 1]);
        });

        protected static Task Executar(Command comando) => Telefone.Executar(() => comando.Execute(null));

        protected static Task Voltar() => Telefone.Executar(async () =>
        {
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                await Application.Current.MainPage.Navigation.PopModalAsync();
            else
                await PaginaAtualSincrona().Navigation.PopAsync();
        });

        /// <summary>Waits for an alert or action sheet whose title or message holds the text.</summary>
        protected static async Task<Dialogo> Dialogo(string texto)
        {
            Dialogo dialogo = null;
            try
            {
                await Telefone.Aguardar(() =>
                {
                    lock (Telefone.Dialogos)
                        dialogo = Telefone.Dialogos.LastOrDefault(x => (x.Titulo + " " + x.Mensagem).Contains(texto));
                    return dialogo != null;
                });
            }
            catch (TimeoutException)
            {
                lock (Telefone.Dialogos)
                    throw new TimeoutException($"Nenhum alerta com \"{texto}\"; alertas: " + string.Join(" | ", Telefone.Dialogos.Select(x => x.Titulo + ": " + x.Mensagem)));
            }
            return dialogo;
        }

        /// <summary>Logs in through the Login tab as the person does and waits for the session.</summary>
        protected async Task Entrar(string cpf, string senha)
        {
            var login = await Telefone.Executar(() => App.loginViewModel);
            await Telefone.Executar(() =>
            {
                login.Login = cpf;
                login.Senha = senha;
                login.HabilitaBotao();
            });
            await Executar(login.EntrarCommand);
            await Telefone.Aguardar(() => Settings.UsuarioLogado != null && Abas.Children[2].Title == "Notificações");
        }

        /// <summary>Ends the session with Sair → Sim and waits for the Login tab.</summary>
        protected static async Task Sair()
        {
            Telefone.Toques.Enqueue("Sim");
            await Executar(await Telefone.Executar(() => App.telaInicialViewModel.SairCommand));
            await Telefone.Aguardar(() => Settings.UsuarioLogado == null && Abas.Children[2].Title == "Login");
        }
    }
}
