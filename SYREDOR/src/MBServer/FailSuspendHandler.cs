namespace SYREDOR.MBServer
{
    public delegate void SuspendHandler(object sender, bool bSuspend);
}
