/*
 * Runs a resource lookup after making the thread's UI culture match its formatting culture, so
 * resource strings follow the same culture as number and date formatting.
 */
using System;
using System.Threading;
using System.Globalization;

namespace Yo.Web.Resources
{
    internal static class ClientCultureBasedResources
    {
        private static CultureInfo CurrentCulture
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// Synchronized locks on the type, so only one lookup runs at a time across all threads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal static string GetResource(Func<string> resourceGrabber)
        {
            // The thread keeps this UI culture after the call, because it is never restored.
            Thread.CurrentThread.CurrentUICulture = CurrentCulture;
            return resourceGrabber.Invoke();
        }
    }
}
