/*
 * Groups per-slice point arrays with single apex, base and septal points and two slice numbers;
 * the class only holds data.
 */
namespace K
{
    /// <summary>
    /// 
    /// 心腔の範囲を調べるクラス
    /// Point配列には，基部から心尖部の順に座標が入る
    /// apexは心尖部
    /// 
    /// </summary>

    #region class HeartPoint
    public class HeartPoint
    {

        #region フィールド
        public int apexk;       //心尖部の断層番号
        public int basek;       //心基部の断層番号


        public Point[] center;  //短軸画像の左心室心筋の radial の中程の点
        public Point[] trim1;   //中隔寄りの点
        public Point[] trim2;   //外壁よりの点
        public Point tapex1;    //tate画像における尖部．
        public Point tapex2;    //この２つの点は，上からの画像における外壁寄りの点
        public Point tbase1;    //基部における短軸画像上での外壁も
        public Point tbase2;    //中隔よりの２つの点
        public Point asep;      //左心室の最も中隔よりの点
        public Point isep;      //左心室の最も外壁寄りの点
        #endregion



        #region コンストラクタ
        /// <summary>
        /// Allocates k entries in each array and gives every slot, and every single point, its own
        /// Point instance, so no entry is null and writing one entry's fields never changes
        /// another.
        /// </summary>
        public HeartPoint(int k)
        {
            center = new Point[k];
            trim1 = new Point[k];
            trim2 = new Point[k];
            for (int n = 0; n < k; n++)
            {
                center[n] = new Point();
                trim1[n] = new Point();
                trim2[n] = new Point();
            }
            tapex1 = new Point();
            tapex2 = new Point();
            tbase1 = new Point();
            tbase2 = new Point();
            asep = new Point();
            isep = new Point();
        }
        #endregion

    }
    #endregion

}
