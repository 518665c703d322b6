/*
 * Checks what a new Data and HeartPoint hold, and how a study maps positions: the gray table, the
 * voxel index, time stamps, the study folders and the slice grid on screen.
 */
using System.Drawing;
using K;
using Xunit;

namespace Tests
{
    public class StudySetupTests
    {
        [Fact]
        public void NewStudyReadsTheGrayTableAndMapsItsCoordinates()
        {
            Data data = new Data();
            Assert.Equal(new[] { 0, 128, 255 }, new[] { data.color.r[0], data.color.g[128], data.color.b[255] });
            Assert.Equal(Color.FromArgb(77, 77, 77), Col.ColBar.C(Col.ReadLUT("GRAY"), 77));

            data.width = 64;
            data.height = 64;
            data.slice = 10;
            // With 64 x 64 slices, (1, 2, 3) is 3 * 4096 + 2 * 64 + 1 = 12417; the five-argument
            // form adds one frame of 10 slices, 64 * 64 * 10 = 40960, per time step.
            Assert.Equal(12417, Data.p(1, 2, 3, data));
            Assert.Equal(40960 + 12417, Data.p(1, 2, 3, 2, data));

            Data.Date scan = new Data.Date { year = 2024, month = 3, day = 5, hour = 10, min = 5, sec = 3 };
            // The difference comes out in seconds: 1 h 5 min 3 s is 3600 + 300 + 3 = 3903.
            Assert.Equal(3903, scan - new Data.Date { hour = 9 });
            Assert.Equal("2024/3/5 10:5:3", scan.ToString());

            data.filename = @"C:\Study\Series1\IM001.dcm";
            K.Directory.GetDir(data);
            Assert.Equal(@"C:\Study\Series1", data.dir);
            Assert.Equal(@"C:\Study", data.mdir);

            // On a grid 4 slices wide, (130, 70) is pixel (2, 6) of the tile in column 2, row 1.
            data.xn = 4;
            // 130 / 64 gives tile column 2 at pixel 2, and 70 / 64 gives tile row 1 at pixel 6;
            // the slice is row * xn + column = 1 * 4 + 2 = 6.
            K.Point point = K.Point.GetMousePoint(130, 70, data, new K.Point());
            Assert.Equal(new[] { 2, 6, 6 }, new[] { point.i, point.j, point.k });

            HeartPoint hp = new HeartPoint(3);
            Assert.Equal(3, hp.center.Length);
            Assert.All(hp.trim2, p => Assert.Equal(0, p.i + p.j));
            Assert.NotNull(hp.isep);
        }
    }
}
