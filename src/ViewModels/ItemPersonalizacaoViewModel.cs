/*
 * Shows the app's personalization items from the API and lets the user switch one on or off. The
 * constructor starts DataBind without awaiting it. DataBind replaces the whole bound collection on
 * success and leaves it as it was on failure. Toggle sends the change in the background and, on
 * Android only, reports the result with a toast.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.Interfaces;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ItemPersonalizacaoViewModel : ViewModelBase
    {
        private ObservableCollection<ItemPersonalizacao> _itensPersonalizacao;
        public ObservableCollection<ItemPersonalizacao> ItensPersonalizacao
        {
            get => _itensPersonalizacao;
            set
            {
                _itensPersonalizacao = value;
                RaisePropertyChanged(nameof(ItensPersonalizacao));
            }
        }

        public ItemPersonalizacaoViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Personalização do app";

            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });

            DataBind();
        }

        /// <summary>
        /// The task is neither awaited nor returned, and the empty catch swallows any exception, so
        /// the caller gets no result. The server's boolean reply picks the toast text, with true
        /// meaning enabled.
        /// </summary>
        public void Toggle(long idItemPersonalizacao)
        {
            Task.Run(async () =>
            {
                try
                {
                    await RestService.For<IItemPersonalizacao>(App.httpClient)
                        .SetItemPersonalizacao(idItemPersonalizacao).ContinueWith(r =>
                        {
                            // On other platforms neither success nor failure is shown to the user.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (r.Status == TaskStatus.RanToCompletion)
                                    {
                                        var message = r.Result ? "Notificação habilitada" : "Notificação desabilitada";
                                        DependencyService.Get<IToast>().ShowShortToast(message);
                                    }
                                    else
                                    {
                                        DependencyService.Get<IToast>().ShowShortToast("Erro ao salvar");
                                    }

                                });
                            }
                        });
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Pass showBusy as false to refresh without the busy indicator. The list is replaced
        /// rather than appended to, so repeated calls do not duplicate items.
        /// </summary>
        public async Task DataBind(bool showBusy = true)
        {
            IsBusy = showBusy;
            await Task.Run(async () =>
            {
                try
                {
                    await RestService.For<IItemPersonalizacao>(App.httpClient)
                        .GetLista().ContinueWith(r =>
                        {

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    ItensPersonalizacao = new ObservableCollection<ItemPersonalizacao>(r.Result);
                                }
                            });
                        });
                }
                catch
                {
                }
                finally
                {
                    // This runs once the continuation task finishes, but the collection is
                    // assigned in a separate post to the UI thread, which may run after this line.
                    IsBusy = false;
                }
            });
        }

        
    }
}
