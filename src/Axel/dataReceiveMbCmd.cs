/*
 * Holds time and X, Y, Z sample lists plus two Double values. All four stay null until init()
 * creates empty lists and sets the values to 49 and 7.
 */
using System;
using System.Collections.Generic;

namespace Axel {
	public class dataReceiveMbCmd {

		public List<int> time;
		public List<Double> X;
		public List<Double> Y;
		public List<Double> Z;
        public Double m_dFukukaku;
        public Double m_dHenkaku;

	    public dataReceiveMbCmd (){

	    }

	    public void init(){
			time = new List<Int32>();
			X = new List<double>();
			Y = new List<double>();
			Z = new List<double>();
            m_dFukukaku = 49d;
            m_dHenkaku = 7d;
 	    }


	}
}
