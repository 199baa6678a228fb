/*
 * Exposes the tray icon. Each get builds a new Icon from a fresh stream of the embedded resource,
 * so the caller owns what it receives.
 */
using System.Drawing;

namespace RiskMan.Properties
{
    /// <summary>
    /// Ресурсы программы
    /// </summary>
    internal class Resources
    {
        /// <summary>Значок в трее</summary>
        internal static Icon linechart_8075
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("RiskMan.linechart_8075.ico")); }
        }
    }
}
