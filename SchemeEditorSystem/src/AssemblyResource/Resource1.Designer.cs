namespace AssemblyResource
{
    /// <summary>
    /// Strongly typed access to the editor's toolbar images (Resource1.resx).
    /// </summary>
    internal class Resource1
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resource1()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("AssemblyResource.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap zoomin => (global::System.Drawing.Bitmap)ResourceManager.GetObject("zoomin");

        internal static global::System.Drawing.Bitmap zoomout => (global::System.Drawing.Bitmap)ResourceManager.GetObject("zoomout");

        internal static global::System.Drawing.Bitmap Wire => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Wire");

        internal static global::System.Drawing.Bitmap delete => (global::System.Drawing.Bitmap)ResourceManager.GetObject("delete");
    }
}
