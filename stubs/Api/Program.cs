// Stand-in for the court's REST API, started by: dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080
await Api.Servidor.Criar(args).App.RunAsync();
