// Stand-in for the maker's licence check (registration key and per-module account licences).
// The maker's licence server is not to be had: this check always refuses, so nothing passes it.
// It is compiled into RiskMan (it takes RiskMan's MainWindow).
namespace RiskMan
{
    /// <summary>Регистрация программы по идентификатору компьютера</summary>
    public class Register
    {
        public Register(string id)
        {
            IsRun = false;
            message = "Программа не зарегистрирована для этого компьютера (" + id + "). Сервер лицензий недоступен.";
        }

        public bool IsRun { get; private set; }

        public string message { get; private set; }
    }

    /// <summary>Лицензии на счета по модулям ("RM", "SL", "RMinvestor")</summary>
    public class VerificationLicense
    {
        /// <summary>Занять лицензию модуля на счета: всегда отказ</summary>
        public bool CountAccountLicense(MainWindow mainWindow, string module)
        {
            return false;
        }

        public void RemoveAccountLicense(MainWindow mainWindow, string module)
        {
        }
    }
}
