/*
 * Orders port names numerically by the digits after their first three characters, so COM10 sorts
 * after COM2.
 */
using System;

namespace DetectComPort
{
    public class ComNumComparer : System.Collections.IComparer
    {
        #region IComparer メンバ

        public virtual int Compare(object x, object y)
        {
            // 数値化処理を追加
            int x1 = System.Convert.ToInt32(((string)x).Substring(3));
            int y1 = System.Convert.ToInt32(((string)y).Substring(3));
            return x1.CompareTo(y1);
        }
        #endregion
    }
}
