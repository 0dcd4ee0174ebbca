// Stands in for the devDept Eyeshot serialization options named by the program's file writers.
namespace devDept.Serialization
{
    public enum contentType
    {
        GeometryAndTessellation = 1,
        ThreeDFaces = 3
    }

    public enum serializationType
    {
        Binary,
        Compressed
    }
}
