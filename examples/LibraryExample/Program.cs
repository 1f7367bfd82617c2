/*
 * Calls the public calls of GameCommon and Teltelix on what is given on the command line and
 * prints the results:
 *   LibraryExample "x,y x,y ..." text image_file program_path
 */
using GameCommon;
using System;
using System.Linq;
using Teltelix.Common;
using Teltelix.Teltelix;

namespace LibraryExample
{
    static class Program
    {
        static string Show(Spline2DPointLine.DoublePoint p) => $"({p.x:0.###}, {p.y:0.###})";

        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: LibraryExample \"x,y x,y ...\" text image_file program_path");
                return 1;
            }

            // GameCommon
            var line = new Spline2DPointLine();
            foreach (var point in args[0].Split(' '))
            {
                var xy = point.Split(',').Select(double.Parse).ToArray();
                line.AddPoint(xy[0], xy[1]);
            }
            line.Calc();
            Console.WriteLine($"range: {line.GetRange():0.###}");
            Console.WriteLine($"start: {Show(line.GetStartPoint())} end: {Show(line.GetEndPoint())}");
            Console.WriteLine($"point by index 0.5: {Show(line.GetPointByIndex(0.5))} point by range 0.5: {Show(line.GetPointByRange(0.5))}");
            var road = line.GetRoadLinePointList(0.25, 2);
            Console.WriteLine($"road line points: {string.Join(" ", road.Select(r => Show(r.p1) + "-" + Show(r.p2)))}");
            var end = line.GetEndPoint();
            Console.WriteLine($"direction of the end point: {SMath.GetDirectionByXY(end.x, end.y):0.####} rad");
            byte[] bin = new byte[14];
            int pos = 0;
            ToBin.FromU16((ushort)line.CountIndex(), ref bin, ref pos);
            ToBin.FromU32((uint)line.CountIndex(), ref bin, ref pos);
            ToBin.FromU64((ulong)line.CountIndex(), ref bin, ref pos);
            Console.WriteLine($"point count as U16, U32, U64: {BitConverter.ToString(bin)}");
            SRand.Init();
            Console.WriteLine($"random 0..9: {SRand.rnd.Next(10)}");

            // Teltelix
            string base64 = CommonStringBase64.ToBase64(args[1]);
            Console.WriteLine($"base64: {base64} back: {CommonStringBase64.ToUTF8(base64)}");
            Console.WriteLine($"file name: {CommonFiles.GetFileName(args[3])} directory: {CommonFiles.GetDirectory(args[3])}");
            using (var image = new BinaryImage(args[2]))
            using (var copy = new BinaryImage(image))
            using (var bitmap = copy.GetBitmap())
            using (var again = new BinaryImage(bitmap))
            using (var blank = new BinaryImage(image.width, image.height))
            {
                Console.WriteLine($"image: {image.width}x{image.height}, pixels unchanged: {again.pixels.SequenceEqual(image.pixels)}, blank is zero: {blank.pixels.All(b => b == 0)}");
            }
            var process = EasyProcess.StartExe(args[3], false);
            process.WaitForExit();
            WaitSleep.Do(10);
            Console.WriteLine($"started {args[3]}: exit code {process.ExitCode}");
            return 0;
        }
    }
}
