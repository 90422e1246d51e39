/*
 * Fetches calendar events from a REST service into a bindable collection and lets the user save
 * one of them into a calendar on the device. Each load method builds a Refit client on
 * App.httpClient and awaits the request on a worker thread. It then posts the outcome to the UI
 * thread, which appends the items and sets the NoRecords, EndRecords, SemConexao and IsBusy flags.
 * Saving first asks for calendar permission through the base class, then opens the calendar picker
 * and writes the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class EventoCalendarioViewModel : ViewModelBase
    {
        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is the
        /// same; SemConexao is set to true only on a gateway timeout and nothing here resets it.
        /// </summary>
        private bool _semConexao;
        public bool SemConexao
        {
            get => _semConexao;
            set
            {
                _semConexao = value;
                RaisePropertyChanged(nameof(SemConexao));
            }
        }

        private string _msgSemConexao;
        public string MsgSemConexao
        {
            get => _msgSemConexao;
            set
            {
                _msgSemConexao = value;
                RaisePropertyChanged(nameof(MsgSemConexao));
            }
        }

        /// <summary>
        /// Both load methods only append to this collection and never clear it, so running both
        /// loads, or one of them twice, shows the combined results.
        /// </summary>
        private ObservableCollection<EventoCalendario> _eventoCalendario;
        public ObservableCollection<EventoCalendario> EventoCalendario
        {
            get => _eventoCalendario;
            set
            {
                _eventoCalendario = value;
                RaisePropertyChanged(nameof(EventoCalendario));
            }
        }

        /// <summary>
        /// Set when the collection is still empty after a load, when the request is canceled, or
        /// when it fails with any status other than gateway timeout.
        /// </summary>
        private bool _noRecords;
        public bool NoRecords
        {
            get => _noRecords;
            set
            {
                _noRecords = value;
                RaisePropertyChanged(nameof(NoRecords));
            }
        }

        /// <summary>
        /// Becomes true when a single response contains zero items.
        /// </summary>
        public bool EndRecords { set; get; }
        public int Page { set; get; } = 1;

        IPageDialogService pageDialogService;
        public EventoCalendarioViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, true)
        {
            this.pageDialogService = pageDialogService;
            // Created once here so the loads can add to it without replacing the bound instance.
            EventoCalendario = new ObservableCollection<EventoCalendario>();

            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
        }

        // Criar eventos na Agenda
        public async Task AdicionarCalendario(EventoCalendario eventoCalendario)
        {
            // Permissao comes from the base class; the event is added only if that task completed
            // normally and returned true, and otherwise the call ends silently. The continuation
            // may run off the UI thread, so AddCalendarEvent, which shows dialogs, is posted to
            // the main thread. The returned task finishes once that post is queued, not when the
            // event is saved.
            await Permissao(pageDialogService, Permission.Calendar).ContinueWith(r =>
            {
                if (r.Status == TaskStatus.RanToCompletion && r.Result)
                {

                    Device.BeginInvokeOnMainThread(async () =>
                   {
                       await AddCalendarEvent(eventoCalendario);
                   });

                }
            });
        }
        /// <summary>
        /// Lists the device calendars by name in an action sheet. A null or empty choice, or the
        /// Cancelar button, leaves everything unchanged.
        /// </summary>
        public async Task AddCalendarEvent(EventoCalendario eventoCalendario)
        {

            var calendars = await CrossCalendars.Current.GetCalendarsAsync();
            var options = calendars.Select(x => x.Name).ToArray();

            var selected = await pageDialogService.DisplayActionSheetAsync("Selecione um calendário", "Cancelar", null, options);
            if (!string.IsNullOrEmpty(selected) && selected != "Cancelar")
            {

                // Matched by name, so if two calendars share a name, the first in the list gets
                // the event.
                var calendar = calendars.Where(x => x.Name == selected).FirstOrDefault();

                // The title, times and all-day flag come from the API item; the description is
                // fixed text, and one default-constructed reminder is attached.
                var calendarEvent = new CalendarEvent
                {
                    Name = eventoCalendario.Descricao,
                    Description = "Instituição Exemplo",
                    Start = eventoCalendario.Inicio,
                    AllDay = eventoCalendario.AllDayEvent,
                    End = eventoCalendario.Fim,
                    Reminders = new List<CalendarEventReminder> { new CalendarEventReminder { } }
                };

                // RanToCompletion shows the success alert, and a fault or cancellation shows the
                // failure alert; both are posted to the main thread.
                await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, calendarEvent).ContinueWith(r =>
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (r.Status == TaskStatus.RanToCompletion)
                            pageDialogService.DisplayAlertAsync("Sucesso", "O evento foi adicionado com sucesso ao calendário selecionado.", "OK");
                        else
                            pageDialogService.DisplayAlertAsync("Atenção", "Não foi possível adicionar o evento no calendário selecionado.", "OK");
                    });
                });
            }
        }

        /// <summary>
        /// IsBusy is set before the worker starts and cleared on the UI thread both by the
        /// continuation and by finally.
        /// </summary>
        public async Task DataBindCalendarioObrigacoes()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    // A failed request reaches the continuation as a Faulted task instead of
                    // throwing here, so the catch below only sees errors raised outside that path.
                    await RestService.For<IEventoCalendario>(App.httpClient).GetCalendarioObrigacoes().ContinueWith(r =>
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                var collection = r.Result;

                                foreach (EventoCalendario item in collection)
                                {
                                    EventoCalendario.Add(item);
                                }

                                // EndRecords looks only at this response, while NoRecords looks at
                                // the whole collection: if an earlier load added 5 items and this
                                // one returns 0, EndRecords becomes true but NoRecords stays
                                // false.
                                if (collection.Count == 0)
                                    EndRecords = true;

                                if (EventoCalendario.Count == 0)
                                    NoRecords = true;
                            }
                            else if (r.Status == TaskStatus.Faulted)
                            {
                                // Only the message and the status code from the helper are used;
                                // its other two outputs are discarded.
                                string msg = ApiExceptionHelper.GetException(
                                    r.Exception, out HttpStatusCode statusCode,
                                    out _, out _);

                                // A gateway timeout is shown as a lost connection with the
                                // helper's message; any other failure status falls back to the
                                // empty-list state.
                                if (statusCode == HttpStatusCode.GatewayTimeout)
                                {
                                    SemConexao = true;
                                    MsgSemConexao = msg;
                                }
                                else
                                    NoRecords = true;
                            }
                            else
                                NoRecords = true;

                            IsBusy = false;
                        });
                    });
                }
                catch (Exception)
                {
                    // Posted to the main thread because this code runs on the worker started by
                    // Task.Run.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NoRecords = true;
                    });
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
        }

        /// <summary>
        /// Same flow as DataBindCalendarioObrigacoes but calls GetCalendarioServidor, appending
        /// into the same collection.
        /// </summary>
        public async Task DataBindCalendarioServidor()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    await RestService.For<IEventoCalendario>(App.httpClient).GetCalendarioServidor().ContinueWith(r =>
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                var collection = r.Result;

                                foreach (EventoCalendario item in collection)
                                {
                                    EventoCalendario.Add(item);
                                }

                                if (collection.Count == 0)
                                    EndRecords = true;

                                if (EventoCalendario.Count == 0)
                                    NoRecords = true;
                            }
                            else if (r.Status == TaskStatus.Faulted)
                            {
                                string msg = ApiExceptionHelper.GetException(
                                    r.Exception, out HttpStatusCode statusCode,
                                    out _, out _);

                                if (statusCode == HttpStatusCode.GatewayTimeout)
                                {
                                    SemConexao = true;
                                    MsgSemConexao = msg;
                                }
                                else
                                    NoRecords = true;
                            }
                            else
                                NoRecords = true;

                            IsBusy = false;
                        });
                    });
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NoRecords = true;
                    });
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
        }
    }
}
