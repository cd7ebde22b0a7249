namespace Analist
{
    /// <summary>
    /// A vertex of an AnPoligono: a point, nothing more.
    /// </summary>
    class AnVertex : AnPoint
    {
    }
}
