// The phone's part: points the app (and its "Local" server) at the API named by BELRITIA_API_URL,
// starts the stand-in phone, opens the app and prints its tabs and the page shown, until Enter is
// pressed. Like a phone opened from a link or a push, BELRITIA_PATH and BELRITIA_QUERY give
// Settings.Path and Settings.QueryString, and BELRITIA_PUSH (notification ids, comma separated) the
// push's keys, which the platform hands to the side menu.
using System;
using System.Collections.Generic;
using System.Linq;
using Aparelho;
using BelriTia;
using BelriTia.Helpers;
using BelriTia.ServiceApi;
using Xamarin.Forms;

var url = Environment.GetEnvironmentVariable("BELRITIA_API_URL");
if (string.IsNullOrEmpty(url))
{
    Console.Error.WriteLine("Defina BELRITIA_API_URL com o endereço da API (ex.: http://127.0.0.1:5080).");
    return 1;
}
Endpoints.ListaBaseUrl[Endpoints.LOCAL] = url;
Endpoints.BaseUrl = url;
Settings.Path = Environment.GetEnvironmentVariable("BELRITIA_PATH");
Settings.QueryString = Environment.GetEnvironmentVariable("BELRITIA_QUERY");

Telefone.Iniciar();
await Telefone.Executar(() => new App());
await Telefone.Aguardar(() => Application.Current.MainPage != null);
await System.Threading.Tasks.Task.Delay(1000);

var push = Environment.GetEnvironmentVariable("BELRITIA_PUSH");
if (!string.IsNullOrEmpty(push))
{
    await Telefone.Executar(() =>
    {
        foreach (var id in push.Split(','))
            Settings.AndroidIntentKeys.Add(new KeyValuePair<string, string>("tipo_notificacao", id.Trim()));
        App.menuLateralViewModel.AbrirCentralNotificacoes();
    });
    await System.Threading.Tasks.Task.Delay(1000);
}

await Telefone.Executar(() =>
{
    var abas = (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
    Console.WriteLine("Abas: " + string.Join(" | ", abas.Children.Select(x => x.Title)));
});
var pagina = await Telefone.PaginaAtual();
Console.WriteLine("Página exibida: " + pagina.GetType().Name);
Console.WriteLine("Enter encerra.");
Console.ReadLine();
return 0;
