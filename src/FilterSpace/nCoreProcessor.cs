using System;
using System.Threading;
using Microsoft.VisualC;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace FilterSpace
{
    public class nCoreProcessor : IDisposable
    {
		private unsafe filtersettings *fset;
        private int x;
		private int y;
		private int w;
		private int h;
        private Semaphore sync;
        private Semaphore upd;
        private Thread thread;

        private void ReleaseResources(){}

		/// <summary>
		/// Releases nothing, so Dispose() only suppresses finalization.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
		    Dispose(true);
			GC.SuppressFinalize(this);
		}
    }
}
