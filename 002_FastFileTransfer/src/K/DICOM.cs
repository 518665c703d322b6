/*
 * Reads DICOM files byte by byte without a general parser: it steps through each file two bytes at
 * a time, matches a fixed set of group/element tags, and decodes each value's length from the four
 * bytes after the tag. CheckInfo scans the first file of a series and fills the shared Data object
 * with image size, spacing, modality, patient, timing and dose fields. The two image readers then
 * rely on those fields to place each file's pixels into a caller-allocated float array. CheckInfo
 * must therefore run before ReadStatic3DImage or ReadDynamic3DImage, and all three drive the same
 * progress bar held in Data.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace K
{ // DICOM部
    public class DICOM
    {
        /// <summary>
        /// Scans only f[0] for header tags and records them in data. data.slice is set to the file
        /// count before any reading, so an empty array sets slice to 0 and then fails on f[0],
        /// outside the try. The loop has no exit test of its own: it ends when a read passes the
        /// end of the file or a parse fails, and the catch then closes the reader. Fields seen
        /// before that point stay set, and later ones are never read.
        /// </summary>
        public static void CheckInfo(FileSystemInfo[] f, Data data)
        {
            data.slice = f.Length;
            int size;
            // Group and element are signed 16-bit; every tag number matched below is under 0x8000,
            // so they compare as plain positive values.
            Int16 group;
            Int16 element;
            // charbuf takes the four bytes after a tag; chartmp takes a value's text, and its 100
            // chars bound how long a value may be.
            char[] charbuf = new char[100];
            char[] chartmp = new char[100];
            // now marks the position just after the group word, which is where a rejected match
            // rewinds to.
            long now = 0;
            string str = "";
            data.prog.Maximum = data.slice;
            data.filename = f[0].FullName;
            BinaryReader br = new BinaryReader(new FileStream(f[0].FullName, FileMode.Open, FileAccess.Read));
            br.BaseStream.Seek(0, SeekOrigin.Begin);        //先頭から読み込み


            try
            {
                while (true)
                {
                    // ReadInt16 is little-endian, so bytes 28 00 in the file give group 0x0028.
                    group = br.ReadInt16();
                    // Saving the position here lets an unmatched element rewind by two bytes, so
                    // the next group read starts at the element word. The scan therefore tries
                    // every even offset instead of jumping from tag to tag.
                    now = br.BaseStream.Position;
                    switch (group)
                    {
                        case 0x0028:


                            // Group 0x0028 holds the image geometry; its element word follows the
                            // group word directly.
                            element = br.ReadInt16();
                            switch (element)
                            {

                                case 0x0008:          //フレーム数
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    // The four bytes are either a two-letter type code plus a
                                    // 16-bit length, or a bare 32-bit length. Because of the &&,
                                    // the 32-bit branch runs only when both the first char differs
                                    // from 'U' and the second differs from 'S'; either match
                                    // selects the 16-bit form.
                                    if (charbuf[0] != 'U' && charbuf[1] != 'S')
                                    {
                                        // Little-endian 32-bit length from the four chars: 02 00
                                        // 00 00 gives 2.
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        // A length over 100 counts as a false match: the stream
                                        // goes back to just after the group word, and the break
                                        // leaves the inner switch without reading a value.
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合              
                                        // With a type code, the length is in the last two chars:
                                        // 'U','S',02,00 gives 2.
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }

                                    // Only two bytes are read as the frame count, and reading them
                                    // leaves the stream at the next tag.
                                    data.maxframe = br.ReadInt16();    //フレーム数取得

                                    break;

                                // Element 0x0009 gets the same length checks, keyed on 'A' or 'T',
                                // and its two-byte value is read only to step past it.
                                case 0x0009:          //フレーム数
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'A' && charbuf[1] != 'T')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合              
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    // The frame increment pointer names a tag; the frame count stays.
                                    br.ReadInt16();    //フレームの次元数取得

                                    break;

                                // Element 0x0010 is the row count of one frame; it becomes
                                // data.height, which the readers use as their outer pixel loop
                                // bound.
                                case 0x0010:          //1Frameのy軸
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'U' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }

                                    data.height = br.ReadInt16();          //高さ取得

                                    break;

                                // Element 0x0011 is the column count, stored as data.width and
                                // used as the row length in every pixel index.
                                case 0x0011:          //1Frameのx軸
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'U' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合               
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }

                                    data.width = br.ReadInt16();          //横幅取得

                                    break;

                                // Element 0x0030 holds two spacing values as text. For the chars
                                // 1.25\2.5 (size 8), the backslash is at index 4, so x becomes
                                // 1.25 and y becomes 2.5.
                                case 0x0030:         //ピクセル間隔を取得する
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    // The value text is copied into chartmp; the length limit of
                                    // 100 above keeps j inside its bounds.
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();

                                    }

                                    // The two values are split at their backslash.
                                    int separator = Array.IndexOf(chartmp, '\\', 0, size);
                                    // If no backslash is found, separator is -1, this loop copies
                                    // nothing, and double.Parse of the empty string throws, which
                                    // ends the whole scan through the outer catch.
                                    for (int j = 0; j < separator; j++)
                                    {
                                        str += chartmp[j].ToString();
                                    }
                                    data.pixsize.x = double.Parse(str);

                                    // str is shared by every case, so it is emptied after each
                                    // value; without that, the next value would be parsed with the
                                    // old text in front of it.
                                    str = "";
                                    for (int j = separator + 1; j < size; j++)
                                    {
                                        str += chartmp[j].ToString();
                                    }
                                    data.pixsize.y = double.Parse(str);
                                    str = "";

                                    break;

                                // Any other element of group 0x0028 rewinds to the element word,
                                // so that word is tried as a group number next.
                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;
                        case 0x0054:
                            element = br.ReadInt16();
                            switch (element)
                            {
                                // Element 4097 is 0x1001; its text goes to data.unit unchanged,
                                // including any padding the file stores with it.
                                case 4097:
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'C' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                      
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }

                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str = (str + chartmp[j]);
                                    }

                                    data.unit = str;
                                    str = "";

                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;



                        case 0x0008:
                            element = br.ReadInt16();
                            switch (element)
                            {

                                // Element 50 is 0x0032, read as a time of at least six digits laid
                                // out hhmmss.
                                case 50:          //撮影時間

                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'T' && charbuf[1] != 'M')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    // All size chars are consumed so the stream ends past the
                                    // value, even though only the first six are used.
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                    }
                                    // The text 143015 gives hour 14, min 30 and sec 15; any
                                    // fraction after the sixth char is ignored.
                                    for (int j = 0; j < 2; j++) str += chartmp[j].ToString();
                                    data.studydate.hour = int.Parse(str);
                                    str = "";
                                    for (int j = 2; j < 4; j++) str += chartmp[j].ToString();
                                    data.studydate.min = int.Parse(str);
                                    str = "";
                                    for (int j = 4; j < 6; j++) str += chartmp[j].ToString();
                                    data.studydate.sec = int.Parse(str);
                                    str = "";
                                    break;
                                // Element 32 is 0x0020, split as yyyymmdd: chars 0-3 give the
                                // year, 4-5 the month and 6-7 the day, each through int.Parse, so
                                // a non-digit throws and ends the scan.
                                case 32:       //撮影日付
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'A')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                    }
                                    for (int j = 0; j < 4; j++) str += chartmp[j].ToString();
                                    data.studydate.year = int.Parse(str);
                                    str = "";
                                    for (int j = 4; j < 6; j++) str += chartmp[j].ToString();
                                    data.studydate.month = int.Parse(str);
                                    str = "";
                                    for (int j = 6; j < 8; j++) str += chartmp[j].ToString();
                                    data.studydate.day = int.Parse(str);
                                    str = "";
                                    break;

                                // Element 96 is 0x0060, kept as its full text. The image readers
                                // compare it to "PT" with exact string equality, so only an exact
                                // two-char value turns on clamping of negative samples.
                                case 96:          //検査装置
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'C' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }

                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }

                                    data.modality = str;
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;
                        case 0x0010:
                            element = br.ReadInt16();
                            switch (element)
                            {
                                // Group 0x0010 element 0x0010 stores the whole value text, as
                                // read, in data.patient.name.
                                case 0x0010:          //患者名
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'P' && charbuf[1] != 'N')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.patient.name = str;
                                    str = "";
                                    break;
                                // Element 0x0020 is stored as text in data.patient.ID; here the
                                // 16-bit length form is chosen when either the first char is 'L'
                                // or the second is 'O'.
                                case 0x0020:          //患者カルテNo
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'L' && charbuf[1] != 'O')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                      
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.patient.ID = str;
                                    str = "";
                                    break;
                                // Only the first char of this value is kept, but every char is
                                // still read so the stream ends after the value.
                                case 0x0040:          //患者の性別
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'C' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                    
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                    }
                                    str = chartmp[0].ToString();

                                    data.patient.sex = str;
                                    str = "";
                                    break;
                                // Element 0x1030 goes through double.Parse into
                                // data.patient.weight; text it rejects throws and ends the scan.
                                case 0x1030:                     //患者体重
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                 
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.patient.weight = double.Parse(str);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;
                        case 0x0018:
                            element = br.ReadInt16();
                            switch (element)
                            {
                                // Group 0x0018 element 0x0050 is stored as data.pixsize.z, beside
                                // the in-plane x and y taken from 0028,0030.
                                case 0x0050:     //Zポジション間隔(スライス)
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.pixsize.z = double.Parse(str);
                                    str = "";
                                    break;

                                // Element 0x1072 is a time read in the same hhmmss way as element
                                // 0x0032 of group 0x0008, but stored in data.RI.start.
                                case 0x1072:          //放射性薬剤投与後補正 撮影時間
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'T' && charbuf[1] != 'M')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                    }
                                    for (int j = 0; j < 2; j++) str += chartmp[j].ToString();
                                    data.RI.start.hour = int.Parse(str);
                                    str = "";
                                    for (int j = 2; j < 4; j++) str += chartmp[j].ToString();
                                    data.RI.start.min = int.Parse(str);
                                    str = "";
                                    for (int j = 4; j < 6; j++) str += chartmp[j].ToString();
                                    data.RI.start.sec = int.Parse(str);
                                    str = "";
                                    break;
                                // Element 0x1074 is parsed as a double into data.RI.dosage, with
                                // no unit conversion.
                                case 0x1074:          //投与された放射能
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.RI.dosage = double.Parse(str);
                                    str = "";
                                    break;
                                // Element 0x1075 is parsed as a double into data.RI.halflife, in
                                // whatever unit the file stores.
                                case 0x1075:          //放射性核種の半減期
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                      
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {

                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    data.RI.halflife = double.Parse(str);
                                    str = "";
                                    break;
                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;



                        case 0x0020:
                            element = br.ReadInt16();
                            switch (element)
                            {

                                // Element 0x0032 holds three backslash-separated coordinates. Each
                                // has 0.5 subtracted and is cast to int, which truncates toward
                                // zero: -120.3\45.7\10.0 gives x -120, y 45 and z 9.
                                case 0x0032:     //画像の位置(strX//strY//strZ)                        
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }

                                    string[] separators = { "\\" };
                                    // Fewer than three parts makes words[2] throw, which, like a
                                    // failed parse, ends the scan.
                                    var words = str.Split(separators, StringSplitOptions.None);
                                    data.ipp.x = (int)(double.Parse(words[0]) - 0.5);
                                    data.ipp.y = (int)(double.Parse(words[1]) - 0.5);
                                    data.ipp.z = (int)(double.Parse(words[2]) - 0.5);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }
                            break;
                        // An unknown group is not rewound, so the next read starts two bytes
                        // further on.
                        default:

                            break;
                    }
                }



            }
            catch
            {
                // The loop exits only by an exception, so this is the one place the reader is
                // closed; an end-of-stream read is how a full scan finishes.
                br.Close();
            }
        }

        // :::::::::画像の読み込み:::::::::


        public static void ReadStatic3DImage(FileSystemInfo[] f, Data data, ref float[] DICOMimage)
        {
            // Reads one image from each of data.slice files and writes slope times each stored
            // sample plus intercept into DICOMimage. Each file is placed by its image number, not
            // by its position in f. The method relies on CheckInfo having set data.slice, width,
            // height and modality, and on the caller having sized DICOMimage to at least
            // slice*width*height; the array is filled in place.
            int size;
            Int16 group;
            Int16 element;
            string str;
            char[] charbuf = new char[100];
            char[] chartmp = new char[100];
            long now = 0;
            // imageNumber, intercept and slope live outside the file loop, so a file lacking one
            // of these tags keeps the previous file's value. A first file lacking slope leaves it
            // 0, and every sample then becomes the intercept.
            int imageNumber = 0;
            float intercept = 0;
            float slope = 0;
            // The progress bar counts files.
            data.prog.Maximum = data.slice; data.prog.Value = 0;


            for (int n = 0; n < data.slice; n++)
            {
                str = "";
                // Each file gets its own reader, which is closed once its pixel data is loaded.
                BinaryReader br = new BinaryReader(new FileStream(f[n].FullName, FileMode.Open, FileAccess.Read));
                br.BaseStream.Seek(0, SeekOrigin.Begin);        //先頭から読み込み

                bool loaded = false;
                // The loop stops right after the pixel element, so intercept, slope and image
                // number count only if they come earlier in the file, as they do when tags are
                // stored in ascending order.
                while (!loaded)
                {
                    group = br.ReadInt16();
                    // This uses the same two-byte stepping as CheckInfo; the outer switch has no
                    // default, so other groups just move the scan forward.
                    now = br.BaseStream.Position;

                    switch (group)
                    {
                        case 0x0028:


                            // The element is read straight into the switch; only 0x1052
                            // (intercept) and 0x1053 (slope) are handled, both parsed as float.
                            switch (br.ReadInt16())
                            {


                                case 0x1052:          //Scale intercept
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str = (str + chartmp[j]);
                                    }
                                    intercept = float.Parse(str);
                                    str = "";
                                    break;
                                case 0x1053:          //Scale slope
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str = (str + chartmp[j]);
                                    }
                                    slope = float.Parse(str);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }


                            break;

                        case 0x0020:

                            element = br.ReadInt16();
                            switch (element)
                            {
                                // Element 0x0013 is the 1-based image number that decides where
                                // this file's pixels land.
                                case 0x0013:          //フレーム番号
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'I' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                         
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    // int.Parse accepts leading and trailing spaces, so padded
                                    // text such as "12 " gives 12.
                                    imageNumber = int.Parse(str);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }

                            break;

                        case 0x7fe0:                //Picture data
                            element = br.ReadInt16();
                            if (element == 0x0010)
                            {
                                for (int j = 0; j < 4; j++) charbuf[j] = br.ReadChar();
                                // After 'OW', the four chars are the type code plus two reserved
                                // bytes, so the real 32-bit length follows and is read; otherwise
                                // the four chars are the length. Either way the stream then stands
                                // at the first sample.
                                size = charbuf[0] == 'O' && charbuf[1] == 'W' ? br.ReadInt32() : charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;

                                // Errors in the pixel loop, such as reading past the file end or
                                // an index outside DICOMimage, are swallowed and loaded is still
                                // set, so a short or misnumbered file leaves part of its slice
                                // unfilled without stopping the load.
                                try
                                {
                                    // Samples are read row by row as signed 16-bit values: height
                                    // rows of width samples each.
                                    for (int j = 0; j < data.height; j++)
                                    {

                                        for (int k = 0; k < data.width; k++)
                                        {
                                            Int16 tmp = br.ReadInt16();
                                            // For PET data, negative samples are set to 0 before
                                            // scaling.
                                            if (data.modality == "PT" && 0 > tmp) { tmp = 0; }
                                            // The index is column + row*width +
                                            // (imageNumber-1)*width*height: with 128x128 images,
                                            // column 5, row 2 of image 3 lands at 5 + 256 + 32768
                                            // = 33029.
                                            DICOMimage[k + (j) * data.width + (imageNumber - 1) * data.width * data.height] = tmp * slope + intercept;
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                loaded = true;
                            }
                            break;
                    }

                }

                br.Close();

                // DoEvents lets the window repaint and the progress bar move while the files load.
                data.prog.Value = n;
                Application.DoEvents();
            }


            data.prog.Value = 0; data.prog.Maximum = data.slice;

            // The minimum over the whole volume, truncated to int, decides whether values are
            // shifted. If it is negative, every voxel is raised by -min: with min -1000, a voxel
            // at -1000 becomes 0 and one at 200 becomes 1200.
            int min = (int)DICOMimage.Min();
            if (0 > min)
            {
                // The shift walks slice by slice so the progress bar can advance once per slice.
                for (int n = 0; n < data.slice; n++)
                {
                    for (int y = 0; y < data.width * data.height; ++y)
                    {
                        DICOMimage[y + n * data.width * data.height] -= min;
                    }
                    data.prog.Value = n;
                    Application.DoEvents();
                }
            }
            // data.max is the truncated maximum after any shift, and data.min is set to 0 whether
            // or not a shift happened.
            data.max = (int)DICOMimage.Max();
            data.min = 0;

            data.prog.Value = 0;
        }



        // :::::::::圧縮動的データの読み込み:::::::::

        public static void ReadDynamic3DImage(FileSystemInfo[] f, Data data, ref float[] DICOMimage)
        {
            // Reads data.slice * data.maxframe files, one image each, and places them by image
            // number into slices and frames through Data.p. data.slice therefore counts images per
            // frame here, and f must hold at least that many files. Slope and intercept are
            // doubles here; there is no catch around the pixel loop and no shift of negative
            // values.
            int size;
            Int16 group;
            Int16 element;
            string str;
            char[] charbuf = new char[100];
            char[] chartmp = new char[100];
            long now = 0;
            // As in the static reader, these carry over from one file to the next when a file
            // lacks the tag.
            int imageNumber = 0;
            double intercept = 0;
            double slope = 0;

            // Progress counts every file across all frames; with maxframe 0 the loop does not run.
            data.prog.Maximum = data.slice * data.maxframe;
            data.prog.Value = 0;

            for (int n = 0; n < data.slice * data.maxframe; n++)
            {
                str = "";
                BinaryReader br = new BinaryReader(new FileStream(f[n].FullName, FileMode.Open, FileAccess.Read));
                br.BaseStream.Seek(0, SeekOrigin.Begin);        //先頭から読み込み

                bool loaded = false;
                // Reading stops after the pixel element, so the scale and image-number tags must
                // come before it to apply to this file.
                while (!loaded)
                {
                    group = br.ReadInt16();
                    now = br.BaseStream.Position;

                    switch (group)
                    {
                        case 0x0028:


                            switch (br.ReadInt16())
                            {


                                // Intercept from 0028,1052 and slope from 0028,1053 are parsed as
                                // double.
                                case 0x1052:          //Scale intercept
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str = (str + chartmp[j]);
                                    }
                                    intercept = double.Parse(str);
                                    str = "";
                                    break;
                                case 0x1053:          //Scale slope
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'D' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                        
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str = (str + chartmp[j]);
                                    }
                                    slope = double.Parse(str);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }


                            break;

                        case 0x0020:

                            element = br.ReadInt16();
                            switch (element)
                            {
                                // Image numbers run across frames: numbers 1 to data.slice belong
                                // to frame 1, the next data.slice numbers to frame 2, and so on.
                                case 0x0013:          //フレーム番号
                                    for (int j = 0; j < 4; ++j) charbuf[j] = br.ReadChar();
                                    if (charbuf[0] != 'I' && charbuf[1] != 'S')
                                    {
                                        size = charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    else
                                    { //16ビットの場合                         
                                        size = charbuf[2] + charbuf[3] * 256;
                                        if (100 < size) { br.BaseStream.Position = now; break; }
                                    }
                                    for (int j = 0; j < size; j++)
                                    {
                                        chartmp[j] = br.ReadChar();
                                        str += chartmp[j].ToString();
                                    }
                                    imageNumber = int.Parse(str);
                                    str = "";
                                    break;

                                default:
                                    br.BaseStream.Position = now;
                                    break;
                            }

                            break;

                        case 0x7fe0:                //Picture data
                            element = br.ReadInt16();
                            if (element == 0x0010)
                            {
                                for (int j = 0; j < 4; j++) charbuf[j] = br.ReadChar();
                                // Length handling is the same as in the static reader and leaves
                                // the stream at the first sample.
                                size = charbuf[0] == 'O' && charbuf[1] == 'W' ? br.ReadInt32() : charbuf[0] + charbuf[1] * 256 + charbuf[2] * 256 * 256 + charbuf[3] * 256 * 256 * 256;
                                // There is no catch here, so a short file or a bad index throws
                                // out of ReadDynamic3DImage.
                                for (int j = 0; j < data.height; j++)
                                {

                                    for (int k = 0; k < data.width; k++)
                                    {
                                        Int16 tmp = br.ReadInt16();
                                        if (data.modality == "PT" && 0 > tmp) tmp = 0;

                                        // sliceIndex is (imageNumber-1) mod data.slice and the
                                        // frame is (imageNumber-1)/data.slice + 1: with 64 slices,
                                        // image 130 gives sliceIndex 1 in frame 3.
                                        int sliceIndex = (imageNumber - 1) - (imageNumber - 1) / data.slice * data.slice;
                                        // Data.p receives the column, row, slice index, 1-based
                                        // frame and data, and its return value is used directly as
                                        // the array index.
                                        DICOMimage[Data.p(k, j, sliceIndex, ((imageNumber - 1) / data.slice) + 1, data)] = (float)((tmp * slope) + (intercept));
                                    }
                                }
                                loaded = true;
                            }
                            break;
                    }

                }

                br.Close();

                data.prog.Value = n;
                Application.DoEvents();
            }

            // The bar is cleared and its maximum set back to data.slice.
            data.prog.Value = 0; data.prog.Maximum = data.slice;
            // Values made negative by a negative intercept are kept as they are, while data.min is
            // still reported as 0.
            data.max = (int)DICOMimage.Max();
            data.min = 0;
        }








    }
}
