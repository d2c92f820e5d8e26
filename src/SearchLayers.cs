/*
 * Enumerates search layers with explicit values running from 1 to 5.
 */
namespace norriVel
{
    public enum SearchLayers : int
    {
        Objects = 1,
        HiddenObjects = 2,
        SearchArea = 3,
        Template = 4,
        CurrentObject = 5,
    }
}
