/*
 * Builds a 3x3 correction matrix from nine calibration values and multiplies it by a three-element
 * integer vector. The caller supplies a _cal_ret whose mat is at least 3x3 and whose bectl holds
 * at least three items, since the constructor creates neither. calMagCaL must fill mat before
 * calCorrect writes the product into mag. m_dat keeps the last object given to calMagCaL, and
 * getCalData returns it.
 */
using System;
using System.Windows.Forms;

namespace Axel {
public class CalMag {
    
    public class _cal_reg {
        public Double d1;
        public Double d2;
        public Double d3;
        public Double d4;
        public Double d5;
        public Double d6;
        public Double d7;
        public Double d8;
        public Double d9;
        public Double dx;
        public Double dy1;
        public Double dy2;
    };
    
    public class _gio_mag_loc {
        public Double hx;
        public Double hy;
        public Double hz;
    };
    
    public class _cal_ret
    {
		public int[] bectl;
		public Double[,] mat;
		public readonly _cal_reg cal = new _cal_reg();
		public readonly _gio_mag_loc mag = new _gio_mag_loc();

    }
    public _cal_ret m_dat = null;
    
    public CalMag() {
        m_dat = new _cal_ret();
    }


	public void calMagCaL( ref _cal_ret dat ) {
        
        m_dat = dat;

		try {
        	dat.mat[0,0] = 1.0;

 	    	// Each off-diagonal entry is (value minus a fixed offset) times 0.01, e.g. d2 = 42
 	    	// gives 0.1 and d2 = 32 gives 0.
 	    	dat.mat[0,1] = (dat.cal.d2-32) * 0.01;
			dat.mat[0,2] = (dat.cal.d3-8) * 0.01;
            
	    	dat.mat[1,0] = (dat.cal.d4-32) * 0.01;
			// The diagonal entries add a base, e.g. d5 = 32 gives 0.7 and d9 = 64 gives 1.3.
			dat.mat[1,1] = (dat.cal.d5-32) * 0.01 + 0.7;
			dat.mat[1,2] = (dat.cal.d6-32) * 0.01;
    
        
			dat.mat[2,0] = (dat.cal.d7-32) * 0.01;
			dat.mat[2,1] = (dat.cal.d8-32) * 0.01;
			dat.mat[2,2] = (dat.cal.d9-64) * 0.01 + 1.3;
    	
		}catch( Exception ex ) {
 			MessageBox.Show(ex.Message , "error!");
		}
        	
    }
    

	/// <summary>
	/// dat.mag = dat.mat times (bectl[0], bectl[1], bectl[2]).
	/// </summary>
	public void calCorrect( ref _cal_ret dat ) {
		dat.mag.hx = dat.mat[0,0] * dat.bectl[0] + dat.mat[0,1] * dat.bectl[1] + dat.mat[0,2] * dat.bectl[2];
		dat.mag.hy = dat.mat[1,0] * dat.bectl[0] + dat.mat[1,1] * dat.bectl[1] + dat.mat[1,2] * dat.bectl[2];
		dat.mag.hz = dat.mat[2,0] * dat.bectl[0] + dat.mat[2,1] * dat.bectl[1] + dat.mat[2,2] * dat.bectl[2];
	}

	public _cal_ret getCalData() {
        return m_dat;
	}

	}

} // namespace Axel 
