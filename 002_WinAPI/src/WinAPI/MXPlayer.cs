/*
 * Forwards player setup and per-frame drawing to native calls, casting the managed IntPtr instance
 * and window handles to raw pointers.
 */
using System;

namespace MXViewManagerWrapper
{
    public class MXPlayer
    {
        public static void PlayerInit( IntPtr instance, IntPtr handle )
        {
            unsafe
            {
                NativeMethods.PlayerInitialize( (void*)instance, (void*)handle );
            }
        }

        public static void PlayerDraw( bool is_loaded )
        {
            NativeMethods.PlayerDraw( is_loaded );
        }
    }
}
