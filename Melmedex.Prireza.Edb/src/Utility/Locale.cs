using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// locale info on the GDS exporting library
    /// </summary>
    public class Locale : EDBExceptionThrowingClass
    {
        /// <summary>
        /// Locale constructor
        /// </summary>
        public Locale()
            : base()
        {
        }

        /// <summary>
        /// The native side returns the locale name through a callback; it is captured as ASCII and
        /// becomes an empty string if nothing is set.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDB_GetLocale(int category, MarshalUtil.SetAsciiStringReturnValue current);

        /// <summary>
        /// The locale name is marshalled as an ANSI string, so non-ASCII names may not round-trip.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDB_SetLocale(int category, [MarshalAs(UnmanagedType.LPStr)] string locale, MarshalUtil.SetAsciiStringReturnValue current);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDB_ConfigThreadLocale(bool enable);


        /// <summary>
        /// Returns a string that identifies the current locale for the specified category.
        /// </summary>
        /// 
        /// <param name="category">Use value to specify the category for which the locale should be modified and can be the predefined category such as LC_COLLATE, LC_CTYPE, LC_MESSAGES, LC_MONETARY, LC_NUMERIC, LC_TIME.</param>
        /// <returns>string identifier of locale for a given category</returns>
        public static string GetLocale(int category)
        {
            NonNullReturnValueCapturer currentLocaleCaptureFunc = new NonNullReturnValueCapturer();
            EDB_GetLocale(category, currentLocaleCaptureFunc.AsciiStringSetter());
            // Native errors are checked before the value is returned, so a failed lookup throws at
            // or above ThrowSeverity instead of returning an empty string.
            return HandleErrors(currentLocaleCaptureFunc.StringReturnValue);
        }

        /// <summary>
        /// Returns a string that identifies the current locale for the specified category.
        /// </summary>
        /// 
        /// <param name="category">Use value to specify the category for which the locale should be modified and can be the predefined category such as LC_COLLATE, LC_CTYPE, LC_MESSAGES, LC_MONETARY, LC_NUMERIC, LC_TIME.</param>
        /// <param name="locale">new locale to set for the specified category.</param>
        /// <returns>string identifier of locale for a given category</returns>
        public static string SetLocale(int category, string locale)
        {
            NonNullReturnValueCapturer currentLocaleCaptureFunc = new NonNullReturnValueCapturer();
            EDB_SetLocale(category, locale, currentLocaleCaptureFunc.AsciiStringSetter());
            // Returns the name the native side reports after the change, which can differ from the
            // requested name.
            return HandleErrors(currentLocaleCaptureFunc.StringReturnValue);
        }

        /// <summary>
        /// Set per-thread locale using a conversion library function
        /// </summary>
        /// 
        /// <param name="enable">Whether enable the per thread locale</param>
        /// <returns>return 1 for success or -1 for failure</returns>
        public static int ConfigThreadLocale(bool enable)
        {
            // The raw native status is returned unchanged once the error check passes.
            return HandleErrors(EDB_ConfigThreadLocale(enable));
        }
    }
}
