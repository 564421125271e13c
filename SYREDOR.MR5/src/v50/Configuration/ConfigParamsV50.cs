using System.Collections.Generic;

namespace SYREDOR.MR5.v50.Configuration
{
    /// <summary>
    /// Display texts for the version 50 settings.
    /// </summary>
    public static class ConfigParamsV50
    {
        public static List<string> Lzsh => new List<string> { "Выведено", "Схема 1", "Схема 2" };
    }
}
