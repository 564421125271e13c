namespace SYREDOR.Framework.Image
{
    /// <summary>
    /// Holds the namespace in the assembly: the first commit imports SYREDOR.Framework.Image (SYREDOR.MR301's
    /// MPZ02.cs) but none of its contents are in the tree.
    /// </summary>
    internal static class ImageNamespace
    {
    }
}
