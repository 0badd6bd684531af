// Replacement for PCLStorage's CreationCollisionOption (the package is not served here).
namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        OpenIfExists,
        ReplaceExisting
    }
}
