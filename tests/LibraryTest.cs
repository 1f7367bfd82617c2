/*
 * Checks helper libraries without starting the game. The GameCommon side covers curve geometry in
 * Spline2DPointLine and Spline, SMath direction angles and ToBin byte writing. The Teltelix side
 * covers Base64 text conversion, backslash path splitting, process launching, a sleep helper and
 * the BinaryImage pixel buffer. Expected values are worked out by hand, such as the length of a
 * 3-4-5 line. The process test writes a shell script and runs chmod, so it needs a Unix-like
 * system with sh.
 */
using GameCommon;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Teltelix.Common;
using Teltelix.Teltelix;
using Xunit;

namespace Prireto.Tests
{
    public class GameCommonTest
    {
        /// <summary>
        /// Compares to six decimal places because the curve points are computed in double and need
        /// not land exactly on the expected values.
        /// </summary>
        static void Near(double x, double y, Spline2DPointLine.DoublePoint p)
        {
            Assert.Equal(x, p.x, 6);
            Assert.Equal(y, p.y, 6);
        }

        [Fact]
        public void ALineMeasuresItsLengthAndFindsPointsAlongIt()
        {
            var line = new Spline2DPointLine();
            // Before any point is added there is no start point, and GetStartPoint returns null.
            Assert.Null(line.GetStartPoint());
            line.AddPoint(0, 0);
            line.AddPoint(3, 4);
            line.Calc();
            // The line from (0,0) to (3,4) has length sqrt(9+16) = 5.
            Assert.Equal(5, line.GetRange(), 9);
            Near(0, 0, line.GetStartPoint());
            Near(3, 4, line.GetEndPoint());
            Near(3, 4, line.GetPointByRange(1.0));
            // GetPointByRange takes a fraction of the whole length, so 0.5 gives the midpoint
            // (1.5, 2). GetPointByIndex with 0.5 lies between point 0 and point 1, which is the
            // same spot on a two-point line.
            Near(1.5, 2, line.GetPointByRange(0.5));
            Near(1.5, 2, line.GetPointByIndex(0.5));
        }

        [Fact]
        public void ACurvePassesThroughItsPointsAndEndsAtTheLast()
        {
            var points = new[] { new[] { 0.0, 0 }, new[] { 1.0, 2 }, new[] { 3.0, 3 }, new[] { 4.0, 0 } };
            var line = new Spline2DPointLine();
            foreach (var p in points)
            {
                line.AddPoint(p[0], p[1]);
            }
            line.Calc();
            for (int i = 0; i < points.Length; i++)
            {
                Near(points[i][0], points[i][1], line.GetPointByIndex(i));
            }
            Near(4, 0, line.GetPointByRange(1.0));
            // The curve through the values 0, 0, 3, 0 gives back 3 at index 2, so a Spline passes
            // through its knots.
            Assert.Equal(3, new Spline(new[] { 0.0, 0, 3, 0 }).Calc(2), 9);
        }

        [Fact]
        public void RoadLinePointsCrossTheRoad()
        {
            // The end points cover a horizontal line, a vertical line and a diagonal 6-8-10 line.
            foreach (var end in new[] { new[] { 10.0, 0 }, new[] { 0.0, 10 }, new[] { 6.0, 8 } })
            {
                var line = new Spline2DPointLine();
                line.AddPoint(0, 0);
                line.AddPoint(end[0], end[1]);
                line.Calc();
                var road = line.GetRoadLinePointList(0.5, 2);
                var cross = road[0];
                double dx = cross.p2.x - cross.p1.x;
                double dy = cross.p2.y - cross.p1.y;
                // The distance between p1 and p2 equals the width argument 2, and a zero dot
                // product with the line's direction shows the crossing is perpendicular to it.
                Assert.Equal(2, Math.Sqrt(dx * dx + dy * dy), 6);
                Assert.Equal(0, dx * end[0] + dy * end[1], 6);
            }
        }

        [Fact]
        public void DirectionCoversEveryQuadrantAndAxis()
        {
            // The origin gives 0 rather than an undefined angle. Other angles run counterclockwise
            // from +x within [0, 2π), so (1, -1) gives 7π/4 and not -π/4.
            Assert.Equal(0, SMath.GetDirectionByXY(0, 0));
            Assert.Equal(Math.PI / 4, SMath.GetDirectionByXY(1, 1), 9);
            Assert.Equal(Math.PI * 3 / 4, SMath.GetDirectionByXY(-1, 1), 9);
            Assert.Equal(Math.PI * 5 / 4, SMath.GetDirectionByXY(-1, -1), 9);
            Assert.Equal(Math.PI * 7 / 4, SMath.GetDirectionByXY(1, -1), 9);
            Assert.Equal(Math.PI / 2, SMath.GetDirectionByXY(0, 5), 9);
            Assert.Equal(Math.PI * 3 / 2, SMath.GetDirectionByXY(0, -5), 9);
            Assert.Equal(Math.PI, SMath.GetDirectionByXY(-5, 0), 9);
        }

        [Fact]
        public void ToBinWritesEachWidthAndMovesOn()
        {
            var bin = new byte[14];
            int pos = 0;
            // Values are written little-endian, so 0x1234 becomes 0x34 then 0x12. pos advances by
            // each width, 2 + 4 + 8 = 14.
            ToBin.FromU16(0x1234, ref bin, ref pos);
            ToBin.FromU32(0x12345678, ref bin, ref pos);
            ToBin.FromU64(0x0102030405060708, ref bin, ref pos);
            Assert.Equal(14, pos);
            Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56, 0x34, 0x12, 8, 7, 6, 5, 4, 3, 2, 1 }, bin);
        }
    }

    public class TeltelixTest
    {
        [Fact]
        public void Base64GoesBothWays()
        {
            // 琴葉 is six UTF-8 bytes, two three-byte characters, which encode to eight Base64
            // characters with no padding. Text that is not Base64 makes ToUTF8 throw
            // FormatException.
            Assert.Equal("55C06JGJ", CommonStringBase64.ToBase64("琴葉"));
            Assert.Equal("琴葉", CommonStringBase64.ToUTF8("55C06JGJ"));
            Assert.Throws<FormatException>(() => CommonStringBase64.ToUTF8("琴葉"));
        }

        [Fact]
        public void ABackslashPathSplitsAndItsProgramRunsInItsFolder()
        {
            // GetFileName drops only the last extension, so name.tar.gz becomes name.tar.
            // GetDirectory keeps everything before the last backslash.
            Assert.Equal("name.tar", CommonFiles.GetFileName(@"dir\sub\name.tar.gz"));
            Assert.Equal(@"dir\sub", CommonFiles.GetDirectory(@"dir\sub\name.tar.gz"));

            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // pwd writes to a relative path, so where.txt lands in whatever working directory the
            // process was started with.
            File.WriteAllText(Path.Combine(dir, "run.sh"), "#!/bin/sh\npwd > where.txt\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "run.sh")).WaitForExit();
            var watch = Stopwatch.StartNew();
            // The script path is given with a backslash. Finding where.txt inside dir shows
            // StartExe ran the script with its own folder as the working directory.
            var process = EasyProcess.StartExe(dir + @"\run.sh", false);
            process.WaitForExit();
            WaitSleep.Do(50);
            // The stopwatch also covers the script's run, so this checks only a lower bound for
            // WaitSleep.Do(50).
            Assert.True(watch.ElapsedMilliseconds >= 50);
            Assert.Equal(dir, File.ReadAllText(Path.Combine(dir, "where.txt")).Trim());
        }

        [Fact]
        public void ABinaryImageKeepsItsPixels()
        {
            // GetTempFileName creates an empty file, so the bitmap is saved under a different path
            // with .png added.
            string path = Path.GetTempFileName() + ".png";
            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
                bitmap.SetPixel(2, 0, Color.FromArgb(255, 200, 0, 0));
                bitmap.SetPixel(1, 1, Color.FromArgb(255, 0, 0, 250));
                bitmap.Save(path);
            }
            using (var image = new BinaryImage(path))
            using (var copy = new BinaryImage(image))
            using (var back = copy.GetBitmap())
            using (var again = new BinaryImage(back))
            using (var blank = new BinaryImage(3, 2))
            {
                Assert.Equal(3, image.width);
                // 3 x 2 pixels at 4 bytes each gives 24 bytes.
                Assert.Equal(24, image.pixels.Length);
                // Bytes are stored in B, G, R, A order, so (10, 20, 30) reads back as 30, 20, 10,
                // 255.
                Assert.Equal(new byte[] { 30, 20, 10, 255 }, image.pixels.Take(4));
                // Skip(8) reaches pixel x = 2 of row 0. With 12-byte rows and no padding, its red
                // 200 appears as 0, 0, 200, 255.
                Assert.Equal(new byte[] { 0, 0, 200, 255 }, image.pixels.Skip(8).Take(4));
                Assert.Equal(Color.FromArgb(255, 0, 0, 250).ToArgb(), back.GetPixel(1, 1).ToArgb());
                Assert.Equal(image.pixels, again.pixels);
                copy.pixels[0] = 0;
                // Changing the copy leaves the source's pixels untouched.
                Assert.Equal(30, image.pixels[0]);
                // A new 3 x 2 image is all zero bytes, alpha included.
                Assert.All(blank.pixels, b => Assert.Equal(0, b));
            }
        }
    }
}
