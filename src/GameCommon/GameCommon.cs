/*
 * Shared numeric helpers: a static random source, a natural cubic spline over equally spaced
 * samples, a 2D curve built from two such splines, a vector-to-angle routine, and writers that
 * append unsigned integers to a byte buffer. Spline2DPointLine collects points with AddPoint. Calc
 * then fits one Spline per axis against the point index and samples the curve into short chords
 * whose lengths add up to the total range. GetPointByRange and GetRoadLinePointList read those
 * chords, so Calc must run after the last AddPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace GameCommon
{
    /// <summary>
    /// Holds one process-wide Random in a static field; rnd stays null until Init runs, and each
    /// Init replaces it with a new generator.
    /// </summary>
    public class SRand
    {
        public static Random rnd;
        public static void Init()
        {
            rnd = new Random();
        }
    };

    /// <summary>
    /// Natural cubic spline through samples placed at positions 0, 1, …, n-1. Segment i is a[i] +
    /// b[i]·dt + c[i]·dt² + d[i]·dt³ with dt = t − i. Example: samples {0, 1, 0} give c = {0, -1.5,
    /// 0}, b[0] = 1.5 and d[0] = -0.5, so Calc(0.5) = 0.6875 and Calc(1) = 1.
    /// </summary>
    public class Spline
    {
        double[] a;
        double[] b;
        double[] c;
        double[] d;
        int point_size;

        public Spline( double[] sp )
        {
            point_size = sp.Length;

            a = new double[point_size];
            b = new double[point_size];
            c = new double[point_size];
            d = new double[point_size];
            double[] w = new double[point_size];
            for( int i = 0; i < point_size; i++ )
            {
                a[i] = sp[i];
            }
            // Zero c at both ends is the natural boundary condition, meaning zero curvature at the
            // first and last sample; an empty array throws here.
            c[0] = 0.0;
            c[point_size - 1] = 0.0;
            // Right-hand side of c[i-1] + 4c[i] + c[i+1] = 3(a[i-1] − 2a[i] + a[i+1]), the system
            // that keeps slope and curvature continuous at each inner sample under unit spacing.
            for( int i = 1; i < point_size - 1; i++ ){
                c[i] = 3.0 * ( a[i-1] - 2.0 * a[i] + a[i+1]);
            }
            w[0] = 0.0;
            // Forward elimination of the tridiagonal system: w[i] carries each row's factor into
            // the next, and the reduced diagonal t starts at 4 and stays above 3, so the division
            // never hits zero.
            for( int i = 1; i < point_size - 1; i++ )
            {
                double t = 4.0 - w[i-1];
                c[i] = (c[i] - c[i-1]) / t;
                w[i] = 1.0 / t;
            }
            for( int i = point_size - 2; i>0; i-- )
            {
                c[i] = c[i] - c[i+1] * w[i];
            }

            b[point_size-1] = 0.0;
            d[point_size-1] = 0.0;
            // With c solved, d makes curvature change linearly across the segment and b makes the
            // cubic reach a[i+1] at dt = 1.
            for( int i = 0; i < point_size-1; i++ )
            {
                d[i] = ( c[i+1] - c[i] ) / 3.0;
                b[i] = a[i+1] - a[i] - c[i] - d[i];
            }
        }

        /// <summary>
        /// t outside 0..n-1 reuses the first or last segment's cubic with dt below 0 or above 1, so
        /// the curve is extrapolated rather than clamped. With a single sample, any t ≥ 0 gives j =
        /// -1 and indexing throws.
        /// </summary>
        public double Calc( double t )
        {
            int j = (int)Math.Floor(t);

            if( j < 0 )
            {
                j = 0;
            }
            else if( j >= point_size - 1 )
            {
                j = point_size - 2;
            }

            double dt = t - j;
            return a[j] + (  b[j] + ( c[j] + d[j] * dt ) * dt ) * dt ;
        }
    };

    /// <summary>
    /// 2D curve through points in AddPoint order: x and y are each fitted as a Spline over the
    /// point index, so the curve passes through every point in sequence.
    /// </summary>
    public class Spline2DPointLine
    {
        public class DoublePoint{
            public DoublePoint( double x, double y )
            {
                this.x = x;
                this.y = y;
            }

            public double x;
            public double y;
        };

        public class PointConect
        {
            public PointConect( DoublePoint p1, DoublePoint p2 )
            {
                this.p1 = p1;
                this.p2 = p2;

                this.range = Math.Sqrt( ( p1.x - p2.x ) * ( p1.x - p2.x ) + ( p1.y - p2.y ) * ( p1.y - p2.y ) );
            }

            public DoublePoint p1;
            public DoublePoint p2;
            public double range;
        };

        /// <summary>
        /// Two road-edge points, each offset by road_width/2 from the midpoint of p1→p2,
        /// perpendicular to that segment.
        /// </summary>
        public class RoadLinePoint
        {
            public DoublePoint p1;
            public DoublePoint p2;

            public RoadLinePoint( DoublePoint p1, DoublePoint p2, double road_width )
            {
                DoublePoint mid_point = new DoublePoint( ( p1.x + p2.x )/ 2.0 , ( p1.y + p2.y )/ 2.0 );
                double width = p2.x - p1.x;
                if( width < 0 )
                {
                    width = -width;
                }
                double height = p2.y - p1.y;
                if( height < 0 )
                {
                    height = -height;
                }

                double rot = 0;
                if( width == 0 )
                {
                    rot = Math.PI / 2.0;
                }
                else if( height == 0 )
                {
                    rot = 0;
                }
                else
                {
                    rot = Math.Atan( height / width );
                }

                // Each branch turns rot into the perpendicular's angle and picks signs so that
                // this.p1 lands counterclockwise from the direction p1→p2 and this.p2 lands on the
                // other side. Example: p1 = (0,0), p2 = (2,0) and road_width = 4 give rot = π/2
                // after the turn, x ≈ 0 and y = 2, so this.p1 = (1,2) and this.p2 = (1,-2).
                double x, y;
                if( ( p1.y > p2.y ) )
                {
                    if( p1.x > p2.x )
                    {
                        rot = Math.PI / 2.0 - rot;
                        x = Math.Cos( rot ) * road_width / 2;
                        y = Math.Sin( rot ) * road_width / 2;
                        this.p1 = new DoublePoint( mid_point.x + x, mid_point.y - y );
                        this.p2 = new DoublePoint( mid_point.x - x, mid_point.y + y );
                    }
                    else
                    {
                        rot = Math.PI / 2.0 - rot;
                        x = Math.Cos( rot ) * road_width / 2;
                        y = Math.Sin( rot ) * road_width / 2;
                        this.p1 = new DoublePoint( mid_point.x + x, mid_point.y + y );
                        this.p2 = new DoublePoint( mid_point.x - x, mid_point.y - y );
                    }
                }
                else
                {
                    if( p1.x > p2.x )
                    {
                        rot = Math.PI / 2.0 - rot;
                        x = Math.Cos( rot ) * road_width / 2;
                        y = Math.Sin( rot ) * road_width / 2;
                        this.p1 = new DoublePoint( mid_point.x - x, mid_point.y - y );
                        this.p2 = new DoublePoint( mid_point.x + x, mid_point.y + y );
                    }
                    else
                    {
                        rot = Math.PI / 2.0 - rot;
                        x = Math.Cos( rot ) * road_width / 2;
                        y = Math.Sin( rot ) * road_width / 2;
                        this.p1 = new DoublePoint( mid_point.x - x, mid_point.y + y );
                        this.p2 = new DoublePoint( mid_point.x + x, mid_point.y - y );
                    }
                }
            }
        }

        List<KeyValuePair<double,double>> points = new List<KeyValuePair<double, double>>();
        Spline x_spline;
        Spline y_spline;
        List<PointConect> point_conect = new List<PointConect>();
        double range_detail = 0.1;
        double range_sum;

        public Spline2DPointLine()
        {
        }

        public void AddPoint( double x, double y )
        {
            points.Add( new KeyValuePair<double, double>( x, y ) );
        }

        /// <summary>
        /// Returns the first raw point, not a spline sample, or null when no point has been added.
        /// </summary>
        public DoublePoint GetStartPoint()
        {
            if( points.Count() == 0 )
            {
                return null;
            }
            return new DoublePoint( points[ 0 ].Key, points[ 0 ].Value );
        }

        public DoublePoint GetEndPoint()
        {
            if( points.Count() == 0 )
            {
                return null;
            }
            int last = points.Count() - 1;
            return new DoublePoint( points[ last ].Key, points[ last ].Value );
        }

        public double GetRange()
        {
            return range_sum;
        }

        /// <summary>
        /// Must be called after all AddPoint calls and before any position lookups. Each call
        /// measures the curve anew, clearing point_conect and range_sum.
        /// </summary>
        public void Calc()
        {
            double[] wx = new double[points.Count()];
            double[] wy = new double[points.Count()];
            for( int i = 0; i < points.Count(); i++ )
            {
                wx[i] = points[i].Key;
                wy[i] = points[i].Value;
            }

            x_spline = new Spline( wx );
            y_spline = new Spline( wy );

            int count = points.Count();
            point_conect.Clear();
            range_sum = 0;
            // Accumulating 0.1 in a double drifts below the last index, so the bound keeps half a
            // step of slack; otherwise one more step would run past the end of the curve.
            for( double i = 0; i < count-1 - range_detail / 2; i += range_detail )
            {
                // Example: 3 points give a bound of 1.95, so i runs 0, 0.1, … to about 1.9, and 20
                // chords cover index 0 to 2.
                DoublePoint p1 = GetPointByIndex( i );
                DoublePoint p2 = GetPointByIndex( i + range_detail );
                PointConect pc = new PointConect( p1, p2 );
                point_conect.Add( pc );
                range_sum += pc.range;
            }
        }

        public DoublePoint GetPointByIndex( double index )
        {
            double x = x_spline.Calc( index );
            double y = y_spline.Calc( index );
            return new DoublePoint( x, y );
        }

        /// <summary>
        /// Maps a fraction of the total length, clamped to 0..1, to a point by finding the chord
        /// that covers that distance and interpolating along it. Example: range_sum = 10 and pos =
        /// 0.25 give 2.5; a chord starting at 2.4 with length 0.2 matches, and the result is its
        /// midpoint. With no chords, as before Calc, (0,0) is returned.
        /// </summary>
        public DoublePoint GetPointByRange( double pos )
        {
            if( pos < 0.0)
            {
                pos = 0.0;
            }
            if( pos > 1.0 )
            {
                pos = 1.0;
            }
            pos *= range_sum;

            double now_range = 0.0;

            foreach( PointConect pc in point_conect ){
                if( now_range <= pos && pos <= now_range + pc.range )
                {
                    DoublePoint p1 = pc.p1;
                    DoublePoint p2 = pc.p2;
                    double p1toplen = pos - now_range;
                    double p2toplen = pc.range - p1toplen;
                    double x = ( p1.x * p2toplen + p2.x * p1toplen ) / pc.range;
                    double y = ( p1.y * p2toplen + p2.y * p1toplen ) / pc.range;
                    return new DoublePoint( x, y );
                }
                now_range += pc.range;
            }
            return new DoublePoint(0,0);
        }

        public int CountIndex()
        {
            return points.Count();
        }

        /// <summary>
        /// Builds edge pairs at each detail step of the length fraction, from 0 up to 1. Because
        /// GetPointByRange clamps i + detail, detail = 0.25 gives five entries, and the last one
        /// uses the end point twice. RoadLinePoint then takes its width == 0 case and spreads that
        /// pair along x.
        /// </summary>
        public List<RoadLinePoint> GetRoadLinePointList( double detail, double road_width )
        {
            List<RoadLinePoint> wlist = new List<RoadLinePoint>();
            for( double i = 0; i <= 1.0; i += detail )
            {
                DoublePoint p1 = GetPointByRange( i );
                DoublePoint p2 = GetPointByRange( i + detail );
                RoadLinePoint rlp = new RoadLinePoint( p1, p2, road_width );

                wlist.Add( rlp );
            }
            return wlist;
        }
    };

    public class SMath
    {
        /// <summary>
        /// Direction of (x, y) in radians, counterclockwise from +x, in the range 0 to 2π. The
        /// first-quadrant angle from the absolute values is mirrored by quadrant: (-1,-1) gives
        /// 5π/4 and (1,-1) gives 7π/4. The zero vector returns 0.
        /// </summary>
        public static double GetDirectionByXY( double x, double y )
        {
            double wx = x;
            if(  wx < 0 ){ wx = -wx; }
            double wy = y;
            if(  wy < 0 ){ wy = -wy; }
            // With wx = 0 this division gives infinity or NaN instead of throwing, and every such
            // case returns below before rot is used.
            double rot = Math.Atan( wy / wx );

            if( x == 0 && y == 0 ) return 0.0;
            if( x == 0 ){
                if( y > 0 )
                {
                    return Math.PI / 2.0;
                }
                return Math.PI * 3.0 / 2.0;
            }
            if( y == 0 ){
                if( x > 0 )
                {
                    return 0;
                }
                return Math.PI;
            }

            if( x < 0 && y < 0 )
            {
                rot = Math.PI + rot;
            }
            else if( x < 0 )
            {
                rot = Math.PI - rot;
            }
            else if( y < 0 )
            {
                rot = Math.PI * 2 - rot;
            }
            return rot;
        }

        static double RadiansToDegrees( double radians )
        {
            return radians / Math.PI * 180.0;
        }
    };

    public class ToBin
    {
        /// <summary>
        /// Pack = 1 and the explicit unmanaged widths keep each struct exactly 2, 4 or 8 bytes,
        /// with no padding.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_U16
        {
            [MarshalAs( UnmanagedType.U2 )]
            public ushort value;
        }

        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_U32
        {
            [MarshalAs( UnmanagedType.U4 )]
            public uint value;
        }

        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_U64
        {
            [MarshalAs( UnmanagedType.U8 )]
            public ulong value;
        }

        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_S16
        {
            [MarshalAs( UnmanagedType.U2 )]
            public short value;
        }

        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_S32
        {
            [MarshalAs( UnmanagedType.U4 )]
            public int value;
        }

        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        struct Struct_S64
        {
            [MarshalAs( UnmanagedType.U8 )]
            public long value;
        }

        /// <summary>
        /// Marshals t into unmanaged memory and copies its Marshal.SizeOf(T) bytes into bin at pos,
        /// in the machine's native byte order. It then advances pos, so consecutive calls pack
        /// values back to back: pos = 3 followed by FromU32 fills bin[3..6] and leaves pos = 7.
        /// Marshal.Copy throws if bin has no room.
        /// </summary>
        public static void _ToBin<T>( T t, ref byte[] bin, ref int pos ) where T : struct
        {
            int tlen = Marshal.SizeOf( typeof( T ) );
            IntPtr pmem = Marshal.AllocHGlobal( tlen );
            Marshal.StructureToPtr( t, pmem, false );
            Marshal.Copy( pmem, bin, pos, tlen );
            pos += tlen;
            Marshal.FreeHGlobal( pmem );
        }

        public static void FromU16( UInt16 val, ref byte[] bin, ref int pos )
        {
            Struct_U16 tmp;
            tmp.value = val;
            _ToBin<Struct_U16>( tmp, ref bin, ref pos );
        }

        public static void FromU32( UInt32 val, ref byte[] bin, ref int pos )
        {
            Struct_U32 tmp;
            tmp.value = val;
            _ToBin<Struct_U32>( tmp, ref bin, ref pos );
        }

        public static void FromU64( UInt64 val, ref byte[] bin, ref int pos )
        {
            Struct_U64 tmp;
            tmp.value = val;
            _ToBin<Struct_U64>( tmp, ref bin, ref pos );
        }
    };
}
