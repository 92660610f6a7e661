/*
 * Enumerates five model shapes: none, straight, corner, cross, T-split.
 */
namespace _GARTADOR.Scripts.RootNetworks
{
    public enum ModelType
    {
        None,
        Straight,
        Corner,
        Cross,
        TSplit
    }
}
