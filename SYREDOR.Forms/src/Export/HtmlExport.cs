/*
 * Turns data into files by running XSLT stylesheets over XML and writing the result with code page
 * 1251. The dialog-driven entry points work the same way. They may first show a form that picks
 * one stylesheet string. They then show the shared save dialog and branch on the chosen extension:
 * ExportXml serializes the object as it is, and ExportHtml serializes it and then transforms it.
 * The other overloads build the source XML themselves, from a DataTable's WriteXml output, from an
 * XML string with a stylesheet generated from its first record, or from journal rows followed by
 * device information elements. All members are static, so the save dialog and the reader and
 * stream fields are shared by every call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace SYREDOR.Forms.Export
{
    public static class HtmlExport
    {
        #region [Поля]
        /// <summary>
        /// Used only by the DataTable overload of Export, whose finally block closes each of these
        /// that is not null.
        /// </summary>
        private static MemoryStream _stream;
        private static XmlReader _reader;
        private static XmlTextReader _xmlTextReader;
        private static StringReader _stringReader;
        private static XmlTextWriter _xmlTextWriter;

        /// <summary>
        /// One dialog instance serves every dialog-driven export. Each entry point assigns FileName
        /// before ShowDialog, and the success message reads the path the user chose back from
        /// FileName.
        /// </summary>
        public static SaveFileDialog _saveDialog = new SaveFileDialog()
        {
            Filter = "(*.html)|*.html|(*.xml)|*.xml"
        };
        #endregion [Поля]

        /// <summary>
        /// WriteXml writes the table into a memory stream, and the stylesheet text in shema turns
        /// that XML into fileName. Any failure comes out as a plain Exception that carries only the
        /// original message.
        /// </summary>
        public static void Export(DataTable dataTable, string fileName, string shema)
        {
            try
            {
                // 1000 is only the starting capacity; the stream grows as WriteXml writes.
                _stream = new MemoryStream(1000);
                dataTable.WriteXml(_stream);
                // WriteXml leaves the position at the end of the stream, so without this rewind
                // the reader would find no content.
                _stream.Seek(0, SeekOrigin.Begin);
                _reader = XmlReader.Create(_stream);

                XslCompiledTransform proc = new XslCompiledTransform();
                _stringReader = new StringReader(shema);
                _xmlTextReader = new XmlTextReader(_stringReader);
                proc.Load(_xmlTextReader);
                // Creates or overwrites fileName and encodes the transform output with code page
                // 1251.
                _xmlTextWriter = new XmlTextWriter(fileName, Encoding.GetEncoding(1251));
                proc.Transform(_reader, _xmlTextWriter);
            }
            catch (Exception e)
            {
                // Only the message is passed on; the original exception type and stack trace are
                // not kept.
                throw new Exception(e.Message);
            }
            finally
            {
                // The writer is closed first, which flushes the transformed output to the file
                // before the readers and the stream are released.
                _xmlTextWriter?.Close();
                _stringReader?.Close();
                _xmlTextReader?.Close();
                _reader?.Close();
                _stream?.Close();
            }
        }

        /// <summary>
        /// Generates a stylesheet from the XML itself. Column headings and cell selectors come from
        /// the child elements of the root's first child, so every record is shown with the first
        /// record's fields. For example, a root "Rows" whose first child "Row" holds
        /// "A_x0028_1_x0029_" gives the heading "A(1)" and a cell that selects "A_x0028_1_x0029_".
        /// </summary>
        public static void Export(string fileName, string header, string xml)
        {
            try
            {
                // This parse only reads element names; the transform parses the same string again
                // below.
                using (XmlReader reader = new XmlTextReader(new StringReader(xml)))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(reader);
                    XmlElement list = document.DocumentElement;
                    // If the root exists but has no children, list.FirstChild is null, and the
                    // loop below throws into the catch, which rethrows only the message.
                    if (list == null) throw new Exception("Invalid xml document!");
                    StringBuilder template = new StringBuilder();
                    // The stylesheet declares WINDOWS-1251, the same code page the output writer
                    // uses.
                    template.AppendLine(@"<?xml version=""1.0"" encoding=""WINDOWS-1251""?>");
                    template.AppendLine(@"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">");
                    template.AppendLine(@"<xsl:template match=""/"">");
                    //тег начала html
                    template.AppendLine("<html>\n<body>");
                    //заголовок
                    template.AppendLine("<h3>" + header + "</h3>");
                    //абзац
                    template.AppendLine("<p></p>");
                    //начало таблицы
                    template.AppendLine("<table border=\"1\">");
                    //создаём шапку таблицы
                    template.AppendLine("<tr bgcolor=\"#c1ced5\">");
                    //создаём ячейки в шапке таблицы
                    foreach (XmlNode child in list.FirstChild.ChildNodes)
                    {
                        // Headings show decoded names, so a column stored as "Name_x0020_1" is
                        // shown as "Name 1".
                        string name = ReplaceSpecialSymbols(child.Name);
                        template.AppendLine("<th>" + name + "</th>");
                    }
                    template.AppendLine("</tr>");
                    // The path is relative to the "/" node matched above. A root "Rows" with first
                    // child "Row" gives "Rows/Row", which iterates every root child named Row;
                    // children with other names are skipped.
                    template.AppendLine(@"<xsl:for-each select=""" + list.Name + "/" + list.FirstChild.Name + @""">");
                    template.AppendLine("<tr align=\"center\">");
                    foreach (XmlNode child in list.FirstChild.ChildNodes)
                    {
                        // Cells select by the encoded name, because that is the element name
                        // actually present in the data.
                        template.AppendLine(@"<td><xsl:value-of select=""" + child.Name + @"""/></td>");
                    }
                    template.AppendLine("</tr>");
                    template.AppendLine(@"</xsl:for-each>");
                    template.AppendLine("</table>");
                    template.AppendLine("</body>\n</html>");
                    template.AppendLine(@"</xsl:template>");
                    template.AppendLine(@"</xsl:stylesheet>");

                    string output = template.ToString();
                    // A fresh reader is needed because the first one has already been consumed by
                    // document.Load.
                    using (XmlReader reader1 = XmlReader.Create(new StringReader(xml)))
                    {
                        XslCompiledTransform proc = new XslCompiledTransform();
                        proc.Load(new XmlTextReader(new StringReader(output)));
                        using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.GetEncoding(1251)))
                        {
                            proc.Transform(reader1, writer);
                        }
                    }
                }
            }
            catch (Exception e)
		    {
                // As in the DataTable overload, the caller receives only the message text.
                throw new Exception(e.Message);
            }
		}

        /// <summary>
        /// Заменяет в строке XML символы вида _x0028_ на соответствующие им обычные символы
        /// </summary>
        /// <param name="input">исходная строка</param>
        private static string ReplaceSpecialSymbols(string input)
        {
            return XmlConvert.DecodeName(input);
        }

        /// <summary>
        /// Lets the user choose between mainShema and reserveShema, then saves config as XML or
        /// HTML. It returns a success text containing the path, an empty string on cancel or on an
        /// unrecognised extension, or "Ошибка сохранения" after showing an error box that includes
        /// the exception message.
        /// </summary>
        public static string Export(string mainShema, string reserveShema, object config, string deviceType, string version)
        {
            try
            {
                ExportSelectForm selectForm = new ExportSelectForm();
                // If the form returns OK with a group that matches neither case, schema stays
                // empty. An HTML save then fails while loading the stylesheet; an XML save does
                // not use schema at all.
                string schema = string.Empty;

                // The suggested name combines device type and version; deviceType "A" and version
                // "1" give "Уставки A версия 1".
                _saveDialog.FileName = string.Format("Уставки {0} версия {1}", deviceType, version);
                DialogResult selectResult = selectForm.ShowDialog();
                if (selectResult == DialogResult.OK)
                {
                    switch (selectForm.Group)
                    {
                        case ExportGroup.MAIN:
                            schema = mainShema;
                            break;
                        case ExportGroup.MAIN_RESERVE:
                            schema = reserveShema;
                            break;
                    }
                }
                else
                {
                    // Cancelling the selection form returns before the save dialog is shown.
                    return String.Empty;
                }

                bool result = false;
                if (_saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // GetExtension keeps the leading dot. The comparisons ignore case, so ".HTML"
                    // also matches. Any other extension leaves result false and yields an empty
                    // string.
                    string extension = Path.GetExtension(_saveDialog.FileName);

                    if (string.Compare(extension, ".xml", true) == 0)
                    {
                        // ExportXml catches its own errors and returns false, so a failed XML save
                        // also yields an empty string rather than the error box.
                        result = ExportXml(_saveDialog.FileName, config);
                    }
                    if (string.Compare(extension, ".html", true) == 0)
                    {
                        
                        // ExportHtml does not catch anything, so its exceptions reach the catch
                        // below and the error box.
                        result = ExportHtml(_saveDialog.FileName, schema, config);
                    }
                }

                if (result)
                {
                    return string.Format("Файл {0} успешно сохранён", _saveDialog.FileName);
                }
                return String.Empty;
            }
            catch (Exception e)
            {
                // The box shows the exception text after the fixed prefix; the returned string has
                // no detail.
                MessageBox.Show("Ошибка сохранения. " + e.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "Ошибка сохранения";
            }
        }

        /// <summary>
        /// Экспорт для устройств с группами уставок
        /// </summary>
        public static string ExportGroupMain(string group1, string group2, string group3, string group4, 
            string group5, string group6, object device, string deviceType, string version)
        {
            // Same flow as the two-stylesheet Export, except that ExportGroupForm chooses among
            // six stylesheets and the error box omits the exception text.
            try
            {
                ExportGroupForm selectForm = new ExportGroupForm();
                string schema = string.Empty;

                _saveDialog.FileName = string.Format("Уставки {0} версия {1}", deviceType, version);
                DialogResult selectResult = selectForm.ShowDialog();
                if (selectResult == DialogResult.OK)
                {
                    // A SelectedGroup outside GROUP1 to GROUP6 leaves schema empty, with the same
                    // HTML-only consequence as in Export.
                    switch (selectForm.SelectedGroup)
                    {
                        case ExportStruct.GROUP1:
                            schema = group1;
                            break;
                        case ExportStruct.GROUP2:
                            schema = group2;
                            break;
                        case ExportStruct.GROUP3:
                            schema = group3;
                            break;
                        case ExportStruct.GROUP4:
                            schema = group4;
                            break;
                        case ExportStruct.GROUP5:
                            schema = group5;
                            break;
                        case ExportStruct.GROUP6:
                            schema = group6;
                            break;
                    }
                }
                else
                {
                    return String.Empty;
                }

                bool result = false;
                if (_saveDialog.ShowDialog() == DialogResult.OK)
                {
                    string extension = Path.GetExtension(_saveDialog.FileName);

                    if (string.Compare(extension, ".xml", true) == 0)
                    {
                        // The XML branch serializes device directly and ignores the chosen group's
                        // stylesheet.
                        result = ExportXml(_saveDialog.FileName, device);
                    }
                    if (string.Compare(extension, ".html", true) == 0)
                    {

                        result = ExportHtml(_saveDialog.FileName, schema, device);
                    }
                }

                if (result)
                {
                    return string.Format("Файл {0} успешно сохранён", _saveDialog.FileName);
                }
                return String.Empty;
            }
            catch (Exception)
            {
                // Unlike Export, the exception itself is neither shown nor logged here.
                MessageBox.Show("Ошибка сохранения", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "Ошибка сохранения";
            }
        }

		public static string ExportGroupMain(string groupSchema, string fileName, object structure)
        {
            // The caller supplies both the stylesheet and the suggested file name, and no
            // selection form is shown. Extensions are compared with OrdinalIgnoreCase, and the
            // exception text goes only to debug output.
            try
            {
                bool result = false;
                _saveDialog.FileName = fileName;
                if (_saveDialog.ShowDialog() == DialogResult.OK)
                {
                    string extension = Path.GetExtension(_saveDialog.FileName);

                    if (string.Compare(extension, ".xml", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = ExportXml(_saveDialog.FileName, structure);
                    }
                    if (string.Compare(extension, ".html", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = ExportHtml(_saveDialog.FileName, groupSchema, structure);
                    }
                }
                if (result)
                {
                    return string.Format("Файл {0} успешно сохранён", _saveDialog.FileName);
                }
                return String.Empty;
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка сохранения", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Debug.WriteLine(e.Message);
                return "Ошибка сохранения";
            }
        }

        public static string ExportHtml(string mainShema, object device, string deviceType, string version)
        {
            // Uses a single stylesheet with the same default name as Export; despite the method
            // name, an .xml choice still saves plain serialized XML.
            try
            {
                _saveDialog.FileName = string.Format("Уставки {0} версия {1}", deviceType, version);
                bool result = false;
                if (_saveDialog.ShowDialog() == DialogResult.OK)
                {
                    string extension = Path.GetExtension(_saveDialog.FileName);

                    if (string.Compare(extension, ".xml", true) == 0)
                    {
                        result = ExportXml(_saveDialog.FileName, device);
                    }
                    if (string.Compare(extension, ".html", true) == 0)
                    {
                        result = ExportHtml(_saveDialog.FileName, mainShema, device);
                    }
                }

                if (result)
                {
                    return string.Format("Файл {0} успешно сохранён", _saveDialog.FileName);
                }
                return String.Empty;
            }
            catch (Exception)
            {
                MessageBox.Show("Ошибка сохранения", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "Ошибка сохранения";
            }
        }

        /// <summary>
        /// Экспортирует данные текущей структуры в файл html по указанному пути
        /// </summary>
        /// <param name="fileName">Путь куда сохранится файл</param>
        /// <param name="shema">Xsh шаблон</param>
        /// <param name="device">Структура</param>
        public static bool ExportHtml(string fileName, string shema, object device)
        {
            // The object is serialized into an in-memory XmlDocument through the navigator's
            // AppendChild writer. Closing that writer at the end of the using block completes the
            // appended content, so the transform has to come after the block.
            XmlDocument resultDocument = new XmlDocument();
            XPathNavigator resultNav = resultDocument.CreateNavigator();
            using (XmlWriter resultWriter = resultNav.AppendChild())
            {
                // The serializer is built from the runtime type, so a derived object is serialized
                // with its own public members.
                XmlSerializer ser = new XmlSerializer(device.GetType());
                ser.Serialize(resultWriter, device);
            }

            XslCompiledTransform proc = new XslCompiledTransform();
            // XsltSettings(true, true) enables the document() function and embedded script blocks
            // in the stylesheet. XmlUrlResolver resolves any external resources the stylesheet
            // refers to.
            proc.Load(new XmlTextReader(new StringReader(shema)), new XsltSettings(true, true), new XmlUrlResolver());
            using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.GetEncoding(1251)))
            {
                proc.Transform(resultDocument, writer);
            }
            // Returns true whenever it returns; every failure leaves as an exception.
            return true;
        }

        /// <summary>
        /// Экспортирует данные текущей структуры в файл Xml по указанному пути
        /// </summary>
        /// <param name="fileName">Путь куда сохранится файл</param>
        /// <param name="device">Структура</param>
        public static bool ExportXml(string fileName, object device)
        {
            try
            {
                // Serializes the object the same way as ExportHtml, then saves the document
                // unchanged to fileName.
                XmlDocument resultDocument = new XmlDocument();
                XPathNavigator resultNav = resultDocument.CreateNavigator();
                using (XmlWriter resultWriter = resultNav.AppendChild())
                {
                    XmlSerializer ser = new XmlSerializer(device.GetType());
                    ser.Serialize(resultWriter, device);
                }
                resultDocument.Save(fileName);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                Debug.Write(ex.Message);
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Экспортирует DataTable журнала в html
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="fileName"></param>
        /// <param name="shema"></param>
        public static void ExportJournal(DataTable dataTable, string fileName, string shema, string DevicePlant)
        {
            // Builds the journal XML by hand: a root JOURNAL_TABLE holds one ЗАПИСЬ_ЖУРНАЛА
            // element per row, with one child per column named by its Caption, followed by a
            // deviceInfo block. The stylesheet in shema then transforms it into fileName.
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement rootElem = doc.CreateElement("JOURNAL_TABLE");

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    XmlElement Zapis = doc.CreateElement("ЗАПИСЬ_ЖУРНАЛА");

                    for (int k = 0; k < dataTable.Columns.Count; k++)
                    {
                        // CreateElement throws for a Caption that is not a valid XML name, such as
                        // one with a space, so every column caption must be usable as an element
                        // name.
                        XmlElement elem = doc.CreateElement(dataTable.Columns[k].Caption);
                        // Each cell becomes text through ToString, and a DBNull cell gives an
                        // empty string.
                        XmlText text = doc.CreateTextNode(dataTable.Rows[i].ItemArray[k].ToString());
                        elem.AppendChild(text);
                        Zapis.AppendChild(elem);
                    }
                    rootElem.AppendChild(Zapis);
                }

                // deviceInfo is appended after all records, so it is the last child of the root;
                // stylesheets locate it and devicePlant by these element names.
                XmlElement deviceInfo = doc.CreateElement("deviceInfo");

                var devicePlant = doc.CreateElement("devicePlant");
                XmlText xmlText3 = doc.CreateTextNode(DevicePlant);
                devicePlant.AppendChild(xmlText3);
                deviceInfo.AppendChild(devicePlant);

                rootElem.AppendChild(deviceInfo);
                doc.AppendChild(rootElem);

                // The output file is created before the stylesheet is loaded, so a stylesheet that
                // fails to load still leaves fileName created or truncated.
                using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.GetEncoding(1251)))
                {
                    XslCompiledTransform proc = new XslCompiledTransform();
                    proc.Load(new XmlTextReader(new StringReader(shema)), new XsltSettings(true, true), new XmlUrlResolver());
                    proc.Transform(doc, writer);
                }
            }
            catch (Exception e)
            {
                // Rethrown with only the message, as in the other exporting overloads.
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// Экспортирует DataTable журнала в html
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="fileName"></param>
        /// <param name="shema"></param>
        public static void ExportJournal(DataTable dataTable, string fileName, string shema, string DeviceVersion, string DeviceType, string DeviceNumber, string DevicePlant)
        {
            // Same record layout as the shorter ExportJournal, but deviceInfo carries
            // deviceVersion, deviceType, deviceNumber and devicePlant.
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement rootElem = doc.CreateElement("JOURNAL_TABLE");

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    XmlElement Zapis = doc.CreateElement("ЗАПИСЬ_ЖУРНАЛА");

                    for (int k = 0; k < dataTable.Columns.Count; k++)
                    {
                        XmlElement elem = doc.CreateElement(dataTable.Columns[k].Caption);
                        XmlText text = doc.CreateTextNode(dataTable.Rows[i].ItemArray[k].ToString());
                        elem.AppendChild(text);
                        Zapis.AppendChild(elem);
                    }
                    rootElem.AppendChild(Zapis);
                }

                XmlElement deviceInfo = doc.CreateElement("deviceInfo");
                XmlElement deviceVersion = doc.CreateElement("deviceVersion");
                XmlElement deviceType = doc.CreateElement("deviceType");
                XmlElement deviceNumber = doc.CreateElement("deviceNumber");
                var devicePlant = doc.CreateElement("devicePlant");
                XmlText xmlText = doc.CreateTextNode(DeviceVersion);
                XmlText xmlText2 = doc.CreateTextNode(DeviceType);
                // DeviceNumber is already a string, so Convert.ToString returns it unchanged.
                XmlText xmlText3 = doc.CreateTextNode(System.Convert.ToString(DeviceNumber));
                XmlText xmlText5 = doc.CreateTextNode(DevicePlant);
                deviceVersion.AppendChild(xmlText);
                deviceType.AppendChild(xmlText2);
                deviceNumber.AppendChild(xmlText3);
                devicePlant.AppendChild(xmlText5);
                // The append order fixes the child order inside deviceInfo: version, type, number,
                // then plant.
                deviceInfo.AppendChild(deviceVersion);
                deviceInfo.AppendChild(deviceType);
                deviceInfo.AppendChild(deviceNumber);
                deviceInfo.AppendChild(devicePlant);
     
                rootElem.AppendChild(deviceInfo);
                doc.AppendChild(rootElem);

                using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.GetEncoding(1251)))
                {
                    XslCompiledTransform proc = new XslCompiledTransform();
                    proc.Load(new XmlTextReader(new StringReader(shema)), new XsltSettings(true, true), new XmlUrlResolver());
                    proc.Transform(doc, writer);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
}
