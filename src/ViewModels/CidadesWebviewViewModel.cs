/*
 * Presents a fixed web page in a WebView, with the back command and navbar title set in the
 * constructor.
 */
using System;
using Prism.Navigation;
using BelriTia.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class CidadesWebviewViewModel : ViewModelBase
    {
		private UrlWebViewSource _conteudo;
		public UrlWebViewSource Conteudo
		{
			get { return _conteudo; }
			set
			{
				_conteudo = value;
				RaisePropertyChanged("Conteudo");
			}
		}
		public CidadesWebviewViewModel(INavigationService navigationService) : base(navigationService, true)
        {
			VoltarCommand = new Command(async () => await ExecuteVoltar());
			TituloNavbar = "Painel de Controle";
			DataBind();
		}

		/// <summary>
		/// Creates a new URL source on each call; it is called once from the constructor. The
		/// assignment raises Conteudo's change notification, so a bound WebView gets the new
		/// source.
		/// </summary>
		public void DataBind()
		{
			Conteudo = new UrlWebViewSource() { Url = "https://cidades.painel.example" };			
		}
	}
}
