// Stands in for the devDept Eyeshot serialization options named by the program's file writers.
namespace devDept.Serialization
{
    public enum contentType
    {
        Geometry,
        GeometryAndTessellation,
        Tessellation,
        ThreeDFaces
    }

    public enum serializationType
    {
        Binary,
        Compressed
    }
}
