using System.Linq;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using BelriTia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using UsuarioRealm = BelriTia.DatabaseModel.Usuario;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class ContaTests : Aplicativo
    {
        /// <summary>
        /// Tab index 2 is titled Login only while nobody is logged in; after a login the same tab
        /// becomes Notificações, so this helper fits only the logged-out state.
        /// </summary>
        private async Task<LoginViewModel> AbaLogin()
        {
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[2]);
            return await Tela<Login, LoginViewModel>();
        }

        [Fact]
        public async Task J02_login_com_cpf_e_senha()
        {
            var login = await AbaLogin();
            await Telefone.Executar(() =>
            {
                // This CPF differs from CpfCidadao only in its last check digit, so
                // VerificaCpfInvalido flags it and the button stays off even with a password
                // filled in.
                login.Login = "529.982.247-24";
                login.Senha = SenhaCidadao;
                login.HabilitaBotao();
                login.VerificaCpfInvalido(true);
            });
            Assert.True(login.CpfInvalido);
            Assert.False(login.BotaoHabilitado);

            await Telefone.Executar(() =>
            {
                login.Login = CpfCidadao;
                login.Senha = "Errada@123";
            });
            // The command is run directly, without calling HabilitaBotao again, so this checks the
            // server's refusal and not the button.
            await Executar(login.EntrarCommand);
            Assert.Equal("CPF ou senha inválidos.", (await Dialogo("CPF ou senha inválidos")).Mensagem);
            Assert.Null(await Telefone.Executar(() => Settings.UsuarioLogado));

            await Entrar(CpfCidadao, SenhaCidadao);
            // Entrar has already waited for the session and the renamed tab; these checks then
            // cover the token, the name sent by the server, the local user marked Logado, one
            // token held by the server, and a stored password that differs from the typed one.
            Assert.NotNull(await Telefone.Executar(() => Settings.UserToken));
            Assert.Equal("Maria da Silva Souza", await Telefone.Executar(() => Settings.UsuarioLogado.NomeCompleto));
            Assert.True(await Telefone.Executar(() => App.realmDB.All<UsuarioRealm>().Single(x => x.Cpf == CpfCidadao).Logado));
            Assert.True(await Telefone.Executar(() => App.telaInicialViewModel.ShowSairButton));
            Assert.Single(Servidor.Estado.Tokens);
            Assert.NotEqual(SenhaCidadao, await Telefone.Executar(() => App.realmDB.All<UsuarioRealm>().Single().Senha));

            // Reabrir sets Settings.UsuarioLogado to null before creating App, so a logged-in user
            // seen after it was restored by App from what the phone kept.
            await Reabrir();
            await Telefone.Aguardar(() => Settings.UsuarioLogado != null && Abas.Children[2].Title == "Notificações");

            // Offline, the password is checked against the one kept on the phone at the last login.
            await Sair();
            // The server is stopped and IsConnected is set to false, so Entrar can only finish
            // through the check on the phone. DisposeAsync sets IsConnected back to true.
            await Servidor.App.StopAsync();
            Settings.IsConnected = false;
            await Entrar(CpfCidadao, SenhaCidadao);
        }

        [Fact]
        public async Task J03_sair_encerra_a_sessao()
        {
            await Entrar(CpfCidadao, SenhaCidadao);
            // Reopening first makes SairCommand come from the restored session rather than from
            // the one Entrar created.
            await Reabrir();
            await Telefone.Aguardar(() => Settings.UsuarioLogado != null && Abas.Children[2].Title == "Notificações");
            var inicio = await Telefone.Executar(() => App.telaInicialViewModel);

            // A second tap while the first waits for the answer leaves the command busy.
            Telefone.Toques.Enqueue("Não");
            Assert.True(await Telefone.Executar(() =>
            {
                inicio.SairCommand.Execute(null);
                inicio.SairCommand.Execute(null);
                return inicio.IsBusy;
            }));
            await Dialogo("Deseja encerrar a sessão?");
            Assert.NotNull(await Telefone.Executar(() => Settings.UsuarioLogado));

            // The queued "Sim" confirms this time. After it, the token is cleared and the single
            // local user is kept with Logado false.
            Telefone.Toques.Enqueue("Sim");
            await Executar(inicio.SairCommand);
            await Dialogo("A sessão foi encerrada com sucesso");
            await Telefone.Aguardar(() => Settings.UsuarioLogado == null && Abas.Children[2].Title == "Login");
            Assert.Null(await Telefone.Executar(() => Settings.UserToken));
            Assert.False(await Telefone.Executar(() => App.realmDB.All<UsuarioRealm>().Single().Logado));
            // The server's token removal is polled with Aguardar instead of being asserted once.
            await Telefone.Aguardar(() => Servidor.Estado.Tokens.Count == 0);
        }

        [Fact]
        public async Task J04_cadastro_de_nova_conta()
        {
            var login = await AbaLogin();
            await Executar(login.CadastrarCommand);
            var cadastro = await Tela<Cadastro, CadastroViewModel>();

            // The privacy policy opens in WebviewPage with its own title, and Voltar must bring
            // back the same Cadastro page.
            await Executar(cadastro.PoliticaPrivacidadeCommand);
            var politica = await Tela<WebviewPage, WebviewViewModel>();
            Assert.Equal("Política de Privacidade", await Telefone.Executar(() => politica.TituloNavbar));
            await Voltar();
            await Tela<Cadastro, CadastroViewModel>();

            await Telefone.Executar(() =>
            {
                cadastro.Cpf = "390.533.447-05";
                cadastro.NomeMae = "Ana Souza";
                cadastro.Email = "novo@exemplo.com.br";
                cadastro.Senha = "Abcdef1!";
                cadastro.PoliticaAceita = true;
            });
            // Every field is filled except Nascimento, so the button stays off; the birth date is
            // required.
            Assert.False(await Telefone.Executar(() => cadastro.BotaoHabilitado));
            await Telefone.Executar(() =>
            {
                cadastro.Nascimento = "12/04/1985";
                cadastro.HabilitaBotao();
            });
            Assert.True(await Telefone.Executar(() => cadastro.BotaoHabilitado));
            // The strength bar named ForcaSenha turns green for "Abcdef1!", which has eight
            // characters with upper case, lower case, a digit and a symbol.
            Assert.Equal(Color.Green, await Telefone.Executar(() => PaginaAtualSincrona().FindByName<ProgressBar>("ForcaSenha").ProgressColor));

            // A CPF the server does not have in its people register is refused before any account
            // is created.
            await Telefone.Executar(() => cadastro.Cpf = "123.456.789-09");
            await Executar(cadastro.CadastrarCommand);
            await Dialogo("CPF não encontrado no cadastro de pessoas");

            await Telefone.Executar(() => cadastro.Cpf = "390.533.447-05");
            await Executar(cadastro.CadastrarCommand);
            var sucesso = await Tela<CadastroComSucesso, CadastroComSucessoViewModel>();
            var novo = Servidor.Estado.Dados["Usuarios"].AsArray().Single(x => (string)x["Cpf"] == "390.533.447-05");
            // The date typed as "12/04/1985" (day/month/year) reaches the server as
            // "1985-04-12T00:00:00".
            Assert.Equal("1985-04-12T00:00:00", (string)novo["DataNascimento"]);
            await Executar(sucesso.VoltarCommand);
            await Tela<Login, LoginViewModel>();

            await Entrar("390.533.447-05", "Abcdef1!");
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[0]);
            // No name was typed in the form, so "Carlos Eduardo Ramos" in the side menu must come
            // from the server's people register.
            await Telefone.Aguardar(() => App.menuLateralViewModel.UserNomeCompleto == "Carlos Eduardo Ramos");
            await Sair();
            login = await AbaLogin();

            await Executar(login.CadastrarCommand);
            cadastro = await Tela<Cadastro, CadastroViewModel>();
            await Telefone.Executar(() =>
            {
                cadastro.Cpf = CpfCidadao;
                // MaeDesconhecida takes the place of NomeMae, which is left empty here.
                cadastro.MaeDesconhecida = true;
                cadastro.Nascimento = "25/04/1990";
                cadastro.Email = "maria.souza@exemplo.com.br";
                cadastro.Senha = "Abcdef1!";
            });
            // The queued "Fazer o logon" picks the first of the three buttons. That leads back to
            // the Login tab with the CPF filled in, which the last wait checks on the same view
            // model.
            Telefone.Toques.Enqueue("Fazer o logon");
            await Executar(cadastro.CadastrarCommand);
            Assert.Equal(new[] { "Fazer o logon", "Recuperar a senha", "Cancelar" }, (await Dialogo("Este CPF já possui cadastro")).Botoes);
            await Tela<Login, LoginViewModel>();
            await Telefone.Aguardar(() => login.Login == CpfCidadao);
        }

        [Fact]
        public async Task J05_e_J06_recuperar_senha_e_cadastrar_a_nova_pelo_link()
        {
            var login = await AbaLogin();
            await Executar(login.RecuperarSenhaCommand);
            var recuperar = await Tela<RecuperarSenha, RecuperarSenhaViewModel>();
            await Telefone.Executar(() =>
            {
                // A CPF of one repeated digit keeps the button off. Once the CPF is valid, the
                // button turns on even though the e-mail does not match, and the mismatch is
                // reported by the server.
                recuperar.Cpf = "111.111.111-11";
                recuperar.Email = "outro@exemplo.com.br";
            });
            Assert.False(await Telefone.Executar(() => Botao("Recuperar senha").IsEnabled));
            await Telefone.Executar(() => recuperar.Cpf = CpfCidadao);
            Assert.True(await Telefone.Executar(() => Botao("Recuperar senha").IsEnabled));
            await Executar(recuperar.RecuperarSenhaCommand);
            await Dialogo("CPF e e-mail não conferem");

            await Telefone.Executar(() => recuperar.Email = "maria.souza@exemplo.com.br");
            await Executar(recuperar.RecuperarSenhaCommand);
            var enviada = await Tela<RecuperarSenhaEnviada, RecuperarSenhaEnviadaViewModel>();
            await Executar(enviada.VoltarCommand);
            await Tela<Login, LoginViewModel>();

            // Exactly one e-mail must have been sent. Settings.Path and Settings.QueryString act
            // as the app being opened by the link in it, using the text from "token=" to the end
            // of the message.
            var email = Assert.Single(Servidor.Estado.Emails);
            Settings.Path = "AlterarSenha";
            Settings.QueryString = email.Texto.Substring(email.Texto.IndexOf("token="));
            // App reads Path and QueryString when it starts, so a restart is needed to land on
            // CadastrarNovaSenhaPage.
            await Reabrir();
            var novaSenha = await Tela<CadastrarNovaSenhaPage, CadastrarNovaSenhaViewModel>();
            await Telefone.Executar(() => novaSenha.Senha = "Nova@2025x");
            await Executar(novaSenha.CadastrarCommand);
            await Dialogo("A senha foi alterada com sucesso");
            await Telefone.Aguardar(() => PaginaAtualSincrona() is TelaInicial);

            // Logging in with the new password proves the server kept it.
            await Entrar(CpfCidadao, "Nova@2025x");
        }

        /// <summary>
        /// Tab index 0 holds the side menu, whose profile entry opens PerfilPage.
        /// </summary>
        private async Task<PerfilViewModel> Perfil()
        {
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[0]);
            await Executar(await Telefone.Executar(() => App.menuLateralViewModel.TapPerfilPageCommand));
            return await Tela<PerfilPage, PerfilViewModel>();
        }

        [Fact]
        public async Task J07_alterar_senha_pelo_perfil()
        {
            await Entrar(CpfCidadao, SenhaCidadao);
            await Executar((await Perfil()).AlterarSenhaCommand);
            var alterar = await Tela<AlterarSenhaPage, AlterarSenhaViewModel>();
            await Telefone.Executar(() =>
            {
                alterar.SenhaAtual = SenhaCidadao;
                // "abc" is too weak, so Alterar stays off even with the right current password.
                alterar.Senha = "abc";
            });
            Assert.False(await Telefone.Executar(() => Botao("Alterar").IsEnabled));

            await Telefone.Executar(() =>
            {
                // The new password is strong enough, so the command runs and the server rejects
                // the wrong current password.
                alterar.SenhaAtual = "Errada@123";
                alterar.Senha = "Outra@2025x";
            });
            await Executar(alterar.CadastrarCommand);
            await Dialogo("A senha atual não confere");

            await Telefone.Executar(() => alterar.SenhaAtual = SenhaCidadao);
            await Executar(alterar.CadastrarCommand);
            await Dialogo("A senha foi alterada com sucesso");
            await Tela<PerfilPage, PerfilViewModel>();
            Assert.Equal("Outra@2025x", (string)Servidor.Estado.Dados["Usuarios"][0]["Senha"]);
        }

        [Fact]
        public async Task J08_perfil_mostra_o_usuario_e_abre_as_suas_paginas()
        {
            await Entrar(CpfCidadao, SenhaCidadao);
            var perfil = await Perfil();
            Assert.Equal("Maria da Silva Souza", perfil.UserNomeCompleto);
            Assert.Equal(CpfCidadao, perfil.UserCpf);
            Assert.Equal("maria.souza@exemplo.com.br", perfil.UserEmail);

            await Executar(perfil.PersonalizacaoCommand);
            await Tela<ItemPersonalizacaoPage, ItemPersonalizacaoViewModel>();
            await Voltar();
            await Executar(perfil.AcompanhamentosCommand);
            await Tela<AcompanhamentosPage, AcompanhamentosViewModel>();
            await Voltar();
            await Executar(perfil.AlterarSenhaCommand);
            await Tela<AlterarSenhaPage, AlterarSenhaViewModel>();
        }

        [Fact]
        public async Task J09_identidade_funcional_fica_guardada_para_uso_sem_conexao()
        {
            // The server user is the second record, Usuarios[1], and has IdUsuario 2 on the phone.
            await Entrar(CpfServidor, SenhaServidor);
            var perfil = await Perfil();
            // A card the server sends without all three images is not shown.
            var imagens = Servidor.Estado.Dados["Usuarios"][1]["IdentidadeFuncional"].AsArray();
            var qrCode = imagens[2];
            // The card has three images, so after RemoveAt(2) the later Add appends the QR code
            // back at index 2, the order the next request expects.
            imagens.RemoveAt(2);
            await Executar(perfil.IdentidadeFuncionalCommand);
            await Dialogo("Não foi possível obter a identidade funcional");
            await Tela<PerfilPage, PerfilViewModel>();
            imagens.Add(qrCode);

            await Executar(perfil.IdentidadeFuncionalCommand);
            var identidade = await Tela<IdentidadeFuncionalPage, IdentidadeFuncionalViewModel>();
            await Telefone.Aguardar(() => identidade.Frente != null && identidade.QrCode != null);
            // After a successful load, the phone's Realm holds exactly one card for user 2, with a
            // non-empty front image.
            Assert.Equal(1, await Telefone.Executar(() => App.realmDB.All<DatabaseModel.IdentidadeFuncional>().Count(x => x.IdUsuario == 2 && x.Frente.Length > 0)));
            await Voltar();

            // With the server stopped, the page still shows the back image, so it must come from
            // the card kept in Realm.
            await Servidor.App.StopAsync();
            await Executar(perfil.IdentidadeFuncionalCommand);
            identidade = await Tela<IdentidadeFuncionalPage, IdentidadeFuncionalViewModel>();
            Assert.NotNull(await Telefone.Executar(() => identidade.Verso));
        }

        [Fact]
        public async Task J10_personalizacao_salva_no_servidor()
        {
            await Entrar(CpfCidadao, SenhaCidadao);
            await Executar((await Perfil()).PersonalizacaoCommand);
            var itens = await Tela<ItemPersonalizacaoPage, ItemPersonalizacaoViewModel>();
            // The list loads asynchronously, hence the wait for its three items; item 3 starts
            // switched off.
            await Telefone.Aguardar(() => itens.ItensPersonalizacao?.Count == 3);
            Assert.False(await Telefone.Executar(() => itens.ItensPersonalizacao.Single(x => x.Id == 3).Selected));

            // The switch of a cell bound again, as a reloaded list does, still sends one change per flip.
            var toasts = Telefone.Toasts.Count;
            await Telefone.Executar(() =>
            {
                var celula = ((ITemplatedItemsView<Cell>)Lista()).TemplatedItems.Cast<ViewCell>().Single(x => ((ItemPersonalizacao)x.BindingContext).Id == 3);
                var item = (ItemPersonalizacao)celula.BindingContext;
                // A new ItemPersonalizacao with the same values replaces the binding, as a
                // reloaded list would, before the switch is flipped.
                celula.BindingContext = new ItemPersonalizacao { Id = item.Id, Descricao = item.Descricao, Selected = item.Selected };
                ((Grid)celula.View).Children.OfType<Switch>().Single().IsToggled = true;
            });
            await Telefone.Aguardar(() => Telefone.Toasts.Contains("Notificação habilitada"));
            // The extra half second gives a duplicate change time to show a second toast before
            // the count is checked.
            await Task.Delay(500);
            Assert.Equal(toasts + 1, Telefone.Toasts.Count);
            // The server stores the choice under the item's Id as a string key, here "3".
            Assert.True((bool)Servidor.Estado.Dados["Usuarios"][0]["Personalizacao"]["3"]);
        }
    }
}
