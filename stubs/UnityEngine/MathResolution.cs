// Stand-in for Unity's Resolution struct.
using System;

namespace UnityEngine
{
    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public Resolution(int width, int height, int refreshRate) { this.width = width; this.height = height; this.refreshRate = refreshRate; }

        public bool Equals(Resolution o) => width == o.width && height == o.height && refreshRate == o.refreshRate;
        public override bool Equals(object o) => o is Resolution r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(width, height, refreshRate);
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
}
