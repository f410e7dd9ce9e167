using System;
using System.Runtime.InteropServices;

namespace GlassLib
{
    public static class Dwm
    {
        private const int  S_OK = 0;
        private const string DwmApi = "DwmApi";
        private const string User32 = "User32";

        #region DLL Imports

        [DllImport(User32, CharSet=CharSet.Auto)]
        private static extern int MessageBox(IntPtr hWnd, String text, String caption, uint type);

        /// <summary>
        /// Determines whether Desktop Window Manager (DWM) composition is enabled.
        /// Applications can listen for composition state changes by handling the
        /// WM_DWMCOMPOSITIONCHANGED notification.
        /// </summary>
        /// <param name="pfEnabled">Pointer to a value that, when this function returns successfully, receives TRUE if DWM composition is enabled; otherwise, FALSE</param>
        /// <returns>S_OK if the function succeeds and an HRESULT error code otherwise.</returns>
        [DllImport(DwmApi)]
        private static extern int DwmIsCompositionEnabled(
            [MarshalAs(UnmanagedType.Bool)] ref bool pfEnabled);

        /// <summary>
        /// Imported by ordinal rather than by name, so the entry is resolved by its export number
        /// in DwmApi when first called.
        /// </summary>
        [DllImport(DwmApi, EntryPoint = "#105")]
        private static extern int DwmpStartFlip3D();
        #endregion DLL Imports

        #region Error Handler

        ///<summary>
        /// Handle an HRESULT error code. If the error code is 0 or greater than 0 (0 == S_OK), this function
        ///     returns.  On Error code, this function throws a COMException.
        /// </summary>
        /// <param name="hRes">hRes is the HRESULT return value that needs to be handled</param>
        /// <exception cref="COMException">
        ///     On error this is called
        /// </exception>
        private static void HR(int hRes)
        {
            // HRESULT failures have the high bit set, so only negative values throw; positive
            // success codes pass like S_OK.
            if (hRes < 0)
                throw Marshal.GetExceptionForHR(hRes);
        }

        #endregion Error Handler

        public static bool IsWindowsVista()
        {
            System.Version version = Environment.OSVersion.Version;
            // Requires major version 6 or later and build 5365 or later. For example, 6.1.7601
            // passes and 5.1.2600 fails.
            return (version.Major >= 6 && version.Minor >= 0 && version.Build >= 5365);
        }

        /// <summary>
        /// Returns false on releases failing IsWindowsVista without calling into DwmApi. A failed
        /// HRESULT throws a COMException instead of returning false.
        /// </summary>
        public static bool IsCompositionEnabled()
        {
            bool en = false;
            // P/Invoke binds DwmApi only when a call is made, so this guard keeps the DLL from
            // being loaded where the version check fails.
            if (IsWindowsVista())
            {
                HR(DwmIsCompositionEnabled(ref en));
            }
            return en;
        }

        public static void StartFlip3D()
        {
            if (IsWindowsVista()) //windows vista
            {
                // With composition off, the method does nothing and shows no dialog.
                if (IsCompositionEnabled())
                {
                    // Catches load or entry-point exceptions and failed HRESULTs from the native call
                    // and shows them as a warning dialog instead of letting the process crash.
                    try
                    {
                        HR(DwmpStartFlip3D());
                    }
                    catch (Exception e)
                    {
                        MessageBox(IntPtr.Zero, "Could not invoke Flip 3D: " + e.Message,
                            "Flip3D App", 48 /* MB_OK | MB_ICONWARNING */);
                    }
                }
            }
            else //not windows vista
            {
                MessageBox(IntPtr.Zero, "This application is to be used in Windows Vista (build 5381 and up) only."
                    + "\r\nFlip 3D functionality is not available in other releases of Microsoft Windows.",
                    "Flip3D App", 64 /* MB_OK | MB_ICONINFORMATION */);
            }
        }
    }
}
