// Stand-in for Rain World's RWCustom.Custom: the math helpers the mod calls. Angles are in degrees, clockwise from up.
using System;
using UnityEngine;

namespace RWCustom
{
    public static class Custom
    {
        public static Color hexToColor(string hex) => new(Convert.ToByte(hex.Substring(0, 2), 16) / 255f, Convert.ToByte(hex.Substring(2, 2), 16) / 255f, Convert.ToByte(hex.Substring(4, 2), 16) / 255f);
        public static Vector2 DegToVec(float ang) => new((float)Math.Sin(ang * Math.PI / 180), (float)Math.Cos(ang * Math.PI / 180));
        public static float VecToDeg(Vector2 v) => (float)(Math.Atan2(v.x, v.y) * 180 / Math.PI);
        public static float AimFromOneVectorToAnother(Vector2 p1, Vector2 p2) => VecToDeg(p2 - p1);
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;
        public static bool DistLess(Vector2 a, Vector2 b, float dist) => Vector2.Distance(a, b) < dist;
        public static Vector2 rotateVectorDeg(Vector2 vec, float degAng) => DegToVec(VecToDeg(vec) + degAng) * vec.magnitude;
    }
}
