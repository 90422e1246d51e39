// Stand-in for the phone the app runs on, set to pt-BR: starts the platform, answers alerts and
// action sheets with the taps a caller queued (the cancel button when none is queued), records
// links, toasts and cancelled pushes, holds what the camera sees, and registers the platform
// implementations of the app's DependencyService interfaces.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelriTia.Enum;
using BelriTia.Helpers;
using BelriTia.Interfaces;
using BelriTia.Service;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Aparelho
{
    public class Dialogo
    {
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public List<string> Botoes { get; set; }
        public string Resposta { get; set; }
    }

    public static class Telefone
    {
        private static Plataforma _plataforma;

        public static ConcurrentQueue<string> Toques { get; } = new ConcurrentQueue<string>();
        public static List<Dialogo> Dialogos { get; } = new List<Dialogo>();
        public static List<Uri> LinksAbertos { get; } = new List<Uri>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<long> PushesCancelados { get; } = new List<long>();
        public static List<Exception> Erros { get; } = new List<Exception>();

        /// <summary>What is in front of the camera for the next QR code scan; null cancels the scan.</summary>
        public static string CodigoNaCamera { get; set; }

        public static void Iniciar()
        {
            if (_plataforma != null)
                return;
            // A Brazilian phone: dates and numbers are read and shown in pt-BR on every thread.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            _plataforma = new Plataforma();
            Device.PlatformServices = _plataforma;
            Device.Info = new Tela();
            Device.SetIdiom(TargetIdiom.Phone);
            Settings.IsConnected = true;

            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new RecursosDoSistema());
            DependencyService.RegisterSingleton<IUtil>(new Preferencias());
            DependencyService.RegisterSingleton<IToast>(new Toast());
            DependencyService.RegisterSingleton<IQrCodeScanningService>(new Camera());
            DependencyService.RegisterSingleton<IPoliticaPrivacidade>(new PoliticaPrivacidade());
            DependencyService.RegisterSingleton<IPushCancel>(new Notificacoes());

            MessagingCenter.Subscribe<Page, AlertArguments>(_plataforma, Page.AlertSignalName, (pagina, alerta) =>
            {
                var resposta = Responder(alerta.Title, alerta.Message, alerta.Cancel, alerta.Accept, alerta.Cancel);
                _plataforma.BeginInvokeOnMainThread(() => alerta.SetResult(resposta != null && resposta == alerta.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_plataforma, Page.ActionSheetSignalName, (pagina, folha) =>
            {
                var botoes = new[] { folha.Destruction }.Concat(folha.Buttons).Concat(new[] { folha.Cancel }).ToArray();
                var resposta = Responder(folha.Title, null, folha.Cancel, botoes);
                _plataforma.BeginInvokeOnMainThread(() => folha.SetResult(resposta));
            });
        }

        private static string Responder(string titulo, string mensagem, string cancelar, params string[] botoes)
        {
            var opcoes = botoes.Where(x => x != null).Distinct().ToList();
            var resposta = Toques.TryDequeue(out var toque) && opcoes.Contains(toque) ? toque : cancelar;
            lock (Dialogos)
                Dialogos.Add(new Dialogo { Titulo = titulo, Mensagem = mensagem, Botoes = opcoes, Resposta = resposta });
            Console.WriteLine($"[alerta] {titulo} {mensagem} [{string.Join(" | ", opcoes)}] -> {resposta}");
            return resposta;
        }

        internal static void Abrir(Uri uri)
        {
            lock (LinksAbertos)
                LinksAbertos.Add(uri);
            Console.WriteLine($"[link] {uri}");
        }

        /// <summary>Runs the work on the main thread, as a tap does, and waits for it.</summary>
        public static Task Executar(Action acao) => _plataforma.Invocar(acao);

        public static async Task<T> Executar<T>(Func<T> funcao)
        {
            T resultado = default;
            await _plataforma.Invocar(() => resultado = funcao());
            return resultado;
        }

        /// <summary>Waits until the condition, read on the main thread, holds.</summary>
        public static async Task Aguardar(Func<bool> condicao, int segundos = 15)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!await Executar(condicao))
            {
                if (DateTime.Now > limite)
                    throw new TimeoutException("A condição esperada não aconteceu na tela do telefone. Erros: " + string.Join(" | ", Erros.Select(x => x.ToString())));
                await Task.Delay(50);
            }
        }

        /// <summary>The page on top of the screen, read on the main thread.</summary>
        public static Page PaginaNoTopo() => Plataforma.PaginasVisiveis().LastOrDefault();

        public static Task<Page> PaginaAtual() => Executar(PaginaNoTopo);

        /// <summary>Token and last CPF kept in a preferences file in the phone's data folder.</summary>
        private class Preferencias : IUtil
        {
            private static string Arquivo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "preferencias.json");

            private static Dictionary<string, string> Ler() =>
                File.Exists(Arquivo) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Arquivo)) : new Dictionary<string, string>();

            private static string Obter(string chave) => Ler().TryGetValue(chave, out var valor) ? valor : null;

            private static void Gravar(string chave, string valor)
            {
                lock (typeof(Preferencias))
                {
                    var valores = Ler();
                    if (valor == null)
                        valores.Remove(chave);
                    else
                        valores[chave] = valor;
                    Directory.CreateDirectory(Path.GetDirectoryName(Arquivo));
                    File.WriteAllText(Arquivo, JsonConvert.SerializeObject(valores));
                }
            }

            public string GetUserToken() => Obter("token");
            public void SetUserToken(string token) => Gravar("token", token);
            public void ClearUserToken() => Gravar("token", null);
            public string GetUltimoCPF() => Obter("ultimoCpf");
            public void SetUltimoCPF(string cpf) => Gravar("ultimoCpf", cpf);
            public void ClearUltimoCPF() => Gravar("ultimoCpf", null);
            public TipoDispositivoEnum Device() => TipoDispositivoEnum.Android;
        }

        /// <summary>The platform's own styles: none on this phone.</summary>
        private class RecursosDoSistema : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class Toast : IToast
        {
            public void ShowShortToast(string mensagem)
            {
                lock (Toasts)
                    Toasts.Add(mensagem);
                Console.WriteLine($"[toast] {mensagem}");
            }
        }

        /// <summary>The scan ends after the camera screen has opened, as on the phone.</summary>
        private class Camera : IQrCodeScanningService
        {
            public async Task<string> ScanAsync()
            {
                await Task.Delay(100);
                var codigo = CodigoNaCamera;
                CodigoNaCamera = null;
                return codigo;
            }
        }

        private class PoliticaPrivacidade : IPoliticaPrivacidade
        {
            public string FilePath() => "file:///android_asset/politica_privacidade.html";
        }

        private class Notificacoes : IPushCancel
        {
            public void CancelPush(long idNotificacao)
            {
                lock (PushesCancelados)
                    PushesCancelados.Add(idNotificacao);
            }
        }
    }
}
