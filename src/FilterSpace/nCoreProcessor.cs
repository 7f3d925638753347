using System;
using System.Threading;
using System.Runtime.InteropServices;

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
		private int passes;

		/// <summary>
		/// Starts a thread that runs FilterCore on the region once a pass: it waits on upd for the
		/// go and releases sync when its part is done. It ends after the last pass.
		/// </summary>
		public unsafe nCoreProcessor(filtersettings* f, int x, int y, int w, int h, int passes, Semaphore sync, Semaphore upd)
		{
			fset = f;
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.passes = passes;
			this.sync = sync;
			this.upd = upd;
			thread = new Thread(Run);
			thread.Start();
		}

		private unsafe void Run()
		{
			for (int p = 0; p < passes; p++)
			{
				upd.WaitOne();
				ImageFilter.FilterCore(fset, x, y, w, h);
				sync.Release();
			}
		}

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
