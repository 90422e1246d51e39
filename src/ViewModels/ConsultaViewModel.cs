/*
 * Holds the search form for processes and protocols and sends its values to a results page. Two
 * tabs share the form. Tapping one makes it bold and visible and clears those settings on the
 * other, and the visible tab decides which page the search opens and which fields go with it. Each
 * field setter only stores the value and raises a change notice, so the search button's enabled
 * state changes only when ValidaFormulario is called.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ConsultaViewModel : ViewModelBase
    {
        #region Propriedades

        private string _numero;
        public string Numero
        {
            get { return _numero; }
            set { SetProperty(ref _numero, value); }
        }

        private string _ano;
        public string Ano
        {
            get { return _ano; }
            set { SetProperty(ref _ano, value); }
        }

        private string _nome;
        public string Nome
        {
            get { return _nome; }
            set { SetProperty(ref _nome, value); }
        }

        /// <summary>
        /// The process tab starts out selected, bold and visible, while the protocol tab starts out
        /// plain and hidden.
        /// </summary>
        private FontAttributes _processoAttributes = FontAttributes.Bold;
        public FontAttributes ProcessoAttributes
        {
            get { return _processoAttributes; }
            set { SetProperty(ref _processoAttributes, value); }
        }

        private bool _processoVisible = true;
        public bool ProcessoVisible
        {
            get { return _processoVisible; }
            set { SetProperty(ref _processoVisible, value); }
        }

        private FontAttributes _protocoloAttributes;
        public FontAttributes ProtocoloAttributes
        {
            get { return _protocoloAttributes; }
            set { SetProperty(ref _protocoloAttributes, value); }
        }

        private bool _protocoloVisible = false;
        public bool ProtocoloVisible
        {
            get { return _protocoloVisible; }
            set { SetProperty(ref _protocoloVisible, value); }
        }

        private string _procurador;
        public string Procurador
        {
            get { return _procurador; }
            set { SetProperty(ref _procurador, value); }
        }

        private string _cpf;
        public string Cpf
        {
            get { return _cpf; }
            set { SetProperty(ref _cpf, value); }
        }

        private string _oabProcurador;
        public string OabProcurador
        {
            get { return _oabProcurador; }
            set { SetProperty(ref _oabProcurador, value); }
        }

        /// <summary>
        /// This starts out false, so the search cannot run until ValidaFormulario finds a usable
        /// route.
        /// </summary>
        private bool _botaoHabilitado = false;
        public bool BotaoHabilitado
        {
            get { return _botaoHabilitado; }
            set { SetProperty(ref _botaoHabilitado, value); }
        }

        /// <summary>
        /// This is evaluated once, when the view model is created. A later login or logout does not
        /// change it unless the property is set again.
        /// </summary>
        private bool _acompanhamentoVisible = Settings.UsuarioLogado != null;
        public bool AcompanhamentoVisible
        {
            get { return _acompanhamentoVisible; }
            set { SetProperty(ref _acompanhamentoVisible, value); }
        }

        #endregion

        #region Comandos
        public Command PesquisarCommand { get; set; }
        public Command TapProcessoCommand { get; set; }
        public Command TapProtocoloCommand { get; set; }
        public Command AcompanhamentosCommand { get; set; }
        #endregion

        #region Construtor

        public ConsultaViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Processos e Protocolos";

            VoltarCommand = new Command(async () => await ExecuteVoltar());
            // Each command runs its method through CommandBase and passes itself along. It can
            // execute only while IsNotBusy is true.
            PesquisarCommand = new Command(async () => await CommandBase(PesquisarExecute, PesquisarCommand), () => IsNotBusy);
            TapProcessoCommand = new Command(async () => await CommandBase(TapProcessoExecute, TapProcessoCommand), () => IsNotBusy);
            TapProtocoloCommand = new Command(async () => await CommandBase(TapProtocoloExecute, TapProtocoloCommand), () => IsNotBusy);
            AcompanhamentosCommand = new Command(async () => await CommandBase(ExecuteAcompanhamentos, AcompanhamentosCommand), () => IsNotBusy);
        }

        #endregion

        public void ValidaFormulario()
        {
            // The button stays disabled only when every search route is missing. These are: a
            // number with a four-digit year no later than this year; a name or lawyer; a CPF that
            // passes Util.IsCpf; or an OAB number. Any one valid route enables it. For example,
            // Ano "2025" when the current year is 2024 does not count, nor does a four-character year
            // that is not numeric. Evaluation stops early when Ano or Numero is empty.
            BotaoHabilitado = ((string.IsNullOrEmpty(Ano) || string.IsNullOrEmpty(Numero) || Ano.Length != 4 || !int.TryParse(Ano, out int ano) || (ano > DateTime.Today.Year)) && (string.IsNullOrEmpty(Nome) && string.IsNullOrEmpty(Procurador)) && (string.IsNullOrEmpty(Cpf) || (!Util.IsCpf(Cpf))) && string.IsNullOrEmpty(OabProcurador)) ? false : true;
        }

        #region Métodos

        /// <summary>
        /// Numero and Ano are always sent. In process mode the name, lawyer, CPF and OAB fields are
        /// added and the process results page opens. In protocol mode only the number and year go
        /// to the protocol details page. Empty fields are still added, carrying null or empty
        /// values.
        /// </summary>
        private async Task PesquisarExecute()
        {
            var parametros = new NavigationParameters();
            parametros.Add("Numero", Numero);
            parametros.Add("Ano", Ano);

            if (ProcessoVisible)
            {
                parametros.Add("Nome", Nome);
                parametros.Add("Procurador", Procurador);
                parametros.Add("Cpf", Cpf);
                parametros.Add("OabProcurador", OabProcurador);

                await NavigationService.NavigateAsync("ResultadoConsultaProcessoPage", parametros);
            }
            else
            {
                await NavigationService.NavigateAsync("DetalhesProtocolo", parametros);
            }
        }

        /// <summary>
        /// Opens the follow-up page without any navigation parameters.
        /// </summary>
        private async Task ExecuteAcompanhamentos()
        {
            await NavigationService.NavigateAsync("AcompanhamentosPage");
        }

        /// <summary>
        /// Switches to process mode. All four properties are set together so the two tabs never
        /// both show as selected. The method has no awaits and completes at once.
        /// </summary>
        private async Task TapProcessoExecute()
        {
            ProcessoAttributes = FontAttributes.Bold;
            ProcessoVisible = true;
            ProtocoloAttributes = FontAttributes.None;
            ProtocoloVisible = false;
        }

        /// <summary>
        /// This mirrors the process tap: the protocol tab becomes bold and visible and the process
        /// tab plain and hidden. As a result, the next search goes to the protocol details page.
        /// </summary>
        private async Task TapProtocoloExecute()
        {
            ProcessoAttributes = FontAttributes.None;
            ProcessoVisible = false;
            ProtocoloAttributes = FontAttributes.Bold;
            ProtocoloVisible = true;
        }

        #endregion
    }
}
