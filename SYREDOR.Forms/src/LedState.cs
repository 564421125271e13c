/*
 * Names three LED states, numbered 0 to 2 in order.
 */
namespace SYREDOR.Forms
{
    public enum LedState
    {
        Signaled = 0,
        NoSignaled,
        Off
    }
}
