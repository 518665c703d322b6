/*
 * Loads and saves image volumes and frame series, and derives new images from them: frame
 * averages, a blood-pool-scaled subtraction, regional per-frame means, resampling to a shared or
 * cubic grid, window shifting, slice mirroring, one-side projections and ROI trimming. Each method
 * reads its dimensions from a Data object. Where frames are indexed explicitly, frame k sits at
 * offset k*width*height*slice and frames run from 1, so the frame-0 block stays unused and arrays
 * need maxframe+1 volumes. Long loops update data.prog and call Application.DoEvents so the window
 * keeps responding. Two file formats are used: raw 16-bit big-endian samples, and a key=value;;
 * text header ended by HEADER_END and followed by raw floats, which ReadImagesfloat parses in the
 * form WriteImagesfloat writes it.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace K{
public class File{
/// <summary>
/// Fills the caller's image array from data.filename and returns that same array; it must hold
/// (maxframe+1)*width*height*slice ints, because frames 1..maxframe are stored at their own
/// offsets.
/// </summary>
public static  int[] ReadFramesInt16(
Data data,
int[] image
)
{
int frame,slice,height,width;
int k1, k2, p;
// The progress bar counts frames, so its maximum is the frame count and it is reset to 0 when
// done.
data. prog. Maximum = data. maxframe;
data. prog. Value = 0;

FileStream filestream;

filestream = new FileStream(data.filename, FileMode.Open, FileAccess.Read);

for (frame = 1; frame <= data.maxframe; frame++)
{
	for (slice = 0; slice < data.slice; slice++)
	{
		for (height = 0; height < data.height; height++)
		{
			for (width = 0; width < data.width; width++)
			{
				// Each sample is two bytes, high byte first: bytes 3 and 232 give 3*256+232 =
				// 1000, and any sample lies in 0..65535.
				k1 = filestream.ReadByte();
				k2 = filestream.ReadByte();
				p= width + height * data.width + slice * data.width * data.height+ frame * data.width * data.height* data.slice ;
				image[p]= (byte)k1*256+(byte)k2;
			}
		}
	}
	data.prog.Value = frame;
 	// Called once per frame so the UI can repaint during a long read.
 	Application.DoEvents();
}
filestream.Close();
data. prog. Value = 0;
return image;
}



/// <summary>
/// Writes frames 1..maxframe in the same order and byte layout that ReadFramesInt16 reads, so the
/// output file contains no frame-0 block; FileMode.Create replaces any existing file.
/// </summary>
public static void WriteFramesInt16(
Data data,
int[] image
)
{
int frame,slice,height,width;
FileStream filestream;
byte p1, p2;
filestream= new FileStream(data.filename, FileMode.Create, FileAccess.Write);

data. prog. Maximum = data. maxframe;
data. prog. Value = 0;
for (frame = 1; frame <= data. maxframe;frame++)
{
	for (slice = 0; slice <data. slice; slice++)
	{
		for (height = 0; height <data. height; height++)
		{
			for (width = 0; width <data. width; width++)
			{
				// The value is split into high and low bytes: 1000 gives 1000/256 = 3 and
				// 1000-3*256 = 232, written as 3 then 232.
				p1 = (byte)(image[width + height * data.width + slice * data.width * data.height + frame * data.width * data.height * data.slice] / 256);
				p2 = (byte)(image[width + height * data.width + slice * data.width * data.height + frame * data.width * data.height * data.slice] - (image[width + height * data.width + slice * data.width * data.height + frame * data.width * data.height * data.slice] / 256) * 256);
				filestream.WriteByte(p1);
				filestream.WriteByte(p2);

			}
		}
	}
	data. prog. Value = frame;
	Application.DoEvents();
}

filestream.Close();
data. prog. Value = 0;
}


/// <summary>
/// Writes a single volume with no frame offset in the same two-byte high-first layout; the progress
/// maximum is set to the slice count, but the value is only reset afterwards.
/// </summary>
public static void WriteImagesInt16(
Data data,
int[] image
)
{
int z,y,x;
int k1,k2;
data. prog. Maximum =data. slice;
FileStream filestream;
data. prog. Value =0;


filestream= new FileStream(data.filename, FileMode.Create, FileAccess.Write);
	// Slices are written from the last to the first, so the file holds the volume in reversed z
	// order.
	for (z=data.slice-1;z >=0 ;z--)
	{
	        for (y = 0; y < data. height; y++)
		{
			for (x = 0; x < data. width; x++)
			{
				k1 = image[x+ y*data. width + z * data.width* data.height] / 256;
				k2 = image[x+ y*data. width + z * data.width* data.height] - k1 * 256;
				filestream.WriteByte((byte)k1);
				filestream.WriteByte((byte)k2);

			}

		}



	}
filestream.Close();
data. prog. Value = 0;
}

/// <summary>
/// Parses the header into fields of data, then reads floats into the caller's preallocated image;
/// the array reference itself is never replaced.
/// </summary>
public static void ReadImagesfloat(
Data data,
ref float[]image
)
{
int n;
BinaryReader reader;
string   str = "";
string[] token;
string[] split1;
string[] split2;
reader= new BinaryReader(System.IO.File.OpenRead( data. filename));
while ( true)
{
   // Characters are collected one by one until the buffer holds a ";;" terminator, so each field
   // is handled as soon as it is complete.
   str = str + ( char)reader.ReadChar();
   if ( str. Contains(";;"))
   {
   	// The key is the text before '=', and Substring(…, Length-2) removes the trailing ";;" from
   	// the value; keys that match nothing, such as the leading HUNM1.0 marker, are ignored, and str
   	// is cleared in every case.
   	token = str. Split( '=');
   	if ( token[ 0].Equals("Modality"))
   	{
   		data. modality = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("PatientID"))
   	{
   		data. patient. ID = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("PatientName"))
   	{
   		data. patient. name = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("PatientSex"))
   	{
   		data. patient. sex = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("BodyWeight(kg)"))
   	{
        	data. patient. weight = Convert. ToDouble( token[ 1].Substring(0,token[ 1]. Length - 2));
        	}

   	if ( token[ 0].Equals("DoseStart"))
   	{
   	        // Date values are read as "Y/M/D h:m:s": splitting on the space, then on '/' and ':',
   	        // gives six integers, and ";;" is removed from the seconds part.
   	        split1 = token[ 1].Split( ' ');
		split2 = split1[ 0].Split( '/');
	        data.RI.start.year = Convert.ToInt32(split2[ 0]);
	        data.RI.start.month = Convert.ToInt32(split2[ 1]);
	        data.RI.start.day = Convert.ToInt32(split2[ 2]);
		split2 = split1[ 1].Split( ':');
	        data.RI.start.hour = Convert.ToInt32(split2[ 0]);
	        data.RI.start.min = Convert.ToInt32(split2[ 1]);
	        data.RI.start.sec = Convert.ToInt32(split2[ 2]. Substring(0,split2[ 2]. Length - 2));
        	}
   	if ( token[ 0].Equals("ScanStart"))
   	{
   	        split1 = token[ 1].Split( ' ');
		split2 = split1[ 0].Split( '/');
        	data.studydate.year=Convert.ToInt32(split2[ 0]);
        	data.studydate.month=Convert.ToInt32(split2[ 1]);
        	data.studydate.day=Convert.ToInt32(split2[ 2]);
		split2 = split1[ 1].Split( ':');
        	data.studydate.hour = Convert.ToInt32(split2[ 0]);
        	data.studydate.min = Convert.ToInt32(split2[ 1]);
        	data.studydate.sec = Convert.ToInt32(split2[ 2]. Substring(0,split2[ 2]. Length - 2));
        	}
   	if ( token[ 0].Equals("IsotopeName"))
   	{
		data. RI.name = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("IsotopeHalflife(sec)"))
   	{
        	data. RI.halflife = Convert. ToDouble( token[ 1].Substring(0,token[ 1]. Length - 2));
        	}
   	if ( token[ 0].Equals("Tracer"))
   	{
        	data. RI.tracer = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("Dosage(Bq)"))
   	{
        	data. RI.dosage = Convert. ToDouble( token[ 1].Substring(0,token[ 1]. Length - 2));
        	}
   	if ( token[ 0].Equals("StudyDescription"))
   	{
        	data. studes = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("Unit"))
   	{
        	data. unit = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("NickName"))
   	{
        	data. nick = token[ 1].Substring(0,token[ 1]. Length - 2);
        	}
   	if ( token[ 0].Equals("Matrix"))
   	{
        	split1 = token[ 1].Split( ',');
        	data. width = Convert. ToInt32( split1[ 0]);
        	data. height = Convert. ToInt32( split1[ 1]);
        	data. slice = Convert. ToInt32( split1[ 2].Substring(0,split1[ 2]. Length - 2));
        	}
   	if ( token[ 0].Equals("Frames"))
   	{
        	data. maxframe = Convert. ToInt32(token[ 1].Substring(0,token[ 1]. Length - 2));
       	        // These arrays get maxframe+1 entries so that they can be indexed by frame number
       	        // from 1; Frames must come before the frame lists in the header, as it does in
       	        // WriteImagesfloat's output.
       	        data. framed = new int[data. maxframe + 1];
		data. framest = new int[data. maxframe + 1];
        	data. framet = new int[data. maxframe + 1];
        	}
   	if ( token[ 0].Equals("Gates"))
   	{
        	data. gate = Convert. ToInt32(token[ 1].Substring(0,token[ 1]. Length - 2));
        	}
   	if ( token[ 0].Equals("PixelSpacing(mm)"))
   	{
        	split1 = token[ 1].Split( ',');
        	data.pixsize.x = Convert. ToDouble( split1[ 0]);
        	data.pixsize.y = Convert. ToDouble( split1[ 1]);
        	data. pixsize. z = Convert. ToDouble(split1[ 2].Substring(0,split1[ 2]. Length - 2));
        	}
   	if ( token[ 0].Equals("Position(mm)"))
   	{
        	split1 = token[ 1].Split( ',');
        	data. ipp.x = Convert. ToDouble( split1[ 0]);
        	data. ipp.y = Convert. ToDouble( split1[ 1]);
        	data. ipp. z = Convert. ToDouble(split1[ 2].Substring(0,split1[ 2]. Length - 2));
        	}
   	if ( token[ 0].Equals("FrameDuration(msec)"))
   	{
        	split1 = token[ 1].Split( ',');
        	// Entries 1..maxframe-1 are taken as they stand and the last one has ";;" removed:
        	// with maxframe 3, "100,200,300;;" gives framed[1..3] = 100, 200, 300.
        	for( int f=1;f<data. maxframe;f++)data. framed[f] = Convert. ToInt32(split1[f-1]);
		 data. framed[data.maxframe] = Convert. ToInt32(split1[data.maxframe - 1].Substring(0,split1[data.maxframe - 1]. Length - 2));
        	}
   	if ( token[ 0].Equals("FrameStartTime(msec)"))
   	{
        	split1 = token[ 1].Split( ',');
        	for (int f = 1; f < data.maxframe; f++)data.framest[f] = Convert.ToInt32(split1[f - 1]);
        	data.framest[data.maxframe] = Convert.ToInt32(split1[data.maxframe - 1].Substring(0, split1[data.maxframe - 1].Length - 2));
        	}
   	if ( token[ 0].Equals("PixelFormat"))
   	{
        	data. pixformat = token[1].Substring(0,token[ 1]. Length - 2);
        	}
         str = "";
        }

   // After the PixelFormat field, str is cleared, so the characters that follow collect into
   // "HEADER_END" alone and pixel data starts right after it.
   if (str.Contains("HEADER_END"))
   {	for ( n = 0; ; n++)
   	{
   		// Any exception ends the loop, whether it is the end of the stream or an index past the
   		// end of image, so the number of floats read is bounded by both.
   		try{
   			image[n] = reader.ReadSingle();
   		}
   		catch{break;}
   	}
        reader.Close();
        return ;
        }
}
}

/// <summary>
/// Writes the header one char at a time with BinaryWriter, matching the ReadChar calls in
/// ReadImagesfloat, then writes every element of image as a raw float.
/// </summary>
public static void WriteImagesfloat(
Data data,
float[] image
)
{
string str="";
BinaryWriter writer;
writer = new BinaryWriter(System.IO.File. Create(data. filename));

// A leading marker field that ReadImagesfloat reads but ignores, since its text has no '=' key
// that matches.
str = "HUNM1.0;;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Modality=" + data. modality + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "PatientID=" + data. patient.ID + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "PatientName=" + data. patient.name + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str=  "PatientSex=" + data.patient.sex + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
// Weight is written with one decimal place: for example, 72 becomes "72.0".
str = "BodyWeight(kg)=" + data. patient.weight. ToString(".0") + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "DoseStart=" + data. RI.start. ToString() + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "ScanStart=" + data. studydate. ToString() + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "IsotopeName=" + data. RI.name + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "IsotopeHalflife(sec)=" + data. RI.halflife. ToString() + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Tracer=" + data. RI.tracer + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Dosage(Bq)=" + data. RI.dosage. ToString() + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "StudyDescription=" + data. studes + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Unit=" + data. unit + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "NickName="+ data. nick + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Matrix="+ data. width+  ","+data. height+  ","+data. slice + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Frames="+ data. maxframe + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Gates="+ data. gate + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "PixelSpacing(mm)="+ data.pixsize.x+  ","+data.pixsize.y+  ","+data.pixsize.z + ";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "Position(mm)=" +data.ipp.x+  ","+data.ipp.y+  ","+data.ipp.z+";;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
// With maxframe 3 this builds "FrameDuration(msec)=d1,d2,d3;;", the comma-and-terminator layout
// ReadImagesfloat splits apart.
str = "FrameDuration(msec)=";
for( int i = 1;i < data. maxframe;i++)
{
	str+=data. framed[i] + ",";
}
// When maxframe is 0, a single 0 is written.
if (data.maxframe > 0)str+=data.framed[data.maxframe] + ";;";
else str += "0;;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);

str = "FrameStartTime(msec)=";
for( int i = 1;i < data. maxframe;i++)
{
	str+=data. framest[i] + ",";
}
if (data.maxframe > 0)str+=data.framest[data.maxframe] + ";;";
else str += "0;;";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);
str = "PixelFormat=Float;;";
// HEADER_END has no ";;" and the floats follow directly, which is where the reader stops parsing
// text.
str+="HEADER_END";
for( int i = 0;i < str. Length;i++)writer. Write(str[i]);

// The whole array is written, including the frame-0 block when the array is laid out by frame.
for( int n=0;n < image. Length;n++)
{
	writer. Write(image[n]);
}
writer.Close();
}



/// <summary>
/// Averages frames from..to inclusive into a single volume at outimage; if to is less than from,
/// the inner loop never runs and every voxel stays 0.
/// </summary>
public static void GetFrameImage(
float[] inimage,//nuclear medicine dynamic frame image
int from,//starting frame number
int to,//ending frame number
Data data,
ref float[] outimage
)
{
int slice,h,w,p,frame;
float f;
// f counts the frames in the range, so from=3 and to=5 give f=3 and each voxel becomes
// (v3+v4+v5)/3.
f=to - from + 1;
for( slice = 0;slice < data. slice;slice++)
{
	for( h = 0;h < data. height;h++)
	{
		for( w = 0;w < data. width;w++)
		{
			p=Data.p(w,h,slice,data);
			outimage[p] = 0;
			for( frame = from;frame <= to;frame++)
			{
				outimage[p] += inimage[Data.p(w,h,slice,frame,data)]/f;
			}
		}
	}
}
}

/// <summary>
/// Scales the early image by the mean delayed value in a cube around bp and subtracts it from the
/// delayed image; the cube must lie inside the volume, because no bounds are checked.
/// </summary>
public static void GetSubImage(
float[] earlyimage,//nuclear medicine early frame image
float[] delayedimage,//nuclear medicine delayed frame image
Point bp,//blood pool point
Data data,
ref float[] subimage
)
{
int i,j,k,z,y,x;
float bloodv;
bloodv = 0;
// The cube spans vn voxels on each side of bp, so vn=1 covers 3*3*3 = 27 voxels, the divisor used
// below.
for( k = bp.k-data. vn;k <= bp.k+data. vn;k++)
{
	for( j = bp.j-data. vn;j <= bp.j+data. vn;j++)
	{
		for( i = bp.i-data. vn;i <= bp.i+data. vn;i++)
		{
			bloodv+= delayedimage[i+j*data. width +k*data. width * data. height];
		}
	}
}
bloodv/=(data. vn*2+1)*(data. vn*2+1)*(data. vn*2+1);
for( z = 0;z < data. slice;z++)
{
	for( y = 0;y < data. height;y++)
	{
		for( x = 0;x < data. width;x++)
		{
			// Each voxel becomes delayed - early*bloodv/bp.count, all in float arithmetic.
			subimage[x+y*data. width+z*data. width * data. height] = delayedimage[x+y*data. width+z*data. width * data. height]-earlyimage[x+y*data. width+z*data. width * data. height]*bloodv/bp.count;
		}
	}
}
}

/// <summary>
/// Builds per-frame mean values for each ROI label and for a blood-pool cube, writes them to .prn
/// text files named from data.filename, and writes the label volume as one byte per voxel.
/// </summary>
public static void SaveRegionalROI(
float[] originalimage,
int[] rroi,
int flg,
HeartPoint hp,
Point bp,
Data data
)
{
int frame, count, volume,slice,height,width,area,i;
// Rows are indexed by value: row 0 for the blood-pool cube, row 1 for all labelled voxels
// together, and the row equal to each label for that label; labels must therefore be below 40.
float[,] outimage = new float[40, data.maxframe + 1];
int[] counter = new int[40];
data.prog.Maximum = data.maxframe + 1;
data.prog.Value = 0;
for (frame = 1; frame <= data.maxframe; frame++)
{
	count = 0;
	// Voxel counts per label start again from zero for every frame.
	counter = new int[40];
	for (slice = 0; slice < data.slice; slice++)
	{
		for (height = 0; height < data.height; height++)
		{
			for (width = 0; width < data.width; width++)
			{
				if (rroi[width + height * data.width + slice * data.width * data.height] > 0)
				{
					// The ROI label selects the row, and the voxel value is taken from the same
					// position in the current frame's block.
					outimage[rroi[width + height * data.width + slice * data.width * data.height], frame] += originalimage[width + height * data.width + slice * data.width * data.height + frame * data.width * data.height * data.slice];
			 		counter[rroi[width + height * data.width + slice * data.width * data.height]]++;
					outimage[1, frame] += originalimage[width + height * data.width + slice * data.width * data.height + frame * data.width * data.height * data.slice];
			 		count++;
				}
			}
		}
	}
	if( count!=0)
	outimage[1, frame] /= count;
	// Rows are divided by their own voxel counts only when their sum is nonzero, which also skips
	// labels that have no voxels.
	for (area = 2; area < 40; area++)
	{
		if (outimage[area, frame] != 0)
		outimage[area, frame] /= counter[area];
	}
	data.prog.Value = frame;
        {
         	Application.DoEvents();
        }
}
// The blood-pool mean divides the sum over the (2*vn+1)^3 cube around bp by that voxel count; the
// cube must lie inside the volume.
volume = (data. vn*2+1)*(data. vn*2+1)*(data. vn*2+1);
for( frame = 1;frame <= data. maxframe;frame++)
{
for( slice = bp.k-data. vn;slice <= (bp.k+data. vn);slice++)
{
for( height = bp.j-data. vn;height <= bp.j+data. vn;height++)
{
	for( width = bp.i-data. vn;width <= bp.i+data. vn;width++)
	{
		outimage[0, frame] += originalimage[width+height*data. width+slice*data. width* data. height+frame*data. width * data. height*data. slice];
	}
}
}
outimage[0, frame] /= volume;
	data.prog.Value = frame;
        {
         	Application.DoEvents();
        }
}



string side="";
if(flg==1)side = "RV";
if(flg==0)side = "LV";
// Output names are built by appending to data.filename, with "RV" or "LV" inserted according to
// flg. Any other flg value leaves side empty.
System.IO.StreamWriter apexWriter = new System.IO.StreamWriter(data.filename + side + "apexk.prn",false,System.Text.Encoding.GetEncoding("SHIFT-JIS"));
apexWriter.WriteLine(hp.apexk);
apexWriter.Close();
System.IO.StreamWriter baseWriter = new System.IO.StreamWriter(data.filename + side + "basek.prn",false,System.Text.Encoding.GetEncoding("SHIFT-JIS"));
baseWriter.WriteLine(hp.basek);
baseWriter.Close();
System.IO.StreamWriter meanWriter = new System.IO.StreamWriter(data.filename + "W" + side + ".prn",false,System.Text.Encoding.GetEncoding("SHIFT-JIS"));
System.IO.StreamWriter regionsWriter = new System.IO.StreamWriter(data.filename + side + ".prn",false,System.Text.Encoding.GetEncoding("SHIFT-JIS"));
System.IO.StreamWriter bloodPoolWriter = new System.IO.StreamWriter(data.filename + "LLV" + ".prn",false,System.Text.Encoding.GetEncoding("SHIFT-JIS"));
for( frame = 1;frame <= data. maxframe;frame++)
{
	meanWriter.WriteLine(outimage[1, frame]. ToString());
	bloodPoolWriter.WriteLine(outimage[0, frame]. ToString());
}
// The regions file holds all 40 rows one after another, each with maxframe lines, starting with
// the blood-pool row 0.
for( i = 0;i < 40;i++)
for( frame = 1;frame <= data. maxframe;frame++)
{
regionsWriter.WriteLine(outimage[i, frame]. ToString());
}
meanWriter.Close();
regionsWriter.Close();
bloodPoolWriter.Close();
data.prog.Maximum = data.slice;
FileStream filestream = new FileStream( data. filename + side + "ROI" , FileMode.Create, FileAccess.Write);
for( slice = 0;slice < data. slice;slice++)
	{
		for( height = 0;height < data. height;height++)
		{
			for( width = 0;width < data. width;width++)
			{
				byte pixel;
				// Labels are stored as single bytes, so values above 255 would not keep their
				// value.
				pixel= (byte)rroi[width+height*data. width +slice*data. width*data. height ];
				filestream.WriteByte(pixel);
			}
		}
		data.prog.Value = slice;
        	{
         		Application.DoEvents();
        	}
	}	 
filestream.Close();
data.prog.Value = 0;
}

/// <summary>
/// Resamples two volumes onto one grid with the coarser in-plane and slice spacing of the two and
/// the smaller width, centring each image in that grid; only pixsize x and z, width, height and
/// slice are set on cdata.
/// </summary>
public static void Fusion(
float[] image1, //image of modality 1 (i.e. FDG)
Data data1,
float[] image2,//image of modality 2 (i.e. MIBI)
Data data2,
out float[] correct1,
out float[] correct2,
out Data cdata
)
//xz-axis are made of a isotropic pixel size
{
int i,j,k;
int l,ly,m=0,n=0;
int bx,by;
cdata = new Data();
// Taking the larger spacing makes the common grid the coarser one, so neither image is upsampled.
if (data1.pixsize.z > data2.pixsize.z)
        cdata.pixsize.z = data1.pixsize.z;
else
		cdata.pixsize.z = data2.pixsize.z;
if (data1.pixsize.x > data2.pixsize.x)
			cdata.pixsize.x = data1.pixsize.x;
else
			cdata.pixsize.x = data2.pixsize.x;
if (data1.width > data2.width)
{
	cdata.width = data2.width;
 	// m is the margin that centres image 1: with width 128 at 1 mm against width 64 at 4 mm, image
 	// 1 spans 32 cells and m = (int)((64-32+0.5)/2) = 16.
 	m = (int)((cdata.width - (data1.pixsize.x * data1.width / cdata.pixsize.x)+0.5)/2);
}
else
{
	cdata.width = data1.width;
	n = (int)((cdata.width - (data2.pixsize.x * data2.width / cdata.pixsize.x)+0.5)/2);
}	
// The grid is taken as square, and pixsize.x is also used for the y direction below.
cdata.height = cdata.width;
// The slice count covers only the shorter axial extent of the two volumes at the common slice
// spacing, truncated.
if(data1.pixsize.z*data1.slice>data2.pixsize.z*data2.slice)cdata.slice = (int)(data2.pixsize.z*data2.slice/cdata.pixsize.z);
else  cdata.slice = (int)(data1.pixsize.z*data1.slice/cdata.pixsize.z);
// The buffer edge is the rescaled width plus one, rounded up to even: 128*1/4 = 32, then 33, then
// 34, which leaves room for rounded positions.
bx = (int)(data1.width * data1.pixsize.x / cdata.pixsize.x+0.5);
bx ++;
if (bx % 2 != 0)
bx++;
by = bx;
float[,,] voxel = new float[bx, by, data1.slice];
bx = (int)(data2.width * data2.pixsize.x / cdata.pixsize.x+0.5);
bx ++;
if (bx % 2 != 0)
bx++;
by = bx;
float[,,] voxel2 = new float[bx, by, data2.slice];
data1.prog.Maximum = data1.slice;
for( k = 0;k < data1.slice;k++)
{
	for( j = 0; j < data1.height; j++)
	{
	        for( i = 0;i < data1.width;i++)
	        {
			// Each source pixel is placed at its rounded position on the coarse grid; when several
			// map to the same cell, the last one written remains.
			l= (int)(i * data1.pixsize.x / cdata.pixsize.x+0.5);
			ly= (int)(j * data1.pixsize.x / cdata.pixsize.x+0.5);
			voxel[l,ly,k] = image1[i +j * data1.width + k*data1.height*data1.width];
		}
	}
	data1.prog.Value = k;
        {
         	Application.DoEvents();
        }
}
data1.prog.Maximum = 0;
Application.DoEvents();

data1.prog.Maximum = data2.slice;

for( k = 0;k < data2.slice;k++)
{
	for( j = 0; j <data2.height; j++)
	for( i = 0;i < data2.width;i++)
	{
		l= (int)(i * data2.pixsize.x / cdata.pixsize.x+0.5);
		ly= (int)(j * data2.pixsize.x / cdata.pixsize.x+0.5);
		voxel2[l,ly,k]= image2[i +j * data2.width + k*data2.height*data2.width];
	}
	data1.prog.Value = k;
        {
         	Application.DoEvents();
        }
}
data1.prog.Maximum = 0;
Application.DoEvents();


// For an output slice k, the test below lets k reach cdata.slice after rounding, because cdata's
// spacing is at least the source spacing, so one extra slice is allocated.
correct1 = new float[cdata.width * cdata.height * (cdata.slice + 1)];
correct2 = new float[cdata.width * cdata.height * (cdata.slice + 1)];
data1.prog.Maximum = data1.slice;
for( k = 0;k < data1.slice;k++)
{
	for( j = m;j < cdata.height - m;j++)
	{
		for( i = m;i < cdata.width - m;i++)
		{
			l=(int)(k * cdata.pixsize.z / data1.pixsize.z+0.5);
			// Source slice l is the nearest one to k at the common spacing; the test keeps l
			// inside the shared axial extent, and this also keeps l below data1.slice.
			if(l * data1.pixsize.z < cdata.slice * cdata.pixsize.z)
			correct1[i+j*cdata.width+k*cdata.width*cdata.height] = voxel[i-m,j-m,l];
		}
	}
        data1.prog.Value = k;
        {
         	Application.DoEvents();
        }
}
data1.prog.Maximum = 0;


Application.DoEvents();
data1.prog.Maximum = data2.slice;
for( k = 0;k < data2.slice;k++)
{
	for( j = n;j < cdata.height - n;j++)
	{
		for( i = n;i < cdata.width - n;i++)
		{
			l=(int)(k * cdata.pixsize.z / data2.pixsize.z+0.5);
			if(l * data2.pixsize.z < cdata.slice * cdata.pixsize.z)correct2[i+j*cdata.width+k*cdata.width*cdata.height] = voxel2[i-n,j-n,l];
		}
	}
        data1.prog.Value = k;
        {
         	Application.DoEvents();
        }
}
data1.prog.Maximum = 0;
}

/// <summary>
/// Resamples both volumes along z so that the slice spacing equals pixsize.x, and updates
/// data.slice and data.pixsize.z in place for the caller.
/// </summary>
public static void SetCubicVoxel (
int[] image1, //image of modality 1 (i.e. FDG)
int[] image2,//image of modality 2 (i.e. MIBI)
Data data,
out int[] correct1,
out int[] correct2
)
//xz-axis are made of a isotropic pixel size

{
int i,j,k;
int m=0;
// The new slice count is the rounded axial extent in x-pixels: 20 slices at 5 mm with 2.5 mm
// pixels give 40 slices.
data.slice=(int)(data.slice*data.pixsize.z/data.pixsize.x+0.5);
correct1 = new int[data.width * data.height * data.slice];
correct2 = new int[data.width * data.height * data.slice];
for( k = 0;k < data.slice;k++)
{
	for( j = 0; j < data.height;j++)
	{
	        for( i = 0;i < data.width;i++)
	        {
			m=i+j*data.width+k*data.width*data.height;
			// Each output slice takes the input slice at or above its depth, which always exists.
			correct1[m] = image1[i +j * data.width + (int)(k*data.pixsize.x/data.pixsize.z)*data.height*data.width];
			correct2[m] = image2[i +j * data.width + (int)(k*data.pixsize.x/data.pixsize.z)*data.height*data.width];
		}
	}
}
// pixsize.z is changed only after the loop, because the loop still needs the old spacing to pick
// source slices.
data.pixsize.z=data.pixsize.x;
}

/// <summary>
/// Copies a fixed 64x64x64 window that starts at the given shifts into the origin of outimage for
/// frames 1..maxframe; the window must fit inside the input.
/// </summary>
public static void Slide(
float[] inimage,
Data data,
int x_shift,
int y_shift,
int z_shift,
ref float[] outimage
 )
{
int k,z,y,x;
for( k = 1;k <= data. maxframe;k++)
for( z = z_shift;z < z_shift+64;z++)
{
	for( y = y_shift;y < y_shift+64;y++)
	{
		for( x = x_shift;x < x_shift+64;x++)
		{
			outimage[Data.p(x-x_shift,y-y_shift,z-z_shift,k,data)]= inimage[Data.p(x,y,z,k,data)];
		}
	}
}
}
/////////////////////////
//X Z Y INVASION
/////////////////////////

public static void Invasionk(
float[] inimage,
Data data,
ref float[] outimage
)
{
// outimage must be a different array from inimage: mirroring in place would overwrite slices
// before their partner slice is read.
int k,z,y,x;
for( k = 1;k <= data. maxframe;k++)
{
for( z = 0;z <data. slice;z++)
{
	for( y = 0;y < data. height;y++)
	{
		for( x = 0;x < data. width;x++)
		{
			// Slices are mirrored: the first becomes the last.
			outimage[Data.p(x,y,z,k,data)]= inimage[Data.p(x,y,data. slice-1-z,k,data)];
		}
	}
}
}
}

/// <summary>
/// For each frame, slice and row, stores the mean of the columns on one side of hp.trim1[slice].i;
/// outimage is added into, so it must start at zero, and hp.trim1 needs an entry for each slice.
/// </summary>
public static int[] GetOneSideProjImage(
int[] inimage,
string left_or_right,
HeartPoint hp,
Data data,
int[] outimage)
{
int h_limit,i,j,k,cnt;
data. prog. Maximum = data. maxframe;
data. prog. Value = 0;
for( k = 1;k <= data. maxframe;k++)
{
	for( i = 0;i < data. slice;i++)
	{
		for( j = 0;j < data. height;j++)
		{
			cnt = 0;
			// Only the first character is checked: 'L' or 'l' uses the columns above the split,
			// excluding it, so width 64 and split 40 average columns 41..63; any other text uses
			// columns 0..39.
			if( left_or_right[0] == 'L' || left_or_right[0] == 'l' )
			{
				for( h_limit = data. width - 1;h_limit > hp. trim1[i].i;h_limit--)
			       	{
					// The output is a rows-by-slices image per frame, stored at j + i*height plus
					// a frame offset of height*slice, and filled with integer sums.
					outimage[j+ i * data. height + k * data. height * data. slice]+= inimage[h_limit + j* data. width + i * data. width * data. height +k * data. width * data. height * data.slice];
					cnt++;
				}
			}
			else
			{
				for (h_limit = 0;h_limit < hp.trim1[i].i;h_limit++)
			       	{
					outimage[j+ i * data. height + k * data. height * data. slice]+= inimage[h_limit + j* data. width + i * data. width * data. height +k * data. width * data. height * data.slice];
					cnt++;
				}
			}
			// When no column lies on the chosen side, cnt is 0 and the value stays 0.
			if( cnt!=0)
			outimage[j+ i * data. height + k * data. height * data. slice]/= cnt;
		}
	}
	data. prog. Value = k;
        {
         	Application.DoEvents();
        }	
}
data. prog. Value = 0;
return outimage;
}

/// <summary>
/// Sets outroi to 1 wherever inroi is nonzero in slices below a threshold taken from a line through
/// hp.trim1[0] and hp.trim1[1]; all other outroi entries keep their previous values.
/// </summary>
public static int[] CutUnderArea(
int[] inroi,
HeartPoint hp,
Data data,
int[] outroi)
{
int i,j,k;
double a1,b1;
// a1 and b1 are the slope and intercept of the line through the two trim points, computed in
// double.
a1 = (double)(hp.trim1[1].j - hp.trim1[0].j)/(hp.trim1[1].i - hp.trim1[0].i);
b1 = hp.trim1[0].j - hp.trim1[0].i * a1;
for( j = 0;j < data. height;j++)
{
	for( i = 0;i < data. slice;i++)
	{
		// The threshold depends only on row j, so the first slice that fails ends the search: with
		// a1 = 0.5 and b1 = 10, row 20 gives round(20) = 20 and covers slices 0..19.
		if(i < (int)(j * a1 + b1+0.5))
		{
			for( k = 0;k < data. width;k++)
			{
				if(inroi[k+j*data. width+i*data. width*data. height]!=0)outroi[k+j*data. width+i*data. width*data. height]=1;
			}
		}
		else break;
	}
}
return outroi;
}
}
}
