using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.Helpers;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
	/// <summary>
	/// Alterar senha view model.
	/// </summary>
	public class AlterarSenhaViewModel : ViewModelBase
    {
		private string _senhaAtual;

		/// <summary>
		/// Gets or sets the token.
		/// </summary>
		/// <value>The token.</value>
		public string Token { get; set; }

		/// <summary>
		/// Gets or sets the senha atual.
		/// </summary>
		/// <value>The senha atual.</value>
		public string SenhaAtual 
		{
			get => _senhaAtual;
			set => SetProperty(ref _senhaAtual, value);
		}

		private string _senha;

		/// <summary>
		/// Gets or sets the senha.
		/// </summary>
		/// <value>The senha.</value>
		public string Senha 
		{
			get => _senha;
			set => SetProperty(ref _senha, value);
		}

		private bool _botaoHabilitado;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="T:BelriTia.ViewModels.AlterarSenhaViewModel"/> botao habilitado.
		/// </summary>
		/// <value><c>true</c> if botao habilitado; otherwise, <c>false</c>.</value>
		public bool BotaoHabilitado 
		{
			get => _botaoHabilitado;
			set => SetProperty(ref _botaoHabilitado, value);
		}

		private bool _progressVisible;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="T:BelriTia.ViewModels.AlterarSenhaViewModel"/> progress visible.
		/// </summary>
		/// <value><c>true</c> if progress visible; otherwise, <c>false</c>.</value>
		public bool ProgressVisible 
		{
			get => _progressVisible;
			set => SetProperty(ref _progressVisible, value);
		}

		private float _progressValue;

		/// <summary>
		/// Gets or sets the progress value.
		/// </summary>
		/// <value>The progress value.</value>
		public float ProgressValue 
		{
			get => _progressValue;
			set => SetProperty(ref _progressValue, value);
		}

		private Color _progressColor = Color.Red;

		/// <summary>
		/// Gets or sets the color of the progress.
		/// </summary>
		/// <value>The color of the progress.</value>
		public Color ProgressColor 
		{
			get => _progressColor;
			set => SetProperty(ref _progressColor, value);
		}

		/// <summary>
		/// Gets or sets the cadastrar command.
		/// </summary>
		/// <value>The cadastrar command.</value>
		public Command CadastrarCommand { get; set; }

		readonly IPageDialogService _pageDialogService;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:BelriTia.ViewModels.AlterarSenhaViewModel"/> class.
		/// </summary>
		/// <param name="navigationService">Navigation service.</param>
		/// <param name="pageDialogService">Page dialog service.</param>
		public AlterarSenhaViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, true)
        {
			_pageDialogService = pageDialogService;

			TituloNavbar = "Alterar senha";

			// The command can execute only while IsNotBusy is true.
			CadastrarCommand = new Command(async () => await CommandBase(CadastrarExecute, CadastrarCommand),() => IsNotBusy);

			VoltarCommand = new Command(async () =>
			{
				await ExecuteVoltar();
			});
        }

		async Task CadastrarExecute()
        {
			// Set before the request so IsNotBusy stays false until a result is handled.
			IsBusy = true;

			// ContinueWith runs whether the request succeeds or fails, so server errors arrive as
			// the task's status and exception rather than being thrown here.
			await Task.Run(async () => 
			{
				try
				{
					var service = RestService.For<IUsuario>(App.httpClient);
					await service.ModificarSenha(SenhaAtual, Senha).ContinueWith(r =>
					{
						// The continuation may run off the UI thread, so the dialogs and
						// navigation are posted to the main thread.
						Device.BeginInvokeOnMainThread(async () =>
						{
							try
							{
								if (r.Status == TaskStatus.RanToCompletion)
								{
									await _pageDialogService.DisplayAlertAsync("Atenção", "A senha foi alterada com sucesso.", "OK");
									await NavigationService.GoBackAsync();
									return;
								}

								var message = ApiExceptionHelper.GetException(r.Exception, out System.Net.HttpStatusCode statusCode);
								// A 500 response gets a generic message. Other statuses show the
								// text returned by ApiExceptionHelper.
								if (statusCode == System.Net.HttpStatusCode.InternalServerError)
								{
									message = "Ocorreu um erro ao salvar a nova senha. Tente novamente mais tarde.";
								}

								await _pageDialogService.DisplayAlertAsync("Atenção", message, "OK");
							}
							catch (Exception)
							{
							}
							finally
							{
								// Reset in finally so the screen leaves the busy state even when a
								// dialog throws, since that exception is swallowed.
								IsBusy = false;
							}
						});

					});
				}
				catch (Exception)
				{
					// Reached only when building the client or starting the call throws. Failures
					// of the request itself are handled in the continuation.
					await _pageDialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao salvar a nova senha. Tente novamente mais tarde.", "OK");
					IsBusy = false;
				}
			});
		}

		/// <summary>
		/// Enables the button when SenhaValida passes.
		/// </summary>
		public void HabilitaBotao()
		{
			// The button state is recomputed only when this is called, not when either password
			// changes.
			BotaoHabilitado = SenhaValida();
		}

		/// <summary>
		/// Whether the current and the new password can be sent.
		/// </summary>
		/// <returns><c>true</c> if the passwords are valid, <c>false</c> otherwise.</returns>
		public bool SenhaValida()
		{
			// The current password only has to be non-empty. The new one must pass ValidarSenha.
			return (SenhaAtual != null && SenhaAtual.Length > 0) && Senha.ValidarSenha();
		}
	}
}
