/*
 * Holds the shared static state of BaseSource: one instance reachable through GetInstance, the
 * proxy, the lists of core, websocket and website hosts, the shared HttpClient and its handler,
 * the websocket instances, timers, size and time limits, and the relative API method paths. The
 * CoreIPs and CoreWebsocketIPs setters check every entry, pass the list through ShuffleIps and
 * zero the matching checked counter. Setting WebProxy zeroes both counters and drops the shared
 * HttpClient, so host probing and the client start over whenever the route of requests changes.
 * Instance methods gate requests on IsAvailable, which derived classes can refine by overriding
 * CheckIsAvailable, LockAvailable and ReleaseIsAvailable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using WebSocket4Net;
using Core.CoreUtils;
using System.Net.Http;
using System.Globalization;
using System.Linq;

namespace Core.DL
{
    public partial class BaseSource
    {
        /// <summary>
        /// Backing store for _me. It stays null until BaseSource or a derived class assigns _me, so
        /// GetInstance returns null before that.
        /// </summary>
        private static BaseSource _instance = null;
        private const string SERVER_CHECK_PART = "/_server_check";

        /// <summary>
        /// The format is captured once, when the type is initialized, as a copy of the culture
        /// ClientSettings reports at that time, so the static constructor can set its decimal
        /// separator even when that culture is read-only.
        /// </summary>
        public static readonly NumberFormatInfo DOUBLE_FORMAT = (NumberFormatInfo)ClientSettings.CurrentCultureInfo.NumberFormat.Clone();
        private static readonly string _cachedString1;
        private static readonly string _cachedString2;
        private static readonly string _cachedString3;
        /// <summary>
        /// The product is 900,000, which is fifteen minutes when read as milliseconds.
        /// </summary>
        public const int SourcesCheckInterval = 15 * 60 * 1000;

        public static BaseSource GetInstance()
        {
            // Returns whatever was last stored through the protected _me property. No instance is
            // created here.
            return _me;
        }

        /// <summary>
        /// Protected, so only this class and its subclasses can replace the shared instance.
        /// Outside code can only read it through GetInstance.
        /// </summary>
        protected static BaseSource _me
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature. A certificate passes only
        /// when SslPolicyErrors is None, so a name mismatch, a chain error or a missing certificate
        /// each make it return false.
        /// </summary>
        static bool ValidateServerCertificate(
        object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public static event ModalUserMessageEventHandler ModalUserMessageEvent;

        /// <summary>
        /// The base version ignores RequsetType and hands back the caller's token unchanged as
        /// InternalToken. Its result is just the current IsAvailable flag.
        /// </summary>
        public virtual bool CheckIsAvailable(int RequsetType, CancellationToken ExternalToken, out CancellationToken InternalToken)
        {
            InternalToken = ExternalToken; // Это только для дочерних объектов
            return this.IsAvailable;
        }

        /// <summary>
        /// Does nothing in the base class, so IsAvailable stays as it is. Only overrides can take
        /// the lock for a given request type.
        /// </summary>
        public virtual void LockAvailable(int RequsetType)
        {
        }

        /// <summary>
        /// Sets IsAvailable back to true whatever RequsetType is passed, even if no lock was taken.
        /// </summary>
        public virtual void ReleaseIsAvailable(int RequsetType)
        {
            this.IsAvailable = true;
        }

        /// <summary>
        /// Starts true, so CheckIsAvailable on a fresh instance reports the source as available.
        /// </summary>
        protected bool IsAvailable = true;
        public static bool TEST = false;
        protected static string TestString;

        private const int SERVER_STARTED = 3;
        private static readonly object _possibleHostsLock = new object();
        private static SemaphoreSlim _availablePossibleHostsLock = new SemaphoreSlim(1);
        /// <summary>
        /// Counts checked core hosts. Setting CoreIPs or WebProxy puts it back to 0 under
        /// _coreIPsLock.
        /// </summary>
        private static int _serverIpChecked = 0;
        private static int _serverIpsRespondingCount = 0;
        private static object _coreIPsLock = new object();
        private static CoreWebsocketServer _textReadyWebsocketServer = null;
        private static object _coreWebsocketIPsLock = new object();

        /// <summary>
        /// Counts checked websocket hosts. Setting CoreWebsocketIPs or WebProxy puts it back to 0.
        /// </summary>
        private static int _serverWebsocketIpChecked = 0;
        private static bool _isConfigurationLoaded = false;

        public const string SERVER_IP_TAG = "<SERVER_IP>";
        public const string BASE_URL = "https://" + SERVER_IP_TAG + "/api/v1";
        /// <summary>
        /// A const built at compile time. The host part is still the SERVER_IP_TAG placeholder.
        /// </summary>
        internal const string SERVER_CHECK_URL = BASE_URL + SERVER_CHECK_PART;
        protected static WebProxy _webProxy = null;
        private static string _login = null;
        private static string _password = null;
        private static string _proxyIp = null;

        /// <summary>
        /// Ключ для шифрования общается с сервером
        /// </summary>
        public static DataCipher configCihper;

        /// <summary>
        /// A static bool, so it is false until something sets it.
        /// </summary>
        public static bool CanUseWebSocket;

        /// <summary>
        /// Reads are not locked. Writes run under _possibleHostsLock, so two proxy changes cannot
        /// interleave their counter and client resets.
        /// </summary>
        public static WebProxy WebProxy
        {
            get { return _webProxy; }
            set
            {
                // _coreIPsLock and then _stateLock are taken inside ResetServerIpChecked while
                // this lock is held, so these locks nest in that order here.
                lock (_possibleHostsLock)
                {
                    _webProxy = value;
                    // Without this reset, hosts already probed and the existing HttpClient would
                    // keep being used after the proxy changed.
                    ResetServerIpChecked();
                }
            }
        }

        /// <summary>
        /// Marks every core and websocket host unchecked and drops the shared client, so the next
        /// call builds one through the current proxy.
        /// </summary>
        private static void ResetServerIpChecked()
        {
            // Both counters are zeroed under this lock together, then the client is cleared under
            // a separate lock. The two locks are not held at the same time.
            lock (_coreIPsLock)
            {
                _serverIpChecked = 0;
                _serverWebsocketIpChecked = 0;
            }
            lock (_stateLock)
            {
                _httpClient = null;
            }
        }

        private static string _periodicData = null;
        /// <summary>
        /// These handlers start as empty delegates, so raising one with no subscribers does nothing
        /// instead of throwing NullReferenceException.
        /// </summary>
        private static EventHandler _periodicDataChanged = delegate { };
        private static EventHandler _loginRequested = delegate { };
        private static EventHandler _missingPassword = delegate { };

        private static EventHandler _retrievedServerTime = delegate { };

        private static WebSocketMessageReceivedEventHandler _receivedMessage = delegate { };

        private static WebSocketEventHandler _webSocketOpened = delegate { };
        private static WebSocketEventHandler _webSocketClosed = delegate { };

        /// <summary>
        /// Unlike the handlers above, this one has no empty default and stays null until a
        /// subscriber is added.
        /// </summary>
        private static EventHandler<CudEventArgs> _cudRequest;
        private static bool _isInitialized = false;

        /// <summary>
        /// Null until a client is built elsewhere. ResetServerIpChecked sets it back to null.
        /// </summary>
        private static HttpClient _httpClient;

        /// <summary>
        /// Built during type initialization. At that point _webProxy still holds its initial null,
        /// so Proxy is null and UseProxy is false.
        /// </summary>
        private static HttpClientHandler _httpClientHandler = new HttpClientHandler()
                                                            {
                                                                Proxy = WebProxy,
                                                                UseProxy = WebProxy != null,
                                                                AllowAutoRedirect = true,
                                                                MaxAutomaticRedirections = 1 //При возможных редиректах между основным сервером и резервным запрос будет отправлен сразу на правильный url, без повторных запросов (потеря времени)
                                                            };
        private static string _tokenKey;

        /// <summary>
        /// With an initial count of 1 this acts as a mutex: the first Wait succeeds, and later
        /// waiters block until Release is called.
        /// </summary>
        private static SemaphoreSlim _coreIpsCheckingSemaphore = new SemaphoreSlim(1);
        private static string _lastErrorPlace;

        private const long TIMEOUT = 5;
        private const long ERROR_PLACE_TIMEOUT = 40;

        /// <summary>
        /// The timers are not created in this part of the class and stay null until assigned.
        /// </summary>
        private static System.Timers.Timer _checkPossibleHostsTimer;
        /// <summary>
        /// Таймер, обращается к _server_check после того, как веб-сокет упал, с интервалом.
        /// Нужен для информирования клиента в случае технического сбоя на сервере.
        /// </summary>
        private static System.Timers.Timer _checkServerTimer;
        private static System.Timers.Timer _checkServerTimerWhenOffline;

        /// <summary>
        /// Первый из основных серверов для подключения к лайву.
        /// </summary>
        public static WebSocket LiveBetsWebSocketInstance = null;
        /// <summary>
        /// Первый из основных серверов для подключения к линии.
        /// </summary>
        public static WebSocket LineBetsWebSocketInstance = null;
        /// <summary>
        /// Первый из основных серверов для подключения к подробностям события.
        /// </summary>
        public static WebSocket LiveScoresWebSocketInstance = null;

        /// <summary>
        /// Each of the three websocket types starts with the tick count taken when the type is
        /// initialized. One tick is 100 nanoseconds.
        /// </summary>
        private static Dictionary<WebSocketType, long> _lastActionOnWsDateTime = new Dictionary<WebSocketType, long>() { { WebSocketType.LiveBets, DateTime.Now.Ticks }, { WebSocketType.LineBets, DateTime.Now.Ticks }, { WebSocketType.LiveScores, DateTime.Now.Ticks } };
        private static Dictionary<WebSocketType, string> _webSocketsConnectionCorrections = new Dictionary<WebSocketType, string>() { { WebSocketType.LiveBets, string.Empty }, { WebSocketType.LineBets, string.Empty }, { WebSocketType.LiveScores, string.Empty } };
        /// <summary>
        /// An initial count of 1 lets only one holder in at a time until Release is called.
        /// </summary>
        private static SemaphoreSlim ReconnectingSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Created once at type initialization and shared by every caller.
        /// </summary>
        private static CancellationTokenSource CheckPossibleHostsTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Время старта последней проверки доступности как минимум одного из веб-сокетов.
        /// </summary>
        private static long StartRestartWebsocketsOperationTicks = 0;
        private static object StartHostsTickDatetimeLockObj = new object();

        /// <summary>
        /// These flags start false, one for each websocket.
        /// </summary>
        public static bool LiveBetsWsMessageReceived = false;
        public static bool LiveScoresWsMessageReceived = false;
        public static bool LineBetsWsMessageReceived = false;
        private static EventHandler _webSocketServerIpFound = delegate { };

        public static bool TransactionFlow = false;

        public static int MaxReceivedMessageSize = 800000;
        public static int MaxBufferSize = 800000;
        /// <summary>
        /// 30 minutes. SendTimeout below is 1 minute and OperationTimeout is 30 minutes.
        /// </summary>
        public static TimeSpan ReceiveTimeout = new TimeSpan(0, 30, 0);
        public static TimeSpan SendTimeout = new TimeSpan(0, 1, 0);
        public static int MaxBufferPoolSize = 800000; // Доктунирование свойства. Использование является устаревшим.
        public static int MaxDepth = 800000;
        public static int MaxStringContentLength = 800000;
        public static int MaxArrayLength = 800000;
        public static int MaxBytesPerRead = 800000;
        public static int MaxNameTableCharCount = 800000;
        /// <summary>
        /// This is the same 30-minute span as ReceiveTimeout.
        /// </summary>
        public static TimeSpan OperationTimeout = new TimeSpan(0, 30, 0);
        /// <summary>
        /// Создание клиенских каналов заново. Если false, клиентский клиент не будет преподключен при возникновении ошибок.
        /// </summary>
        public static bool RecreateChannel = false;
        /// <summary>
        /// Задержка между попытками вызвать операцию на клиенте до того, как он освободится. По-умолчанию было 60 секунд. После этого вызывается исключение.
        /// </summary>
        public static int ChannelIsFreeCheckTimeout = 20;

        /// <summary>
        /// API method paths, appended by the callers to BASE_URL or to another base that the
        /// transport resolves against the chosen core server. API_METHOD_GET_SCORES ends with "?"
        /// because its caller appends the first parameter straight after it.
        /// </summary>
        public static string API_METHOD_RESET_PAYPASS = "/paypass/reset";
        public static string API_METHOD_GET_PAYPASS = "/paypass/get";
        public static string API_METHOD_CHECK_PAYPASS_STATUS = "/paypass/status";
        public static string API_METHOD_GET_ADDITIONAL_MENU_PAGE = "/menu/page";
        public static string API_METHOD_GET_ADDITIONAL_MENU_CONTENT = "/menu/content";
        public static string API_METHOD_GET_OPERATIONS = "/account/operations";
        public static string API_METHOD_GET_WITHDRAWALS = "/withdrawals/list";
        public static string API_METHOD_GET_CURRENT_BETS = "/bets/current";
        public static string API_METHOD_GET_CALCULATED_BETS = "/bets/calculated";
        public static string API_METHOD_CANCEL_WITHDRAWAL = "/withdrawals/cancel";
        public static string API_METHOD_RENEW_TOKEN = "/token/renew";
        public static string API_METHOD_GET_ACCOUNT_INFO = "/account/info";
        public static string API_METHOD_GET_ACCOUNT_DETAILS = "/account/details";
        public static string API_METHOD_GET_ACCOUNT_DOC_DETAILS = "/account/docdetails";
        public static string API_METHOD_CHECK_VIDEO_TRANSLATION_AVAILABILITY = "/video/availability";
        public static string API_METHOD_CHECK_VIDEO_TRANSLATION_STATE = "/video/state";
        public static string API_METHOD_LIVE_SPORT_TYPES = "/live/sports";
        public static string API_METHOD_LIVE_EVENTS = "/live/events";
        public static string API_METHOD_LIVE_EVENTS_DETAILED = "/live/detailed";
        public static string API_METHOD_LIVE_EXTRAS = "/live/extras";
        public static string API_METHOD_LIVE_FUTURE_EVENTS_LIST = "/live/future";
        public static string API_METHOD_TOTO_BETS_LIST = "/toto/betlist";
        public static string API_METHOD_TOTO_CHECKOUT = "/toto/checkout";
        public static string API_METHOD_TOTO_WIN_BETS = "/toto/winbets";
        public static string API_METHOD_TOTO_BETS = "/toto/bets";
        public static string API_METHOD_TOTOS_ARCHIVE_LIST = "/toto/archive";
        public static string API_METHOD_TOTOS_CURRENT_LIST = "/toto/current";
        public static string API_METHOD_ADD_LIVECART_ITEM = "/livecart/add";
        public static string API_METHOD_REMOVE_LIVECART_ITEM = "/livecart/remove";
        public static string API_METHOD_CLEAR_LIVECART = "/livecart/clear";
        public static string API_METHOD_MAKE_QUICK_BET = "/bets/quick";
        public static string API_METHOD_CHECKOUT_CART = "/cart/checkout";
        public static string API_METHOD_CHECKOUT_LIVECART = "/livecart/checkout";
        public static string API_METHOD_LIST_LIVECART = "/livecart/list";
        public static string API_METHOD_REMOVE_CART_ITEM = "/cart/remove";
        public static string API_METHOD_CLEAR_CART = "/cart/clear";
        public static string API_METHOD_ADD_CART_ITEM = "/cart/add";
        public static string API_METHOD_LIST_CART_ITEMS = "/cart/list";
        public static string API_METHOD_CHECKLIST_CART = "/cart/checklist";
        public static string API_METHOD_GET_LIVECART_ITEM_SYMBOLS = "/livecart/symbols";
        public static string API_METHOD_GET_NOTIFICATIONS = "/notifications/list";
        public static string API_METHOD_MARK_NOTIFICATION_READED = "/notifications/read";
        public static string API_METHOD_GET_SCORES = "/scores?";
        public static string API_METHOD_GET_LIVESCORES = "/livescores";
        public static string API_METHOD_GET_EVENT_STATS = "/stats/event";
        public static string API_METHOD_GET_EVENT_STATS_PAGE = "/stats/page";
        public static string API_METHOD_GET_TOURNAMENT_GRID = "/stats/grid";
        public static string API_METHOD_GET_SERVER_TIME = "/time";
        public static string API_METHOD_GET_TOKEN = "/token/get";
        public static string API_METHOD_GET_USER_SETTINGS = "/settings/get";
        public static string API_METHOD_GET_UPDATE_INFO = "/update/info";
        public static string API_METHOD_OFFLINE_SPORT_TYPES = "/line/sports";
        public static string API_METHOD_OFFLINE_CHAMPIONSHIPS = "/line/championships";
        public static string API_METHOD_OFFLINE_EVENTS_DETAILED = "/line/events";
        public static string API_METHOD_OFFLINE_EXTRAS = "/line/extras";
        public static string API_METHOD_GET_CART_ITEM_SYMBOLS = "/cart/symbols";
        public static string API_METHOD_GET_AVAILABLE_WITHDRAW_SYSTEMS = "/payments/withdraw/systems";
        public static string API_METHOD_GET_AVAILABLE_DEPOSIT_SYSTEMS = "/payments/deposit/systems";
        public static string API_METHOD_GET_WITHDRAW_PAYMENT_FORM = "/payments/withdraw/form";
        public static string API_METHOD_GET_DEPOSIT_PAYMENT_FORM = "/payments/deposit/form";
        public static string API_METHOD_MAKE_WITHDRAW = "/payments/withdraw/make";
        public static string API_METHOD_MAKE_DEPOSIT = "/payments/deposit/make";
        public static string API_METHOD_UPDATE_USER_SETTINGS = "/settings/update";
        public static string API_METHOD_GET_SEGMENTS = "/segments";
        /// <summary>
        /// Checkout status has separate paths for line and live, so callers must choose the one
        /// that matches the cart they checked out.
        /// </summary>
        public static string API_METHOD_GET_OFFLINE_CHECKOUT_STATUS = "/checkout/status/line";
        public static string API_METHOD_GET_LIVE_CHECKOUT_STATUS = "/checkout/status/live";
        public static string API_METHOD_GET_SOURCES = "/sources";
        public static string API_METHOD_REFRESH_CAPTURE = "/capture/refresh";

        /// <summary>
        /// Это список, адреса которых подлежат смене на альтернативные (если таковы будут)
        /// </summary>
        private static List<string> _possibleWebsites = new List<string>();

        /// <summary>
        /// Список ip адресов основного сервера
        /// </summary>
        private static List<CoreServer> _ips = new List<CoreServer>();

        /// <summary>
        /// Список ip адресов основного сервера для веб-сокета
        /// </summary>
        private static List<CoreWebsocketServer> _webSocketIps = new List<CoreWebsocketServer>();

        /// <summary>
        /// Both development constants hold the same value.
        /// </summary>
        private const string _development_ort_host = "10.1.30.10";
        private const string _development_website = "10.1.30.10";

        /// <summary>
        /// Устанавливает основные (проверяемые перед альтернативными) адреса сервера.
        /// </summary>
        /// <exception cref="InvalidDataException">Исключение, если список пуст или строка не является ip-адресом или именем хоста</exception>
        public static CoreServer[] CoreIPs
        {
            set
            {
                // The lock is taken on the list that is about to be replaced, so the lock object
                // itself changes with each assignment.
                lock (_ips)
                {
                    // Enumerable.Count throws ArgumentNullException on a null array. An empty
                    // array is rejected with InvalidDataException.
                    if (value.Count() < 1)
                        throw new InvalidDataException("Список адресов не должен быть пустым");
                    for (int i = 0; i < value.Count(); i++)
                    {
                        // Only IPv4 literals and DNS names pass. For example, "::1" is classed as
                        // IPv6, so it throws, and so does anything Uri.CheckHostName reports as
                        // Unknown.
                        if (Uri.CheckHostName(value[i].Ip) != UriHostNameType.IPv4 && Uri.CheckHostName(value[i].Ip) != UriHostNameType.Dns)
                            throw new InvalidDataException("CoreIP не должно содержать ссылок и сторонних символов");
                    }

                    // The array is copied into a List of CommonCoreServer for ShuffleIps. The
                    // result is cast back to CoreServer, so it relies on ShuffleIps returning the
                    // same element type.
                    _ips = ShuffleIps(new List<CommonCoreServer>(value)).Cast<CoreServer>().ToList();
                    lock (_coreIPsLock)
                    {
                        // Only the core counter is reset here. The websocket counter and the
                        // HttpClient are left alone.
                        _serverIpChecked = 0;
                    }
                }
            }
            get
            {
                // ToArray returns a new array, so changes to it do not reach _ips.
                return _ips.ToArray();
            }
        }

        /// <summary>
        /// Устанавливает основные (проверяемые перед альтернативными) адреса сервера для веб-сокета.
        /// </summary>
        /// <exception cref="InvalidDataException">Исключение, если список пуст или строка не является ip-адресом или именем хоста</exception>
        public static CoreWebsocketServer[] CoreWebsocketIPs
        {
            set
            {
                // As with CoreIPs, a null array throws ArgumentNullException from Count and an
                // empty one throws InvalidDataException.
                if (value.Count() < 1)
                    throw new InvalidDataException("Список адресов не должен быть пустым");
                for (int i = 0; i < value.Count(); i++)
                {
                    // Uses the same IPv4-or-DNS rule as CoreIPs, with the two checks in the other
                    // order.
                    if (Uri.CheckHostName(value[i].Ip) != UriHostNameType.Dns && Uri.CheckHostName(value[i].Ip) != UriHostNameType.IPv4)
                        throw new InvalidDataException("WebsocketIP не должно содержать ссылок и сторонних символов");
                }

                // The array goes straight to ShuffleIps without a List copy. The result is cast to
                // CoreWebsocketServer.
                _webSocketIps = ShuffleIps(value).Cast<CoreWebsocketServer>().ToList();
                lock (_coreWebsocketIPsLock)
                {
                    // This resets the websocket checked counter, because the new
                    // addresses have not been probed yet.
                    _serverWebsocketIpChecked = 0;
                }
            }
            get
            {
                // Returns a copy, so callers cannot change the stored list through it.
                return _webSocketIps.ToArray();
            }
        }

        /// <summary>
        /// Список первоочередных сайтов. Формат: прототокол "http" или протокол "https" + имя сайта.
        /// </summary>
        public static string[] CoreSources
        {
            set
            {
                // A null array throws ArgumentNullException from Count. An empty array throws
                // InvalidDataException.
                if (value.Count() < 1)
                    throw new InvalidDataException("Длинна массива не должна быть равна нулю");
                for (int i = 0; i < value.Count(); i++)
                {
                    Uri t;
                    if (!Uri.TryCreate(value[i], UriKind.Absolute, out t) || (t.Scheme != Uri.UriSchemeHttp && t.Scheme != Uri.UriSchemeHttps))
                        throw new InvalidDataException("Сторонние сайты должны быть заданы в представлении Uri, начиная со схемы Uri Http или Https");
                }
                // The strings are copied into a new list in the given order. Unlike the IP lists,
                // they are not passed through ShuffleIps, and no checked counter is reset.
                _possibleWebsites = new List<string>(value);
            }
            get
            {
                // Returns a new array, so edits to it leave _possibleWebsites unchanged.
                return _possibleWebsites.ToArray();
            }
        }

        public static string BaseUrl
        {
            // The returned value still contains SERVER_IP_TAG. Putting a real host in its place is
            // left to whoever uses it.
            get { return BASE_URL; }
        }
    }
}
