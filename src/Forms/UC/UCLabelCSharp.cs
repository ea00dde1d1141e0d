/*
 * Provides a Label that carries a Name, whose Dispose only records that it has been disposed,
 * since it holds no timer or executor to release.
 */
using System;

using System.Timers;

using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCLabelCSharp : Label, IDisposable
    {
        private bool _disposed = false;
        public string Name = string.Empty;

        public UCLabelCSharp(string name)
            : base()
        {
            Name = name;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
