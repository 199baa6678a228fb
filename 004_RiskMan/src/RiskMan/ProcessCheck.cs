using System.Diagnostics;
using System.Linq;

namespace RiskMan
{
    /// <summary>
    /// Проверка перед подключением: запущен ли терминал QUIK (процесс info)
    /// </summary>
    public class ProcessCheck
    {
        public bool Check()
        {
            bool isRun = Process.GetProcesses().Any(p => p.ProcessName.ToLower() == "info");
            if (!isRun)
                Config.cfg.SetLog("Терминал QUIK (info.exe) не запущен", GetType(), System.Reflection.MethodBase.GetCurrentMethod());
            return isRun;
        }
    }
}
