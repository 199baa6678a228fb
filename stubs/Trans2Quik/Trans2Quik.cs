// Stand-in for TRANS2QUIK.dll, the native API of the QUIK terminal (the host program),
// which does not exist off Windows and without a terminal. Each namespace Trans2QuikAPI_N
// (and RiskMan.Providers.Trans2QuikAPI_6) gets its own class Trans2Quik with its own
// connection state, as the ten copies of the DLL that RiskMan loads have.
// CONNECT succeeds for an existing terminal folder; SEND_ASYNC_TRANSACTION checks the
// "KEY=VALUE;" string, numbers new orders and keeps them, kills or moves known ones,
// refuses unknown ones, and answers through the reply callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Trans2QuikStub
{
    public class Terminal<T> where T : Terminal<T>
    {
        public enum Result
        {
            SUCCESS = 0, FAILED = 1, QUIK_TERMINAL_NOT_FOUND = 2, DLL_VERSION_NOT_SUPPORTED = 3,
            ALREADY_CONNECTED_TO_QUIK = 4, WRONG_SYNTAX = 5, QUIK_NOT_CONNECTED = 6, DLL_NOT_CONNECTED = 7,
            QUIK_CONNECTED = 8, QUIK_DISCONNECTED = 9, DLL_CONNECTED = 10, DLL_DISCONNECTED = 11,
            MEMORY_ALLOCATION_ERROR = 12, WRONG_CONNECTION_HANDLE = 13, WRONG_INPUT_PARAMS = 14
        }

        public delegate void CONNECTION_STATUS_CALLBACK(Result connectionEvent, int extendedErrorCode, string infoMessage);
        public delegate void TRANSACTION_REPLY_CALLBACK(Result result, int extendedErrorCode, int replyCode, int transId, double orderNum, string replyMessage);

        private static CONNECTION_STATUS_CALLBACK _status;
        private static TRANSACTION_REPLY_CALLBACK _reply;
        private static string _path;
        private static double _number;

        /// <summary>Заявки и стоп-заявки, принятые терминалом: номер → поля транзакции</summary>
        public static readonly Dictionary<double, Dictionary<string, string>> Orders = new Dictionary<double, Dictionary<string, string>>();

        public static Result SET_CONNECTION_STATUS_CALLBACK(CONNECTION_STATUS_CALLBACK callback, out int error, StringBuilder msg, int msgSize)
        {
            _status = callback;
            return Done(Result.SUCCESS, out error, msg, "");
        }

        public static Result SET_TRANSACTIONS_REPLY_CALLBACK(TRANSACTION_REPLY_CALLBACK callback, out int error, StringBuilder msg, int msgSize)
        {
            _reply = callback;
            return Done(Result.SUCCESS, out error, msg, "");
        }

        public static Result CONNECT(string path, out int error, StringBuilder msg, int msgSize)
        {
            if (_path != null)
                return Done(Result.ALREADY_CONNECTED_TO_QUIK, out error, msg, "Соединение уже установлено");
            // This stub only checks that the folder exists and then reports QUIK_CONNECTED at
            // once, from inside CONNECT. The real DLL needs a running QUIK terminal at that path.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return Done(Result.QUIK_TERMINAL_NOT_FOUND, out error, msg, "Терминал QUIK не найден: " + path);
            _path = path;
            _status?.Invoke(Result.QUIK_CONNECTED, 0, "Терминал соединён с сервером");
            return Done(Result.SUCCESS, out error, msg, "Соединение установлено");
        }

        public static Result DISCONNECT(out int error, StringBuilder msg, int msgSize)
        {
            if (_path == null)
                return Done(Result.DLL_NOT_CONNECTED, out error, msg, "Соединения нет");
            _path = null;
            return Done(Result.SUCCESS, out error, msg, "Соединение разорвано");
        }

        public static Result SEND_ASYNC_TRANSACTION(string transaction, out int error, StringBuilder msg, int msgSize)
        {
            if (_path == null)
                return Done(Result.DLL_NOT_CONNECTED, out error, msg, "Соединения с терминалом нет");
            var fields = Parse(transaction);
            int tid;
            if (fields == null || !fields.ContainsKey("ACTION") || !fields.ContainsKey("TRANS_ID") || !int.TryParse(fields["TRANS_ID"], out tid))
                return Done(Result.WRONG_SYNTAX, out error, msg, "Неверный синтаксис транзакции");
            string action = fields["ACTION"];
            if (action == "NEW_ORDER" || action == "NEW_STOP_ORDER")
            {
                if (!new[] { "CLASSCODE", "SECCODE", "OPERATION", "QUANTITY" }.All(fields.ContainsKey))
                    return Done(Result.WRONG_SYNTAX, out error, msg, "Не заданы параметры заявки");
                double number = ++_number;
                Orders[number] = fields;
                // This stub invokes the reply callback on the caller's thread, before
                // SEND_ASYNC_TRANSACTION returns, and sends nothing to a trading server. The real
                // DLL delivers the reply later, once the QUIK server answers.
                Reply(Result.SUCCESS, 3, tid, number, (action == "NEW_ORDER" ? "Заявка " : "Стоп-заявка ") + number + " зарегистрирована");
            }
            else if (action == "KILL_ORDER" || action == "KILL_STOP_ORDER" || action == "MOVE_ORDERS")
            {
                string key = action == "KILL_ORDER" ? "ORDER_KEY" : action == "KILL_STOP_ORDER" ? "STOP_ORDER_KEY" : "FIRST_ORDER_NUMBER";
                string kind = action == "KILL_STOP_ORDER" ? "NEW_STOP_ORDER" : "NEW_ORDER";
                double number;
                if (!fields.ContainsKey(key) || !double.TryParse(fields[key], out number))
                    return Done(Result.WRONG_SYNTAX, out error, msg, "Не задан номер заявки");
                if (!Orders.ContainsKey(number) || Orders[number]["ACTION"] != kind)
                    Reply(Result.FAILED, 4, tid, 0, "Не найдена заявка " + number);
                else if (action == "MOVE_ORDERS")
                {
                    if (fields.ContainsKey("FIRST_ORDER_NEW_PRICE"))
                        Orders[number]["PRICE"] = fields["FIRST_ORDER_NEW_PRICE"];
                    if (fields.ContainsKey("MODE") && fields["MODE"] == "1" && fields.ContainsKey("FIRST_ORDER_NEW_QUANTITY"))
                        Orders[number]["QUANTITY"] = fields["FIRST_ORDER_NEW_QUANTITY"];
                    Reply(Result.SUCCESS, 3, tid, number, "Заявка " + number + " перемещена");
                }
                else
                {
                    Orders.Remove(number);
                    Reply(Result.SUCCESS, 3, tid, number, "Заявка " + number + " снята");
                }
            }
            else
                return Done(Result.WRONG_SYNTAX, out error, msg, "Неизвестное действие " + action);
            return Done(Result.SUCCESS, out error, msg, "");
        }

        /// <summary>Разбор строки "KEY=VALUE; KEY=VALUE;"; null, если часть без '='</summary>
        private static Dictionary<string, string> Parse(string transaction)
        {
            var fields = new Dictionary<string, string>();
            foreach (var part in (transaction ?? "").Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0)
                    return null;
                fields[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            return fields;
        }

        private static void Reply(Result result, int replyCode, int tid, double number, string message)
        {
            _reply?.Invoke(result, result == Result.SUCCESS ? 0 : 1, replyCode, tid, number, message);
        }

        private static Result Done(Result result, out int error, StringBuilder msg, string message)
        {
            error = result == Result.SUCCESS ? 0 : (int)result;
            if (msg != null)
                msg.Clear().Append(message);
            return result;
        }
    }
}

namespace Trans2QuikAPI_0 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_1 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_2 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_3 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_4 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_5 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace RiskMan.Providers.Trans2QuikAPI_6 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_7 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_8 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
namespace Trans2QuikAPI_9 { public class Trans2Quik : Trans2QuikStub.Terminal<Trans2Quik> { } }
