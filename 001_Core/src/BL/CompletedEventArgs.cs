namespace Core.BL
{
    using Core.DL;
    using fastJSON;
    using System.Threading.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using Core.BL.Managers;
    using System.Linq;
    using System.Collections;
    using Core.DAL;
    using System.Threading;
    
    /// <summary>
    /// Событие успешно завершённый запрос к серверу. Конкретные события наследуются от данного базового класса.
    /// Рекомендуется в каждом новом событии инкапсулировать Ответ от сервера.
    /// </summary>
    [Serializable]
    public class BaseApiCallCompletedEventArgs
    {
        /// <summary>
        /// Ответ сервера.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, object> Reply;

        /// <summary>
        /// Информация об ошибках
        /// </summary>
        public CallError Error { get; set; }

        /// <summary>
        /// Отправлявшийся запрос
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="Error">Объект с информацией об ошибках.</param>
        public BaseApiCallCompletedEventArgs(CallError Error)
        {
            this.Error = Error;
        }

        /// <summary>
        /// Запускает фоновую периодическую отправку репортов об ошибках.
        /// </summary>
        static BaseApiCallCompletedEventArgs()
        {
            // Runs once per process, on the first use of this type; the loop never ends, so from
            // then on a report attempt is made every SendReportInterval milliseconds.
            Task.Factory.StartNew(async () =>
            {
                while (true)
                {
                    // Sleeps before the first send, so reports added right after startup wait a
                    // full interval. The thread is blocked while it sleeps.
                    System.Threading.Thread.Sleep(SendReportInterval); // 5 минут

                    // Any failure is only logged and the loop keeps going; without this catch one
                    // exception would end background sending for the rest of the process.
                    try
                    {
                        await SendPayloadErrorReports();
                    }
                    catch (Exception exc)
                    {
                        Logging.Error(string.Concat("Exception occurred while sending error report: ", exc.Message));
                    }
                }
            });
        }

        #region Предотвращение потерь репортов об ошибках

        /// <summary>
        /// Очень странный тип коллекции, оправдано только тем, что нам нужен:
        /// 1. Чтобы операции с ним были потокобезопасны
        /// 2. Находили среди неотправляемых репортов тот, который только что вернулся
        /// результатом отправки конкретного метода API
        /// 3. Не добавлялась одна и та же ошибка несколько раз
        /// 
        /// </summary>
        [NonSerialized]
        protected static Dictionary<string, PayloadErrorReport> NotificationsDictionary = new Dictionary<string, PayloadErrorReport>();

        /// <summary>
        /// Объект, используемый для блокировки потоков при работе со словарём уведомлений.
        /// </summary>
        private static readonly object lockNotificationsDictionary = new object();

        /// <summary>
        /// Есть ли неотправленные репорты об ошибках.       
        /// </summary>
        public static bool HasUnsentNotifications { get { return NotificationsDictionary.Values.Count(n => !n.IsSent) > 0; } }

        /// <summary>
        /// Неотправленные данные об ошибках
        /// </summary>
        public static IEnumerable<PayloadErrorReport> UnsentNotifications
        {
            // Lazy query: it is evaluated each time it is enumerated, so it reflects the IsSent
            // flags at that moment.
            get { return NotificationsDictionary.Values.Where(n => !n.IsSent); }
        }
        /// <summary>
        /// Обработать неотправленные репорты как отправленные
        /// </summary>
        /// <param name="NotificationsCollection">Коллекция репортов, которые необходимо отметить как отправленные</param>
        public static void ProcessSendedNotifications(params PayloadErrorReport[] NotificationsCollection)
        {
            // Marking is one-way: a report marked as sent is never reset and stays in the
            // dictionary.
            for(int i=0; i<NotificationsCollection.Length; i++)
            {
                var Item = NotificationsCollection[i];
                // A report that is not held in the dictionary is skipped, so only stored reports
                // change state. The lookup scans every value, so each item costs time in
                // proportion to the dictionary size.
                if (!NotificationsDictionary.Values.Contains(Item))
                    continue;
                if (Item.IsSent)
                    continue;
                Item.IsSent = true;
            }
        }

        /// <summary>
        /// Добавить собственные сообщения об ошибках
        /// </summary>
        /// <param name="Notifications">Сообщения об об ошибках</param>
        public static void AddNotifications(params PayloadErrorReport[] Notifications)
        {
            // Adding is serialized by lockNotificationsDictionary. The readers and
            // ProcessSendedNotifications do not take this lock.
            lock (lockNotificationsDictionary)
                for (int i = 0; i < Notifications.Length; i++)
                {
                    var Item = Notifications[i];
                    // Hash is the key, so a second report with the same Hash is dropped and the
                    // first one stays. An empty call adds nothing.
                    if (NotificationsDictionary.ContainsKey(Item.Hash))
                        continue;
                    NotificationsDictionary.Add(Item.Hash, Item);
                }
        }

        /// <summary>
        /// Отправляет неотправленные репорты об ошибках
        /// </summary>
        /// <returns>true, если репорты были отправлены</returns>
        public async static Task<bool> SendPayloadErrorReports()
        {
            bool isSent = false;
            // With nothing unsent, no request is made and false is returned.
            if (HasUnsentNotifications)
            {
                // Sends every unsent report in one call, each as its string form. The result
                // decides whether anything is marked as sent.
                var reports = UnsentNotifications.ToArray();
                isSent = await ErrorReportingManager.SendErrorReport(CancellationToken.None, reports.Select(x => x.ToString()).ToArray());
                if (isSent)
                {
                    // Only the reports that were part of the payload are marked as sent; a report
                    // added during the await stays unsent.
                    ProcessSendedNotifications(reports);
                }
            }
            return isSent;
        }
        #endregion

        /// <summary>
        /// интервал времени между попытками отправить отчет об ошибках
        /// </summary>
        private const int SendReportInterval = 300000; // 5 минут

    }


    /// <summary>
    /// Событие успешно завершённый запрос к серверу, имеет в сообщении кэшируемые объекты.
    /// </summary>
    [Serializable]
    public class BasePayloadCompletedEventArgs<T> : BaseApiCallCompletedEventArgs
    {

        /// <summary>
        /// Это флаг для обозначения тех пакетов (в случае поданных через WS или longpoll), которые помимо самих событий содержат и завершенные события
        /// </summary>
        protected bool isSnapshot = false;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="callError">Ошибка, которая могла произойти при обращении к API</param>
        public BasePayloadCompletedEventArgs(CallError callError = null)
            : base(callError)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="reply">Summary list của các sự kiện</param>
        /// <param name="timestamp">Thời gian của summary list</param>
        /// <param name="error">Đối tượng lỗi</param>
        public BasePayloadCompletedEventArgs(Dictionary<long, T> reply, long timestamp, CallError error)
            : base(error)
        {
            // The dictionary is stored as given, not copied, so changes made by the caller show
            // through here.
            this.NewOrModifiedItems = reply;
            this.HttpModifyDate = timestamp;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="reply">Summary list của các sự kiện</param>
        /// <param name="deletedEvents">List xóa các event bị dăng ký trước đó</param>
        /// <param name="timestamp">Thời gian của summary list</param>
        /// <param name="error">Error Object</param>
        public BasePayloadCompletedEventArgs(Dictionary<long, T> reply, List<long> deletedEvents, long timestamp, CallError error)
            : base(error)
        {
            this.NewOrModifiedItems = reply;
            // A null list is allowed here; the DeletedEventsIds getter turns it into an empty
            // list.
            this.DeletedEventsIds = deletedEvents;
            this.HttpModifyDate = timestamp;

        }

        /// <summary>
        /// Признак того, что пакет является снимком (значение задаётся через SetIsSnapshot).
        /// </summary>
        public bool IsSnapshot
        {
            get { return isSnapshot; }
        }

        /// <summary>
        /// Новые или изменённые объекты
        /// </summary>
        private Dictionary<long, T> newOrModifiedItems;

        /// <summary>
        /// Новые или изменённые объекты
        /// </summary>
        public Dictionary<long, T> NewOrModifiedItems
        {
            get 
            {
                // Never returns null. The first read creates an empty dictionary, so callers can
                // add items without a check. Setting null brings the empty default back on the
                // next read.
                if (newOrModifiedItems == null)
                    newOrModifiedItems = new Dictionary<long, T>();
                return newOrModifiedItems; 
            }
            set { newOrModifiedItems = value; }
        }

        /// <summary>
        /// Список удалённых событий. Класс-наследник сам определять, что удалять и как.
        /// </summary>
        private List<long> deletedEventsIds;

        /// <summary>
        /// Получает список удалённых событий. Класс-наследник сам определять, что удалять и как.
        /// </summary>
        public List<long> DeletedEventsIds
        {
            get
            {
                // Same rule as NewOrModifiedItems: a missing list reads as a new empty list, never
                // null.
                if (deletedEventsIds == null)
                    deletedEventsIds = new List<long>();
                return deletedEventsIds;
            }
            set { deletedEventsIds = value; }
        }

        /// <summary>
        ///  Timestamp của các event.
        /// </summary>
        public long HttpModifyDate { get; set; }

        /// <summary>
        /// Применение изменений. Базовая реализация ничего не делает,
        /// наследники переопределяют её при необходимости.
        /// </summary>
        /// <param name="modifyInfo">Объект с данными об изменениях</param>
        /// <param name="GcCollect">Признак сборки мусора (в базовой реализации не используется)</param>
        /// <returns></returns>
        public virtual async Task ApplyChanges(BasePayloadCompletedEventArgs<T> modifyInfo, bool GcCollect = false)
        {
        }

        /// <summary>
        /// Применение изменений, полученных при подключении к websocket
        /// </summary>
        /// <param name="WebSocketMessage">Объект с данными об изменениях</param>
        /// <returns></returns>
        public virtual async Task ApplyWebSocketChanges(Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs WebSocketMessage)
        {
        }
        
        /// <summary>
        /// Просто кладёт в поле isSnapshot значение.
        /// </summary>
        /// <param name="isSnapshot">Признак снимка</param>
        /// <returns></returns>
        public virtual BasePayloadCompletedEventArgs<T> SetIsSnapshot(bool isSnapshot)
        {
            // Returns this so the call can be chained after the constructor.
            this.isSnapshot = isSnapshot;
            return this;
        }
    }
}
