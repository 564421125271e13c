using SYREDOR.Framework.Configuration;

namespace SYREDOR.Framework
{
    /// <summary>
    /// Файл настроек программы (UniconSettings.ini), читается и пишется XmlSerializer'ом
    /// </summary>
    public class UniconSettings
    {
        public ProgramSettings Settings { get; set; } = new ProgramSettings();
    }
}
