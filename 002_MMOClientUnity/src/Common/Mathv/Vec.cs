namespace MMO.Common.Mathv
{
    public class Vec3
    {
        public float x;
        public float y;
        public float z;

        public Vec3(float fX, float fY, float fZ)
        {
            x = fX;
            y = fY;
            z = fZ;
        }
    }

    /// <summary>
    /// A class, so item properties hold it by reference and read it back with as.
    /// </summary>
    public class Vec4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vec4(float fX, float fY, float fZ, float fW)
        {
            x = fX;
            y = fY;
            z = fZ;
            w = fW;
        }
    }
}
