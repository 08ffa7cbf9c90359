// Stands in for SQLite4Unity3d, the Unity copy of sqlite-net. The game's models and DbHelper use the
// served package sqlite-net-pcl itself (namespace SQLite, imported by the game's project file); this file
// only makes the `using SQLite4Unity3d;` lines resolve.
namespace SQLite4Unity3d
{
    internal static class NamespaceMarker
    {
    }
}
