namespace SYREDOR.Framework.Image
{
    /// <summary>
    /// Holds the namespace in the assembly: SYREDOR.MR301's MPZ02.cs imports SYREDOR.Framework.Image, but none of its
    /// contents are in the tree.
    /// </summary>
    internal static class ImageNamespace
    {
    }
}
