// Stand-in for the CM2 tetrahedral mesher of the CM2 mesher interop, which can't be had here.
// TetraSettings only holds one; nothing calls it.
namespace CM2Interop
{
    public class CM2TetMeshCLI
    {
    }
}
