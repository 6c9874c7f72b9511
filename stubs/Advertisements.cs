// Stand-in for UnityEngine.Advertisements: the game imports the namespace and calls nothing; no ads are shown.
namespace UnityEngine.Advertisements
{
    public static class Advertisement { }
}
