/*
 * Asks Windows to open the Flip 3D window switcher once, then exits.
 */
using GlassLib;

namespace Flip3DApp
{
    class Program
    {
        static void Main(string[] args)
        {
            // Failures and unsupported systems are reported by StartFlip3D's own message boxes.
            Dwm.StartFlip3D();
        }
    }
}
