using System.Threading;

namespace GardaVo
{
    public static class ThreadExtensions
    {
        /// <summary>
        /// XNA chose an Xbox 360 hardware thread here; on this platform the OS schedules threads.
        /// </summary>
        public static void SetProcessorAffinity(this Thread thread, int[] processors)
        {
        }
    }
}
