/*
 * Holds a mutable map coordinate as two ushort values, converting to and from System.Drawing.Point
 * and to and from JSON text; equality compares both coordinates.
 */
using Newtonsoft.Json;

namespace Common.Structs
{
    public class MirPoint
    {
        public static readonly MirPoint Empty = new MirPoint();

        public ushort X { get; set; }
        public ushort Y { get; set; }

        public MirPoint()
        {
        }

        /// <summary>
        /// Negative values wrap, so x = -1 is stored as 65535.
        /// </summary>
        public MirPoint(short x, short y)
        {
            X = (ushort)x;
            Y = (ushort)y;
        }

        /// <summary>
        /// Values outside 0..65535 wrap, so 70000 is stored as 4464.
        /// </summary>
        public MirPoint(int x, int y)
        {
            X = (ushort)x;
            Y = (ushort)y;
        }

        public MirPoint(ushort x, ushort y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"{X}, {Y}";
        }

        public static implicit operator System.Drawing.Point(MirPoint point)
        {
            // A null point becomes Point.Empty instead of throwing.
            return point == null ? System.Drawing.Point.Empty : new System.Drawing.Point(point.X, point.Y);
        }

        public static implicit operator MirPoint(System.Drawing.Point point)
        {
            return new MirPoint((short)point.X, (short)point.Y);
        }
        
        /// <summary>
        /// Ignored by JSON so that serializing this object does not call this getter again and
        /// recurse.
        /// </summary>
        [JsonIgnore]
        public string Serialized
        {
            get { return JsonConvert.SerializeObject(this); }
            set
            {
                // Null or empty text leaves the current coordinates unchanged.
                if (string.IsNullOrEmpty(value)) return;

                var mirPoint = JsonConvert.DeserializeObject<MirPoint>(value);
                X = mirPoint.X;
                Y = mirPoint.Y;
            }
        }

        public override bool Equals(object? obj)
        {
            var item = obj as MirPoint;

            if (item == null)
                return false;

            return X == item.X && Y == item.Y;
        }

        public override int GetHashCode()
        {
            // Swapped coordinates collide, as (3, 5) and (5, 3) hash alike, but Equals still tells
            // them apart.
            return X.GetHashCode() ^ Y.GetHashCode();
        }
    }
}
