/*
 * Turns the selected tree node's text and full path into a name, paths, a file size and a catalog
 * flag. Node texts are ';'-separated fields, and a leading '[' marks a catalog. For a file, the
 * third field is read as its size. Callers set Node and then call GetAllData, which fills the
 * privately set properties; if parsing throws, it clears Node and sets IsCatalog to null.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace SYREDOR.Forms.FileSharing
{
    public class SelectedNodeData
    {
        /// <summary>
        /// Выделенный узел дерева
        /// </summary>
        public TreeNode Node { get; set; }
        /// <summary>
        /// Текст выделенного узла
        /// </summary>
        public string SelectedText { get; private set; }
        /// <summary>
        /// Имя узла
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Путь
        /// </summary>
        public string CatalogPath { get; private set; }
        /// <summary>
        /// Путь файла
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// Размер файла
        /// </summary>
        public int FileSize { get; private set; }
        /// <summary>
        /// Путь
        /// </summary>
        public string Path { get; private set; }
        /// <summary>
        /// Каталог?
        /// </summary>
        public bool? IsCatalog { get; private set; }
        /// <summary>
        /// Путь со всеми ФС
        /// </summary>
        public string PathWithRoot { get; private set; }

        /// <summary>
        /// Получение всех данных
        /// </summary>
        public void GetAllData()
        {
            try
            {
                SelectedText = this.Node.Text;
                // Name keeps everything before the first ';', brackets included, so "[docs];x"
                // gives "[docs]".
                Name = new string(this.Node.Text.TakeWhile(chr => chr != ';').ToArray());
                // Splitting on '\\' only works when the tree's path separator is a backslash.
                string[] nodes = this.Node.FullPath.Split('\\');
                // Both paths are built with +=, so without this reset a second call would append
                // to the paths from the previous call.
                FilePath = this.CatalogPath = string.Empty;
                if(this.Node.Text.StartsWith("["))
                {
                    IsCatalog = true;
                    foreach (string node in nodes)
                    {
                        // Each segment adds its first ';' field with the brackets stripped, so
                        // "[docs];x" adds "\docs". A segment whose first field is empty or only
                        // brackets throws here.
                        this.CatalogPath += "\\" + node.Split(';')[0].Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    this.FilePath = string.Empty;
                    // Removes the leading backslash. For a catalog, Path equals CatalogPath and
                    // FilePath stays empty.
                    this.CatalogPath = this.Path =
                        new string(this.CatalogPath.Skip(1).ToArray());
                }
                else
                {
                    // The next statement rounds the size up to whole multiples of 1024: 1500 gives
                    // ceil(1.46) = 2, so 2048. A size of 0 stays 0.
                    IsCatalog = false;
                    // размер файла => размер кластера
                    this.FileSize = (int)Math.Ceiling(double.Parse(nodes[nodes.Length - 1].Split(';')[2]) / 1024) * 1024;
                    foreach (string node in nodes)
                    {
                        this.FilePath += "\\" + node.Split(';')[0].Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    string[] catalogNodes = this.FilePath.Split('\\');
                    // Drops the file name. "\root\docs\a.txt" splits to ["", "root", "docs",
                    // "a.txt"], and the join gives "\root\docs", which becomes "root\docs" after
                    // Skip(1).
                    catalogNodes = catalogNodes.Take(catalogNodes.Length - 1).ToArray();
                    this.CatalogPath = new string(string.Join("\\", catalogNodes).Skip(1).ToArray());
                    this.FilePath = this.Path = new string(this.FilePath.Skip(1).ToArray());
                }
                // Path with the "0:" prefix, e.g. "0:root\docs\a.txt".
                this.PathWithRoot = "0:" + this.Path;
            }
            catch
            {
                // Any failure, such as a null Node, a missing ';' field or a size that does not
                // parse, lands here. A null IsCatalog marks the failure. Properties that were
                // already set keep their values.
                this.Node = null;
                IsCatalog = null;
            }
        }
    }
}
