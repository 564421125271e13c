namespace SYREDOR.Kl.Structures
{
    /// <summary>
    /// ОЗУ ввода-вывода МЛК 2.х: та же область 0x0800 (16 слов); раскладка слов в файлах не названа
    /// </summary>
    public class UIORamV2_0 : UIORam
    {
    }
}
