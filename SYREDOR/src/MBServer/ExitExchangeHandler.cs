namespace SYREDOR.MBServer
{
    public delegate void ExitHandler(object sender);
}
