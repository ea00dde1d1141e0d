using System;
using System.Threading;

namespace TALBEREL
{
    /// <summary>
    /// Base for objects that release resources: Dispose runs DisposeOverride once, however often
    /// it is called.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        private int _disposing;

        /// <summary>
        /// True from the start of the first Dispose call on.
        /// </summary>
        public bool IsDisposing
        {
            get { return _disposing != 0; }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposing, 1) != 0)
                return;
            DisposeOverride();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeOverride()
        {
        }
    }
}
