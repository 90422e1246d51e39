/*
 * Describes a session with its video, agenda, deliberations and minutes. It exposes computed
 * properties for binding: existence flags, fonts and colors that depend on which content is
 * present, formatted date parts, and a live or virtual label. IframeUrlAoVivo builds a full HTML
 * page with an embedded YouTube player for VideoId, whose overlay behaves differently for live and
 * recorded sessions. Every computed value is derived on each read from the stored properties, and
 * the class raises no change notifications.
 */
using System;
using Xamarin.Forms;

namespace BelriTia.Model
{
    public class Sessao
    {
        public string VideoId { get; set; }
        public bool AoVivo { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Every display property below formats DataSessao as stored, with no time-zone conversion.
        /// </summary>
        public DateTime DataSessao { get; set; }
        public string Pauta { get; set; }
        public string Deliberacoes { get; set; }
        public string Ata { get; set; }
        public bool Virtual { get; set; }
        public string PautaSessaoVirtual { get; set; }

        /// <summary>
        /// A session counts as having content when any of video, minutes, deliberations or agenda
        /// is non-empty. PautaSessaoVirtual does not count.
        /// </summary>
        public bool ExisteSessao => ExisteAta || ExisteDeliberacoes || ExistePauta || ExisteVideo;
        public bool ExisteVideo => !string.IsNullOrEmpty(VideoId);
        public bool ExisteAta => !string.IsNullOrEmpty(Ata);
        public bool ExistePauta => !string.IsNullOrEmpty(Pauta);
        public bool ExisteDeliberacoes => !string.IsNullOrEmpty(Deliberacoes);
        public FontAttributes FonteExisteSessao => ExisteSessao ? FontAttributes.Bold : FontAttributes.None;
        /// <summary>
        /// Sessions without content get an F7F7F7 background and gray text. Sessions with content
        /// get a white background, accent color and bold font.
        /// </summary>
        public Color FundoExisteSessao => ExisteSessao ? Color.White : Color.FromHex("F7F7F7");
        public Color CorExisteSessao => ExisteSessao ? Color.Accent : Color.DarkGray;
        public Color CorHorarioExisteSessao => ExisteSessao ? Color.DarkGray : Color.LightGray;
        /// <summary>
        /// Each per-item font and color pair repeats its own emptiness check instead of reusing the
        /// Existe properties; the result is the same.
        /// </summary>
        public FontAttributes FonteExisteVideo => !string.IsNullOrEmpty(VideoId) ? FontAttributes.Bold : FontAttributes.None;
        public Color CorExisteVideo => !string.IsNullOrEmpty(VideoId) ? Color.Accent : Color.DarkGray;
        public FontAttributes FonteExistePauta => !string.IsNullOrEmpty(Pauta) ? FontAttributes.Bold : FontAttributes.None;
        public Color CorExistePauta => !string.IsNullOrEmpty(Pauta) ? Color.Accent : Color.DarkGray;
        public Color CorExisteDeliberacoes => !string.IsNullOrEmpty(Deliberacoes) ? Color.Accent : Color.DarkGray;
        public FontAttributes FonteExisteDeliberacoes => !string.IsNullOrEmpty(Deliberacoes) ? FontAttributes.Bold : FontAttributes.None;
        public Color CorExisteAta => !string.IsNullOrEmpty(Ata) ? Color.Accent : Color.DarkGray;
        public FontAttributes FonteExisteAta => !string.IsNullOrEmpty(Ata) ? FontAttributes.Bold : FontAttributes.None;
        /// <summary>
        /// A DataSessao at 14:30 gives "Previsto iniciar às 14:30h".
        /// </summary>
        public string HoraPrevista => "Previsto iniciar às " + DataSessao.ToString("HH:mm") + "h";
        /// <summary>
        /// Label and color depend only on Virtual: non-virtual shows "AO VIVO" in red and virtual
        /// shows "VIRTUAL" in green, whatever AoVivo holds.
        /// </summary>
        public string StrAoVivo => !Virtual ? "AO VIVO" : "VIRTUAL";
        public Color CorAoVivo => !Virtual ? Color.Red : Color.Green;
        /// <summary>
        /// The weekday name follows the current culture. The '/' in the format is replaced by the
        /// culture's date separator, and the result ends as " às HH:mmh".
        /// </summary>
        public string StrDataSessao => DataSessao.ToString("dd/MM/yyyy") + " " + DataSessao.ToString("dddd") + " às " + DataSessao.ToString("HH:mm") + "h";
        public int Dia => DataSessao.Day;
        /// <summary>
        /// Month name in the current culture, title-cased, so a lower-case name such as "março"
        /// becomes "Março".
        /// </summary>
        public string Mes => System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DataSessao.Month));
        public int Ano => DataSessao.Year;
        public string IframeUrlAoVivo
        {
            get
            {
                // A null VideoId gives an empty string. An empty but non-null VideoId still builds
                // the page, with an empty video id.
                if (VideoId != null)
                {
                    // AoVivo reaches the page in two ways: it sets the badge div's display to
                    // block or none, and AoVivo.ToString() writes "True" or "False" into a hidden
                    // input, which the script compares with 'True' to set its aovivo flag.
                    var streamHtml = new System.Text.StringBuilder();

                    // The script loads the YouTube IFrame API by inserting a script tag before the
                    // first script element. The API then calls the global onYouTubeIframeAPIReady,
                    // which creates the player in #player. onPlayerReady tries the host's
                    // JSBridge.DoTouchScreen, ignoring errors, then starts playback; a stub
                    // JSBridge is defined only when the host has not injected one. The transparent
                    // #block div sits above the player. For live sessions it covers the full
                    // height after every state change, so taps don't reach the player. For
                    // recorded sessions it shrinks to the top half while playing, and clicking it
                    // toggles play and pause.
                    streamHtml.Append(@"<!DOCTYPE html>
                                <html>
                                <head>
                                    <style>
                                        iframe {
                                            overflow: hidden;
                                            overflow-x: hidden;
                                            overflow-y: hidden;
                                            height: 100%;
                                            width: 100%;
                                            position: absolute;
                                            top: 0px;
                                            left: 0px;
                                            right: 0px;
                                            bottom: 0px
                                        }
                                        #aovivo {
                                            position: absolute;
                                            top: 5px;
                                            left: 5px;
                                            height: auto;
                                            width: auto;
                                            color: #ffffff;
                                            font-weight: bold;
                                            font-family: Verdana;
                                            border-radius: 3px;
                                            font-size: 11px;
                                            padding: 3px;
                                            z-index: 99998;
                                            background-color: red;
                                        }
                                        #block {
                                            position: absolute;
                                            top: 0;
                                            left: 0;
                                            height: 0;
                                            width: 100%;
                                            z-index: 99999;
                                            background-color: transparent;
                                        }
                                    </style>
                                </head>
                                <body>
                                    <div>
                                        <div id='aovivo' style='color: #fff; font-weight: bold; display: " + (AoVivo ? "block" : "none") + @"'>AO VIVO</div>
                                        <div id='block' onclick='togglePlayer()'>&nbsp;</div>
                                        <div id='player'></div>
                                        <input type='hidden' id='live' value='" + AoVivo.ToString() + @"' />
                                    </div>
                                    <script>
                                        (function () {
                                            if (window.JSBridge) {
                                                return;
                                            }
                                            window.JSBridge = function () { };
                                            JSBridge.doTouchScreen = function () { }
                                        })();
                                        var aovivo = document.getElementById('live').value == 'True';
                                        var tag = document.createElement('script');
                                        tag.src = 'https://www.youtube.com/iframe_api';
                                        var firstScriptTag = document.getElementsByTagName('script')[0];
                                        firstScriptTag.parentNode.insertBefore(tag, firstScriptTag);
                                        var player;
                                        function onYouTubeIframeAPIReady() {
                                            player = new YT.Player('player', {
                                                height: '360',
                                                width: '640',
                                                videoId: '" + VideoId + @"',
                                                playerVars: {
                                                    autoplay: 0,
                                                    cc_load_policy: 0,
                                                    disablekb: 0,
                                                    listType: 'user_uploads',
                                                    playsinline: 0,
                                                    rel: 0,
                                                    loop: 1,
                                                    showinfo: 0,
                                                    controls: 2,
                                                    color: 'red',
                                                    fs: 0,
                                                    iv_load_policy: 3,
                                                    modestbranding: 1
                                                },
                                                events: {
                                                    'onReady': onPlayerReady,
                                                    'onStateChange': onPlayerStateChange
                                                }
                                            });
                                        }
                                        function togglePlayer() {
                                            if (!aovivo) {
                                                if (player.getPlayerState() == YT.PlayerState.PLAYING) {
                                                    player.pauseVideo();
                                                }
                                                else {
                                                    player.playVideo();
                                                }
                                            }
                                        }
                                        function onPlayerStateChange(event) {
                                            if (aovivo) {
                                                document.getElementById('block').style.height = '100%'
                                            }
                                            else {
                                                if (event.data == YT.PlayerState.PLAYING) {
                                                    document.getElementById('block').style.height = '50%'
                                                }
                                                else {
                                                    document.getElementById('block').style.height = '100%'
                                                }
                                            }
                                        }
                                        function onPlayerReady(event) {
                                            try {
                                                window.JSBridge.DoTouchScreen();
                                            }
                                            catch (err) { }
                                            event.target.playVideo();
                                        }
                                    </script>
                                </body>
                                </html>");

                    // Returns the whole document as one string. Nothing is cached, so each read
                    // rebuilds the page.
                    return streamHtml.ToString();
                }

                return string.Empty;
            }
        }
    }
}
