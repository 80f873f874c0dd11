// Stand-in for devDept.Eyeshot.Entities.IndexTriangle of the Eyeshot CAD library, which can't be had here.
// Only the members that CM2Util calls.
namespace devDept.Eyeshot.Entities
{
    public class IndexTriangle
    {
        public int V1;
        public int V2;
        public int V3;

        public IndexTriangle(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }
    }
}
