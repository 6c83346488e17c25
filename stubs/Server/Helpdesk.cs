// The helpdesk of the stand-in server: one dialog per client (its User-Agent and address, since the
// dialog id and token are formatted into hidden templates and never arrive), its messages, an operator
// who answers each user message after replySeconds, offline mails and history requests. Reply
// attributes are the Core's Translate.DAL.Translate names (DAL/HelpdeskManager.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = Translate.DAL.Translate;

namespace StandIn
{
    sealed partial class Api
    {
        sealed class Message
        {
            public long Id, Status, Timestamp;   // Status: 0 from the user, 1 from the operator, 2 system
            public string Text, User;
            public DateTime At;
        }

        sealed class Dialog
        {
            public long Id, Token, Group;
            public string Client, Name, Operator, Iso;
            public bool Open = true;
            public List<Message> Messages = new List<Message>();
            public List<(DateTime Due, string Text)> Pending = new List<(DateTime, string)>();
        }

        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<JsonObject> mails = new List<JsonObject>();
        long lastMessageId;

        JsonNode Helpdesk { get { return w.Service["helpdesk"]; } }

        Dialog OpenDialog(Req r)
        {
            DeliverOperatorReplies(DateTime.UtcNow);
            var d = dialogs.LastOrDefault(x => x.Client == r.Client && x.Open);
            if (d == null)
                throw new ApiError((long)Core.BL.APIErrorCodes.AuthorizationRequired, "no open helpdesk dialog for this client: authorize first");
            return d;
        }

        void Say(Dialog d, long status, string text, string user)
        {
            var now = DateTime.UtcNow;
            long last = d.Messages.Count > 0 ? d.Messages.Max(m => m.Timestamp) : 0;
            d.Messages.Add(new Message { Id = ++lastMessageId, Status = status, Text = text, User = user, At = now, Timestamp = Math.Max(World.Ms(now), last + 1) });
        }

        /// <summary>The user's message, and the operator's answer to it, due in replySeconds.</summary>
        void FromUser(Dialog d, string text)
        {
            Say(d, 0, text, d.Name);
            string quote = text.Length > 40 ? text.Substring(0, 40) + "..." : text;
            d.Pending.Add((DateTime.UtcNow.AddSeconds((double)Helpdesk["replySeconds"]), string.Format(World.Text(Helpdesk["reply"], d.Iso), quote, text.Length)));
        }

        /// <summary>Called on each tick and before each helpdesk reply: the operator's answers that are due.</summary>
        void DeliverOperatorReplies(DateTime now)
        {
            foreach (var d in dialogs.Where(x => x.Open))
            {
                foreach (var p in d.Pending.Where(p => p.Due <= now).ToList())
                {
                    Say(d, 1, p.Text, d.Operator);
                    d.Pending.Remove(p);
                }
            }
        }

        /// <summary>The messages newer than modifyDate, keyed by id.</summary>
        static JsonObject Items(Dialog d, long md)
        {
            return Obj(d.Messages.Where(m => m.Timestamp > md).Select(m => Pair(m.Id, new JsonObject
            {
                [T.ParameterHelpdeskMessageId] = m.Id,
                [T.ParameterStatus] = m.Status,
                [T.ParameterMessage] = m.Text,
                [T.ParameterCreationDate] = World.Api(m.At).ToString("yyyy-MM-dd HH:mm:ss", Inv),
                [T.ParameterCreationTimestamp] = m.Timestamp,
                [T.ParameterUsername] = m.User
            })));
        }

        static JsonObject Common()
        {
            return new JsonObject { [T.ParameterNeedReport] = false, [T.ParameterErrorInfo] = "" };
        }

        bool OperatorsOnline()
        {
            int hour = World.Api(DateTime.UtcNow).Hour;
            return hour >= (int)Helpdesk["hours"][0] && hour < (int)Helpdesk["hours"][1];
        }

        /// <summary>Opens the client's dialog (or goes on with the open one) and takes its first message.</summary>
        JsonNode HelpdeskAuthorize(Req r)
        {
            var d = dialogs.LastOrDefault(x => x.Client == r.Client && x.Open);
            if (d == null)
            {
                long id = 1000 + dialogs.Count + 1;
                var operators = Helpdesk["operators"].AsArray();
                string uid = r.Field(H(41009));
                d = new Dialog
                {
                    Id = id, Token = Random.Shared.NextInt64(100000, 1000000000), Client = r.Client, Iso = r.Iso,
                    Group = (long)Helpdesk["groups"][0]["id"], Operator = (string)operators[(int)(id % operators.Count)],
                    Name = string.Format(World.Text(Helpdesk["guest"], r.Iso), uid ?? id.ToString())
                };
                dialogs.Add(d);
                Say(d, 2, string.Format(World.Text(Helpdesk["joined"], r.Iso), d.Operator), d.Operator);
            }
            var text = r.Field(H(41366));
            if (!string.IsNullOrWhiteSpace(text))
                FromUser(d, text);
            var reply = Common();
            reply[T.ParameterAuthorized] = true;
            reply[T.ParameterDialogId] = d.Id;
            reply[T.ParameterUserId] = d.Token;
            reply[T.ParameterGroup] = d.Group;
            reply[T.ParameterItems] = Items(d, 0);
            return reply;
        }

        JsonNode HelpdeskList(Req r)
        {
            var d = OpenDialog(r);
            var reply = Common();
            reply[T.ParameterDialogId] = d.Id;
            reply[T.ParameterDisplayName] = d.Name;
            reply[T.ParameterItems] = Items(d, r.Long("modifyDate"));
            return reply;
        }

        JsonNode HelpdeskAdd(Req r)
        {
            var d = OpenDialog(r);
            var text = r.Field(H(41366));
            if (string.IsNullOrWhiteSpace(text))
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "the message is empty");
            FromUser(d, text);
            var reply = Common();
            reply[T.ParameterItems] = Items(d, r.Long("modifyDate"));
            return reply;
        }

        JsonNode HelpdeskOperators(Req r)
        {
            var reply = Common();
            reply[T.ParameterOk] = OperatorsOnline();
            reply[T.ParameterGroups] = new JsonArray(Helpdesk["groups"].AsArray().Select(g => (JsonNode)new JsonObject
            {
                [T.ParameterId] = (long)g["id"],
                [T.ParameterOrder] = (long)g["order"],
                [T.ParameterName] = World.Text(g["name"], r.Iso)
            }).ToArray());
            return reply;
        }

        /// <summary>An offline message: kept when it has a text and an e-mail address.</summary>
        JsonNode HelpdeskMail(Req r)
        {
            string text = r.Field(H(41366)), mail = r.Field(H(41214)), name = r.Field(H(35752));
            bool ok = !string.IsNullOrWhiteSpace(text) && mail != null && mail.Contains('@');
            if (ok)
                mails.Add(new JsonObject { ["at"] = DateTime.UtcNow.ToString("o"), ["client"] = r.Client, ["email"] = mail, ["name"] = name, ["uid"] = r.Field(H(41009)), ["message"] = text });
            var reply = Common();
            reply[T.ParameterExists] = ok;
            reply[T.ParameterOk] = OperatorsOnline();
            reply[T.ParameterInfo] = ok ? "" : World.Text(Helpdesk["badMail"], r.Iso);
            return reply;
        }

        /// <summary>The dialog's history, sent to the e-mail address given (kept with the mails).</summary>
        JsonNode HelpdeskHistory(Req r)
        {
            var d = OpenDialog(r);
            string mail = r.Field(H(41214));
            if (mail == null || !mail.Contains('@'))
                throw new ApiError((long)Core.BL.APIErrorCodes.NotCorrectMessage, "no valid e-mail address");
            mails.Add(new JsonObject { ["at"] = DateTime.UtcNow.ToString("o"), ["client"] = r.Client, ["email"] = mail, ["history"] = Items(d, 0) });
            return Common();
        }

        JsonNode HelpdeskClose(Req r)
        {
            var d = OpenDialog(r);
            d.Open = false;
            d.Pending.Clear();
            return new JsonObject();
        }
    }
}
