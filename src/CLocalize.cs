using System.Globalization;
using System.Threading;

namespace LocalizeT
{
    /// <summary>
    /// Keeps the UI culture the program started in, so that worker and notification threads
    /// read the resources in the same language as the pages.
    /// </summary>
    public class CLocalize
    {
        static readonly object locker = new object();

        static CLocalize instance;

        readonly CultureInfo culture;

        CLocalize()
        {
            culture = Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// The first call, made by the start on the UI thread, fixes the culture.
        /// </summary>
        public static CLocalize getInstance()
        {
            lock (locker)
            {
                if (instance == null)
                    instance = new CLocalize();
                return instance;
            }
        }

        public CultureInfo getCulture()
        {
            return culture;
        }
    }
}
