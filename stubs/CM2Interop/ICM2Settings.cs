// Stand-in for ICM2Settings of the CM2 mesher interop, which can't be had here: the mark of a mesher step's settings.
namespace CM2Interop
{
    public interface ICM2Settings
    {
    }
}
