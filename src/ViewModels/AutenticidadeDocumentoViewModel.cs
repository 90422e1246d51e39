/*
 * Scans a QR code through the platform scanning service and takes a document code from it. It then
 * queries a REST endpoint for that document's authenticity and exposes the result as bindable
 * properties for the page. The constructor starts DataBind without awaiting it, so scanning begins
 * as soon as the view model is built. All property updates after the web call are sent to the UI
 * thread. A cancelled, failed or empty scan navigates back instead of querying.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.Service;
using Xamarin.Forms;
using Refit;
using BelriTia.ServiceApi.Interface;

namespace BelriTia.ViewModels
{
    public class AutenticidadeDocumentoViewModel : ViewModelBase
    {
        public int Page { get; set; } = 1;

        /// <summary>
        /// Each pair holds a signature's key and a display text with its signing time. The list is
        /// created empty in the constructor, and DataBind only ever appends to it.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> _assinaturas;

		public AutenticidadeDocumentoViewModel(INavigationService navigationService) : base(navigationService, true)
		{
			TituloNavbar = "Autenticidade de documentos";
			// Created before DataBind starts, so the foreach in the success path always has a
			// non-null collection to add to.
			Assinaturas = new ObservableCollection<KeyValuePair<string, string>>();

			VoltarCommand = new Command(async () =>  await ExecuteVoltar());

			DataBind();
		}

		public ObservableCollection<KeyValuePair<string, string>> Assinaturas
		{
			get { return _assinaturas; }
			set
			{
				_assinaturas = value;
				RaisePropertyChanged("Assinaturas");
			}
		}

        private string _certidaoNegativa;
		public string CertidaoNegativa
		{
			get { return _certidaoNegativa; }
			set
			{
				_certidaoNegativa = value;
				RaisePropertyChanged("CertidaoNegativa");
			}
		}
		private string _codigo;
		public string Codigo
		{
			get { return _codigo; }
			set
			{
				_codigo = value;
				RaisePropertyChanged("Codigo");
			}
		}
		private string _numeroCompleto;
		public string NumeroCompleto
		{
			get { return _numeroCompleto; }
			set
			{
				_numeroCompleto = value;
				RaisePropertyChanged("NumeroCompleto");
			}
		}

		private string _mensagem;
		public string Mensagem
		{
			get { return _mensagem; }
			set
			{
				_mensagem = value;
				RaisePropertyChanged("Mensagem");
			}
		}

		private string _certidaoRegularidade;
		public string CertidaoRegularidade
		{
			get { return _certidaoRegularidade; }
			set
			{
				_certidaoRegularidade = value;
				RaisePropertyChanged("CertidaoRegularidade");
			}
		}

		private string _possuiAssinaturas;
		public string PossuiAssinaturas
		{
			get { return _possuiAssinaturas; }
			set
			{
				_possuiAssinaturas = value;
				RaisePropertyChanged("PossuiAssinaturas");
			}
		}

		private bool _exibeNumeroCompleto;
		public bool ExibeNumeroCompleto
		{
			get => _exibeNumeroCompleto;
			set
			{
				_exibeNumeroCompleto = value;
				RaisePropertyChanged("ExibeNumeroCompleto");
			}
		}
		private bool _exibeMensagem;
		public bool ExibeMensagem
		{
			get => _exibeMensagem;
			set
			{
				_exibeMensagem = value;
				RaisePropertyChanged("ExibeMensagem");
			}
		}
		private bool _sucesso;
		public bool Sucesso
		{
			get => _sucesso;
			set
			{
				_sucesso = value;
				RaisePropertyChanged("Sucesso");
			}
		}
		private bool _exibeCertidaoNegativa;
		public bool ExibeCertidaoNegativa
		{
			get => _exibeCertidaoNegativa;
			set
			{
				_exibeCertidaoNegativa = value;
				RaisePropertyChanged("ExibeCertidaoNegativa");
			}
		}
		private bool _exibeAssinaturas;
		public bool ExibeAssinaturas
		{
			get => _exibeAssinaturas;
			set
			{
				_exibeAssinaturas = value;
				RaisePropertyChanged("ExibeAssinaturas");
			}
		}
		private bool _exibeCertidaoRegularidade;
		public bool ExibeCertidaoRegularidade
		{
			get => _exibeCertidaoRegularidade;
			set
			{
				_exibeCertidaoRegularidade = value;
				RaisePropertyChanged("ExibeCertidaoRegularidade");
			}
		}

        private bool _noRecords;
        public bool NoRecords
        {
            get => _noRecords;
            set
            {
                _noRecords = value;
                RaisePropertyChanged("NoRecords");
            }
        }

        public bool EndRecords { get; set; }
		

		public async Task DataBind()
		{
			var qrCodeScanningService = DependencyService.Get<IQrCodeScanningService>();

			string result = null;

			// ContinueWith runs whether the scan completes, faults or is cancelled, and only a
			// completed scan sets result. A faulted or cancelled scan therefore leaves result null
			// and ends in GoBackAsync instead of throwing here.
			await qrCodeScanningService.ScanAsync().ContinueWith(r =>
			{
				if (r.Status == TaskStatus.RanToCompletion)
                    result = r.Result;
			});

			if (!string.IsNullOrEmpty(result))
			{
				// The busy flag is raised only once there is a code to query. The finally block
				// below clears it on the UI thread.
				IsBusy = true;
				// Takes the text after the first '='; a result with no '=' is the code itself.
				var codigo = result.Contains("=") ? result.Split('=')[1] : result;

				// The request runs on a thread-pool task, so every property change inside it goes
				// through BeginInvokeOnMainThread.
				await Task.Run(async () =>
				{
					try
					{
						// Refit builds the IAutenticidade client over the shared App.httpClient. A
						// faulted or cancelled request reaches the continuation with a status
						// other than RanToCompletion and takes the else branch, so request errors
						// show the failure message instead of reaching the catch.
						await RestService.For<IAutenticidade>(App.httpClient).GetConsultaAutenticidade(codigo).ContinueWith(r =>
						{
							if (r.Status == TaskStatus.RanToCompletion)
							{
								var documento = r.Result;
								Device.BeginInvokeOnMainThread(() =>
								{
									CertidaoNegativa = documento.CertidaoNegativa;
									CertidaoRegularidade = documento.CertidaoRegularidade;
									Mensagem = documento.Mensagem;
									ExibeAssinaturas = documento.Assinaturas.Any();
									ExibeCertidaoNegativa = !string.IsNullOrEmpty(CertidaoNegativa);
									ExibeCertidaoRegularidade = !string.IsNullOrEmpty(CertidaoRegularidade);
									// A message is shown only for a successful lookup that has
									// text. For an unsuccessful lookup the text is still stored in
									// Mensagem, but NoRecords is set instead.
									ExibeMensagem = !string.IsNullOrEmpty(Mensagem) && documento.Sucesso;
									Sucesso = documento.Sucesso;
									NumeroCompleto = documento.NumeroCompleto;
									ExibeNumeroCompleto = !string.IsNullOrEmpty(NumeroCompleto);
									Codigo = codigo;
									// Zero or one signature selects the singular sentence; two or
									// more select the plural one.
									PossuiAssinaturas = documento.Assinaturas.Count <= 1 ?  "Este documento possui a seguinte assinatura digital:" : "Este documento possui as seguintes assinaturas digitais:";
                                    foreach (var item in documento.Assinaturas)
									{
										// The signing time is formatted as day/month/year followed
										// by 24-hour hours and minutes.
										Assinaturas.Add(new KeyValuePair<string, string>(item.Key, $"Assinado digitalmente em {item.Value.ToString("dd/MM/yyyy HH:mm")}"));
                                    }

									NoRecords = !documento.Sucesso;
                                });                        
							}
							else
							{
								// These run on the UI thread, like the success path.
								Device.BeginInvokeOnMainThread(() =>
								{
									// Only the message and the no-records flag change here; the
									// earlier properties keep their values.
									Mensagem = "Não foi possível realizar a consulta do documento";
									NoRecords = true;
								});
							}
						});
					}
					catch { }
					finally
					{
						// Runs once the continuation has queued its UI work, and also after any
						// exception, so the busy indicator clears on every path that reached the
						// query.
						Device.BeginInvokeOnMainThread(() =>
						{
							IsBusy = false;
						});
					}
				});
			}
			else
			{
				// Reached when the scan was cancelled, failed or returned an empty string; the
				// page is popped without any query.
				await NavigationService.GoBackAsync();
			}
		}
    }
}
