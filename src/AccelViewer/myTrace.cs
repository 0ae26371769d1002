/*
 * Records up to 1048576 pairs of a tick count and a caller-supplied number in two preallocated
 * arrays. A mutex guards Init and Add, and write prints the entries below iIndex to the debug
 * output.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace AccelViewer
{
	public class myTrace : IDisposable
	{
		public int[] arrTraceTime;	// at milliseconds tick count
		public int[] arrTraceNo;
		public int iIndex;
		public Mutex myTraceMutex;

		public myTrace()
		{
			arrTraceTime = new int[1048576];
			arrTraceNo = new int[1048576];
			myTraceMutex = new Mutex();
			Init();
		}

		public void Init()
		{
			myTraceMutex.WaitOne();
			for (int i = 0; i < 1048576; i++)
			{
				arrTraceTime[i] = -1;
				arrTraceNo[i] = -1;
			}
			iIndex = 0;
			myTraceMutex.ReleaseMutex();
		}

		public void Add(int iTraceNo)
		{
			myTraceMutex.WaitOne();
			if (iIndex < 1048576)
			{
				arrTraceTime[iIndex] = System.Environment.TickCount;
				arrTraceNo[iIndex] = iTraceNo;
				// After the last slot the index wraps to 0, so new entries overwrite the array
				// from the start, and write then lists only those below the new index.
				iIndex = (iIndex + 1) % 1048576;
			}
			myTraceMutex.ReleaseMutex();
		}

		public void write()
		{
			for (int i = 0; i < iIndex; i++)
			{
				Debug.WriteLine(string.Format("{0},{1},{2}", i, arrTraceTime[i], arrTraceNo[i]));
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				myTraceMutex.Close();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
