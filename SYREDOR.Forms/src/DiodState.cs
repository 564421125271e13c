/*
 * Names the diode indicator states; ORANGE is numbered 4, after NOT_SET.
 */
namespace SYREDOR.Forms
{
    public enum DiodState
    {
        GREEN = 0,
        RED = 1,
        OFF = 2,
        NOT_SET = 3,
        ORANGE = 4
    }
}
