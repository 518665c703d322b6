/*
 * Shared imaging utilities built around Data, which carries a volume's dimensions, metadata,
 * progress bar and colour table. Images are flat float arrays addressed through Data.p, with x
 * varying fastest, then y, then slice, then a 1-based frame. The Filter methods read one such
 * array and write another, report progress on data.prog and call Application.DoEvents so the form
 * keeps repainting. Col loads 256-entry colour tables from text files, Point maps a mouse position
 * on a tiled display back to voxel indexes, and Directory splits the loaded file's path into its
 * folder and parent folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;




namespace K
{
    #region 処理をまとめた class Filter
    /// <summary>
    /// Filter.Medianで中央値
    /// </summary>
    public class Filter
    {
        #region Median
        /// <summary>
        /// Median 中央値
        /// 周囲3×3×3の値の中央値に置換する．
        /// </summary>
        /// <param name="inimage"></param>
        /// <param name="data"></param>
        /// <param name="outimage"></param>
        public static void Median(float[] inimage, Data data, ref float[] outimage)
        {
            // Progress is counted over slice × maxframe steps, one for each slice of each frame.
            data.prog.Maximum = data.slice * data.maxframe;
            data.prog.Value = 0;
            for(int frame = 1; frame <= data.maxframe; frame++){
                // Only interior voxels, 1 to size-2 on each axis, are written, so the 3×3×3 window
                // never leaves the volume; border voxels of outimage keep whatever the caller put
                // there.
                for(int k=1;k<data.slice-1;k++){
                    for(int j=1;j<data.height-1;j++){
                        for(int i=1;i<data.width-1;i++)
                        {
                            // Each window gathers 27 values, at offsets -1 to 1 in slice, row and
                            // column.
                            List<float> temp = new List<float>();
                            for (int jj = -1; jj <= 1; jj++)
                            {
                                for (int ji = -1; ji <= 1; ji++)
                                {
                                    for (int ii = -1; ii <= 1; ii++)
                                    {
                                        temp.Add(inimage[Data.p(i + ii, j + ji, k + jj, frame, data)]);
                                    }
                                }
                            }
                            temp.Sort();
                            // The median of the 27 sorted neighbours is index 13.
                            outimage[Data.p(i, j, k, frame, data)] = temp[13];
                        }
                    }
                    // With slice 10, slice k 3 in frame 2 reports 3 + 10 = 13.
                    data.prog.Value = k + ((frame - 1) * data.slice);
                }
                // Called once per frame so the form can process its messages during the long loop.
                Application.DoEvents();
            }
            data.prog.Value = 0;
        }

        /// <summary>
        /// TimeSmoothing ⇒ﾌﾚｰﾑ方向の重み付け平均
        /// </summary>
        /// <param name="inimage"></param>
        /// <param name="data"></param>
        /// <param name="outimage"></param>
        public static void TimeSmoothing(float[] inimage, Data data, ref float[] outimage)
        {
            // Only frames 2 to maxframe-1 are smoothed, since each needs a neighbour on both
            // sides; the first and last frames and the border voxels are left untouched in
            // outimage.
            data.prog.Maximum = data.maxframe-1;
            for (int frame = 2; frame < data.maxframe; frame++)
            {
                for (int k = 1; k < data.slice - 1; k++)
                {
                    for (int j = 1; j < data.height - 1; j++)
                    {
                        for (int i = 1; i < data.width - 1; i++)
                        {
                            // The weights 1-2-1 sum to 4: neighbours 8 and 4 around a centre of 6
                            // give (8 + 12 + 4) / 4 = 6.
                            float temp = 0;
                            temp += inimage[Data.p(i, j, k, frame - 1, data)];
                            temp += inimage[Data.p(i, j, k, frame, data)] * 2;
                            temp += inimage[Data.p(i, j, k, frame + 1, data)];
                            outimage[Data.p(i, j, k, frame, data)]= temp / 4;
                        }
                    }
                }
                data.prog.Value = frame;
                Application.DoEvents();
            }
            data.prog.Value = 0;
        }
        #endregion

    }
    #endregion






    #region class Col
    public class Col
    {

        #region ColBar class
        /// <summary>
        /// 
        /// 256階調のカラーバー
        /// 
        /// </summary>
        public class ColBar
        {
            /// <summary>
            /// Each array has 256 slots, indexed by grey level 0 to 255.
            /// </summary>
            public int[] r; //color red
            public int[] g; //color green
            public int[] b; //color blue


            /// <summary>
            /// カラーバークラス
            /// </summary>
            public ColBar()
            {
                r = new int[256];
                g = new int[256];
                b = new int[256];
            }

            /// <summary>
            /// 色取得
            /// </summary>
            /// <param name="col">カラーバー</param>
            /// <param name="c">何番目の色か</param>
            /// <returns>Color型で色を返す</returns>
            public static Color C(ColBar col, int c)
            {
                // c must be 0 to 255, and Color.FromArgb throws if any stored component is outside
                // 0 to 255.
                return Color.FromArgb(col.r[c], col.g[c], col.b[c]);
            }
        }
        #endregion


        /// <summary>
        /// LUT型のカラーバーを取得する．
        /// </summary>
        /// <param name="lut">使用するColorLUT</param>
        /// <returns>ColBar</returns>
        public static ColBar ReadLUT(string lut)
        {
            // The table is looked up by name in a fixed folder, with the .lut extension added.
            string filename = "C:\\Color Lut\\" + lut + ".lut";

            StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("SHIFT-JIS"), false);

            string line = "";

            ColBar col = new ColBar();

            // Exactly 256 lines are read, each holding red, green and blue separated by tabs, and
            // later lines are ignored. A missing line makes ReadLine return null so Split throws,
            // and a non-number makes int.Parse throw.
            for (int i = 0; i <= 255; i++)
            {
                line = sr.ReadLine();
                string[] splitstring = line.Split('\t');
                col.r[i] = int.Parse(splitstring[0]);
                col.g[i] = int.Parse(splitstring[1]);
                col.b[i] = int.Parse(splitstring[2]);
            }

            sr.Close();
            return col;
        }
            
    }
    #endregion







    #region class Data

    /// <summary>
    /// Describes one loaded study: volume size, frame timing, display range, patient and tracer
    /// details and file locations, plus the progress bar and colour table that the processing
    /// routines use.
    /// </summary>
    public class Data
    {

        #region メンバ
        public Date studydate;
        public Patient patient;
        public RadioIsotope RI;
        public int width;           //画像ｘサイズ
        public int height;          //画像ｙサイズ
        public int slice;           //断層数
        public int maxframe;        //全フレーム数
        public int gate;            //フレーム数
        public float max;           //画像の中の最大値
        public float min;           //画像の中の最小値
        public int[] framed;        //フレーム継続時間
        public int[] framest;       //始時刻を秒換算したもの
        public int[] framet;        //表示時刻
        public int xn;              //画像の横に格納されている画像数
        public int yn;              //画像の縦に格納されている画像数
        public int vn;              //画像をいくつ格納しているのか？（xn*yn)

        public string filename;
        public string dir;
        public string mdir;
        public string pattag;
        public string unit;         //DICOM内の画素値単位を確認するとき用
        public string modality;     //画像擬モリティ（SPECT,CTとか）
        public string studes;       //収集条件
        public string nick;         //ニックネーム（A-B)

        public string pixformat;    //UINT16か？
        public Pos ipp;
        public Pos pixsize;
        public Pos position;        //カーソル位置（：画像座標）サーチする断層位置に使用

        public ProgressBar prog;

        public Col.ColBar color;
        #endregion


        #region コンストラクタ
        /// <summary>
        /// Loading the GRAY table here means constructing a Data reads that file and throws if it
        /// is absent. maxframe starts at 1, so Data.p with frame 1 addresses the only volume.
        /// </summary>
        public Data()
        {
            studydate = new Date();
            RI = new RadioIsotope();
            RI.start = new Date();
            ipp = new Pos();
            position = new Pos() { x = 0, y = 0, z = 0 };
            framed = new int[2];
            framest = new int[2];
            framet = new int[2];
            patient = new Patient();
            pixsize = new Pos();
            color = Col.ReadLUT("GRAY");
            maxframe = 1;
            gate = 1;
        }
        #endregion


        #region メソッド
        /// <summary>
        /// p(i,j,k,data)で三次元から一次元への座標変換
        /// 配列は結局一次元
        /// </summary>
        /// <param name="i">横方向</param>
        /// <param name="j">縦方向</param>
        /// <param name="k">断面方向</param>
        /// <param name="data">データ</param>
        /// <returns>３次元座標を１次元に変換したものを返す</returns>
        public static int p(int i, int j, int k, Data data)
        {
            // For width 64 and height 64, p(1, 2, 3) = 1 + 128 + 12288 = 12417.
            int n = i + j * data.width + k * data.width * data.height;
            return n;

        }

        /// <summary>
        /// p(i,j,k,frame,data)で三次元から一次元への座標変換
        /// frame=4次元目
        /// </summary>
        /// <param name="i">横方向</param>
        /// <param name="j">縦方向</param>
        /// <param name="k">断面方向</param>
        /// <param name="frame">フレーム方向</param>
        /// <param name="data">データ</param>
        /// <returns>フレーム方向を考えた３次元目座標を１次元に変換したものを返す。</returns>
        public static int p(int i, int j, int k, int frame, Data data)
        {
            // frame is 1-based: frame 1 gives the same index as the 3-D overload, and each later
            // frame adds width × height × slice, for example 40960 for a 64×64×10 volume.
            int n = i + j * data.width + k * data.width * data.height + (frame - 1) * data.width * data.height * data.slice;
            return n;
        }

        #endregion



        #region クラス

        #region Data.Date
        /// <summary>
        /// Dicomで読み込んだDateを年月日時分秒単位に分解して格納するクラス
        /// </summary>
        public class Date
        {
            public int year;//年
            public int month;//月
            public int day;//日
            public int hour;//時
            public int min;//分
            public int sec;//秒
            


            public Date()
            {

            }


            /// <summary>
            /// 日時を文字列にする．
            /// </summary>
            /// <returns>年月日時分秒を文字列に結合して返す．</returns>
            public override string ToString()
            {
                // The fields are joined without zero padding, so hour 9, minute 5 and second 3
                // print as 9:5:3.
                string str = year + "/" + month + "/" + day + " " 
                        + hour + ":" +min + ":" + sec;
                return str;
            }


            /// <summary>
            /// -演算子を時分秒ベースで作成
            /// </summary>
            /// <param name="a">引かれる時間</param>
            /// <param name="b">引く時間</param>
            /// <returns>差を秒に変換し，戻り値とする．</returns>
            public static int operator -(Date a, Date b)
            {
                // Only the time of day counts, and year, month and day are ignored. 10:05:00 minus
                // 09:59:30 gives 36300 - 35970 = 330 seconds, and a b later in the day gives a
                // negative result.
                int sa = (a.hour * 60 * 60) + (a.min*60) + a.sec;
                int sb = (b.hour * 60 * 60) + (b.min * 60) + b.sec;
                int sec = sa - sb;
                return sec;
            }
        }
        #endregion




        #region Data.patient

        /// <summary>
        /// 患者データに関するクラス
        /// </summary>
        public class Patient
        {
            public string name="";
            public string ID="";
            public string sex="";
            public double weight;

        }

        #endregion



        #region Data.RadioIsotope
        /// <summary>
        /// 投与核種に関してのクラス
        /// 
        /// start⇒投与時間
        /// </summary>
        public class RadioIsotope
        {
            public string name="";//投与核種
            public double halflife;//半減期
            public double dosage;//投与量
            public string tracer = "";//トレーサー
            public Date start;//投与時刻

            public RadioIsotope()
            {
            }

        }
        #endregion




        #region Data.Pos
        /// <summary>
        /// 位置情報をｘｙｚに分けて格納するためのデータ型
        /// </summary>
        public class Pos
        {
            public double x;
            public double y;
            public double z;
        }
        #endregion

        #endregion




    }

    #endregion





    #region class Point
    public class Point
    {
        #region フィールド

        public int x;       //座標２次元(pointを間で代入とかしなくてもいいように）
        public int y;
        public int z;       //座標３次元
        public int i;        //マウスポインタ座標のimage画像内ｘ座標
        public int j;        //マウスポインタ座標のimage画像内y座標
        public int k;        //マウスポインタ座標のimage迎える内断層座標
        public int frame;   //マウスポインタのフレーム用
        public float count; //その点のカウント数

        #endregion





        #region メソッド
        /// <summary>
        /// マウスポインタ座標から座標を取得．
        /// </summary>
        /// <param name="xmo"></param>
        /// <param name="ymo"></param>
        /// <param name="data"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Point GetMousePoint(int xmo, int ymo, Data data, Point point)
        {
            // The display tiles the slices in a grid xn images wide. i and j are the position
            // inside one tile, the remainders after dividing by width and height, and k counts
            // tiles left to right, then top to bottom. With width and height 64 and xn 4, a click
            // at (150, 70) gives i 22, j 6 and k 2 + 1 × 4 = 6.
            point.i = xmo - (xmo / data.width) * data.width;//表示画像の詰め具合
            point.j = ymo - (ymo / data.height) * data.height;
            point.k = (xmo / data.width) + ((ymo / data.height) * data.xn);
            // The passed-in point is changed in place and returned, and its other fields stay as
            // they were.
            return point;
        }
        #endregion


    }
    #endregion






    #region class Directory
    public class Directory
    {

        #region メソッド
        /// <summary>
        /// データが置かれているディレクトリを取得
        /// </summary>
        /// <param name="data"></param>
        public static void GetDir(Data data)
        {
            // These are the indexes of the last and second-to-last backslashes. Each stays 0 when
            // none is found, which leaves the matching string empty.
            int last = 0, second = 0;
            string dir = "";
            string mdir = "";

            //最終階層の場所を割り出す．
            for (int i = data.filename.Length - 1; i > 0; i--)
            {
                if ((data.filename[i]) == '\\')
                {
                    last = i;
                    break;
                }
            }
            //2階層目の場所を割り出す．
            for (int i = last - 1; i > 0; i--)
            {
                if ((data.filename[i]) == '\\')
                {
                    second = i;
                    break;
                }
            }
            //最初から2階層目の場所までを文字配列に格納する．
            for (int i = 0; i < last; i++)
            {
                dir = dir + (data.filename[i]);
            }
            //最初から一階層目までを文字配列に格納する．
            for (int i = 0; i < second; i++)
            {
                mdir = mdir + (data.filename[i]);
            }
            // For C:\a\b\f.dcm the backslashes sit at 2, 4 and 6, so last is 6 and second is 4.
            // dir becomes C:\a\b, the folder holding the file, and mdir becomes C:\a, its parent.
            // Index 0 is never checked.
            data.dir = dir;
            data.mdir = mdir;
        }
        #endregion

    }
    #endregion
}
