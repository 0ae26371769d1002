/*
 * Holds gyro samples as four parallel lists, where index i in time, GX, GY and GZ is one sample.
 * The lists start as null, so init must run before addData, delList or clrList. Every method locks
 * the instance with Monitor, so a sample is always added or removed in all four lists together.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Axel {
	/// <summary>
	/// gyb samples: the lists change together under the object's lock.
	/// </summary>
	public class dataReceiveGybCmd {

		public List<int> time;
		public List<Int16> GX;
		public List<Int16> GY;
		public List<Int16> GZ;

		/// <summary>
		/// Replaces the lists with new empty ones rather than clearing them.
		/// </summary>
		public void init(){
			Monitor.Enter(this);
			time = new List<int>();
			GX = new List<Int16>();
			GY = new List<Int16>();
			GZ = new List<Int16>();
			Monitor.Exit(this);
		}

		/// <summary>
		/// Drops the oldest iSize samples from each list; iSize must not exceed Count, or
		/// List.RemoveRange throws.
		/// </summary>
		public void delList(int iSize){
			Monitor.Enter(this);
			time.RemoveRange(0, iSize);
			GX.RemoveRange(0, iSize);
			GY.RemoveRange(0, iSize);
			GZ.RemoveRange(0, iSize);
			Monitor.Exit(this);
		}

		public void clrList(){
			Monitor.Enter(this);
			time.Clear();
			GX.Clear();
			GY.Clear();
			GZ.Clear();
			Monitor.Exit(this);
		}

		public void addData(UInt32 t, Int16 gx, Int16 gy, Int16 gz){
			Monitor.Enter(this);
			// In the default unchecked context, a time above int.MaxValue becomes negative here.
			time.Add((int)t);
			GX.Add(gx);
			GY.Add(gy);
			GZ.Add(gz);
			Monitor.Exit(this);
		}
	}
}
