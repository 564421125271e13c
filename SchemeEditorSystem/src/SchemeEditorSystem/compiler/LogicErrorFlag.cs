/*
 * Logic-structure errors as distinct bit flags that combine in one value.
 */
using System;

namespace SchemeEditorSystem.compiler
{
    /// <summary>
    /// Флаги, описывающие ошибку в логической структуре.
    /// </summary>
    [Flags]
    [Serializable]
    public enum LogicErrorFlag
    {
        /// <summary>
        /// Zero, so CORRECT holds only when no error bit is set.
        /// </summary>
        CORRECT = 0,
        NO_CONNECTION = 1,
        NO_INPUT = 2,
        NO_OUTPUT = 4,
        NO_IN_OUT = 8,
        LOTS_OF_INPUTS = 16,
        POINT_IS_NOT_CONNECTED = 32,
        PIN_IS_NOT_CONNECTED = 64,
        PIN_INTO_PIN = 128,
    }
}
