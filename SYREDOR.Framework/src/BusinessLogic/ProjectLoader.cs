/*
 * Saves and restores the project tree and the application settings as XML. On save, each tree node
 * becomes a TreeNode element with Text, Tag and Image children and its own children nested below.
 * Page nodes also store their open form's position and size. On load, the elements are turned back
 * into nodes, devices are recreated and wired to TreeManager and DeviceManager, and form geometry
 * is handed to FormManager. Port errors met while recreating devices are gathered in a shared
 * static list and shown together after the load. Settings go to UniconSettings.ini in the startup
 * folder through XmlSerializer.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Forms;
using SYREDOR.Interfaces;
using Unicon.Common.Connection.Exceptions;

namespace SYREDOR.Framework.BusinessLogic
{
    public class ProjectLoader
    {
        #region Private Fields

        /// <summary>
        /// Port error messages from the current LoadProject run, kept without duplicates; it is
        /// cleared at the start of each load.
        /// </summary>
        private static readonly StringCollection _exceptions = new StringCollection();
        /// <summary>
        /// Settings streams are kept in static fields so that Close can close any still open.
        /// </summary>
        private static XmlTextWriter _writer;
        private static StreamReader _reader;
        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// Writes Text, then Tag, then Image, then the child nodes. CreateTreeNode relies on Tag
        /// coming before the children: a page child's geometry is only registered when its parent's
        /// Tag is already a Device.
        /// </summary>
        private static XmlElement CreateXmlTree(XmlDocument doc, TreeNode node, ImageList imageList)
        {
            XmlElement treeNode = doc.CreateElement("TreeNode");
            XmlElement text = doc.CreateElement("Text");
            text.InnerText = node.Text;

            XmlElement image = doc.CreateElement("Image");
            // The image is written itself, not its index, because on load images are appended to a
            // fresh list and get new indexes.
            image.InnerText = ImageHelper.ToString(imageList.Images[node.ImageIndex]);
            XmlElement tag = doc.CreateElement("Tag");
            if (NodeManager.IsProjectNode(node))
            {
                XmlElement projNode = doc.CreateElement("Project");
                projNode.InnerText = node.Tag.ToString();
                tag.AppendChild(projNode);
            }
            if (node.Tag is INodeSerializable)
            {
                tag.AppendChild((node.Tag as INodeSerializable).ToXml(doc));
            }
            if (NodeManager.IsPageNode(node))
            {
                // The owning device, if any, decides which form instance's geometry is saved.
                tag.AppendChild(CreateXmlFromForm(doc, node.Tag as Type, TreeManager.FindDevice(node)));
            }

            treeNode.AppendChild(text);
            treeNode.AppendChild(tag);
            treeNode.AppendChild(image);

            // Marks the selected node so that loading can make it active again.
            if (TreeManager.ActiveNode != null && node == TreeManager.ActiveNode)
            {
                XmlAttribute active = doc.CreateAttribute("IsActive");
                active.Value = "true";
                treeNode.Attributes.Append(active);
            }
            foreach (TreeNode trChild in node.Nodes)
            {
                treeNode.AppendChild(CreateXmlTree(doc, trChild, imageList));
            }
            return treeNode;
        }

        private static XmlElement CreateXmlFromForm(XmlDocument doc, Type formType, Device device)
        {
            XmlElement form = doc.CreateElement("Form");
            XmlAttribute typeAttr = doc.CreateAttribute("Type");
            // The type name written here is resolved back through DllLoader.GetType when the
            // project is loaded.
            typeAttr.InnerText = formType.ToString();

            Form f = device == null
                ? FormManager.GetForm(formType)
                : FormManager.GetForm(device, formType);

            // With no open form, only the Type attribute is written; on load the geometry paths
            // are then missing and no geometry is registered.
            if (f != null)
            {
                XmlElement location = doc.CreateElement("Location");
                XmlElement size = doc.CreateElement("Size");
                XmlElement x = doc.CreateElement("X");
                XmlElement y = doc.CreateElement("Y");
                XmlElement width = doc.CreateElement("Width");
                XmlElement height = doc.CreateElement("Height");

                x.InnerText = f.Location.X.ToString();
                y.InnerText = f.Location.Y.ToString();
                width.InnerText = f.Width.ToString();
                height.InnerText = f.Height.ToString();
                location.AppendChild(x);
                location.AppendChild(y);
                size.AppendChild(width);
                size.AppendChild(height);
                form.AppendChild(location);
                form.AppendChild(size);
            }
            form.Attributes.Append(typeAttr);
            return form;
        }

        #endregion Private Methods

        #region Public Methods

        public static void SaveSettings(Framework frm)
        {
            string path = Application.StartupPath + @"\UniconSettings.ini";
            UniconSettings settings = new UniconSettings();
            settings.Settings.OkExchange = frm.ShowOk;
            settings.Settings.FailExchange = frm.ShowFail;
            settings.Settings.Autosave = frm.Autosave;
            settings.Settings.AutoloadSetpoints = frm.AutoLoadSetpoints;
            settings.Settings.UpdateWeb = frm.UpdateWeb;
            settings.Settings.LastVersion = frm.LastVersionTime;
            settings.Settings.WriteForSignatures = frm.IsEnableSignatures;
            // The settings file is written as indented XML in UTF-16.
            using (_writer = new XmlTextWriter(path, Encoding.Unicode))
            {
                _writer.Formatting = Formatting.Indented;
                var xmlSerializer = new XmlSerializer(typeof(UniconSettings));
                xmlSerializer.Serialize(_writer, settings);
            }
        }

        public static void LoadSettings(Framework frm)
        {
            string path = Application.StartupPath + @"\UniconSettings.ini";
            // With no settings file, the form keeps its current values.
            if (File.Exists(path))
            {
                using (_reader = new StreamReader(path))
                {
                    var xmlSerializer = new XmlSerializer(typeof(UniconSettings));
                    var settings = (UniconSettings)xmlSerializer.Deserialize(_reader);
                    frm.ShowOk = settings.Settings.OkExchange;
                    frm.ShowFail = settings.Settings.FailExchange;
                    frm.Autosave = settings.Settings.Autosave;
                    frm.AutoLoadSetpoints = settings.Settings.AutoloadSetpoints;
                    frm.UpdateWeb = settings.Settings.UpdateWeb;
                    frm.LastVersionTime = settings.Settings.LastVersion;
                    frm.IsEnableSignatures = settings.Settings.WriteForSignatures;
                }
            }
        }
        
        public static void Close()
        {
            _writer?.Close();
            _reader?.Close();
        }

        public static bool SaveProject(string fname, TreeView tree, ImageList images)
        {
            string dirName = Path.GetDirectoryName(fname);
            // A bare file name such as "a.xml" has an empty directory part and is rejected.
            if (string.IsNullOrEmpty(dirName)) return false;
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            // Only the first root node is saved; an empty tree writes nothing and returns false.
            if (tree.Nodes.Count != 0 && tree.Nodes[0] != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateElement("Unicon"));
                XmlElement project = doc.CreateElement("Project");
                doc.DocumentElement.AppendChild(project);
                project.AppendChild(CreateXmlTree(doc, tree.Nodes[0], images));
                XmlAttribute projectVersion = doc.CreateAttribute("Version");
                // The program version stamped here is what LoadProject checks against.
                projectVersion.Value = GetCurrentAssemblyVersion();
                doc.DocumentElement.Attributes.Append(projectVersion);
                doc.Save(fname);

                return true;
            }
            return false;
        }

        public static string GetCurrentAssemblyVersion()
        {
            string path1 = Regex.Replace(Assembly.GetExecutingAssembly().CodeBase, "mscorlib.dll", "System.dll");
            string path = new Uri(path1).LocalPath;
            AssemblyName info = AssemblyName.GetAssemblyName(path);
            return info.Version.ToString(4);
        }

        public static void LoadProject(string fname, TreeView tree, ImageList images)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fname);
            // A file without a Version attribute is treated as version 0.0.1.0.
            string fileVersion = "0.0.1.0";
            if (doc.DocumentElement.Attributes["Version"] != null)
            {
                fileVersion = doc.DocumentElement.Attributes["Version"].Value;
            }

            var currentVersion = GetCurrentAssemblyVersion();
            var cVersion = new Version(currentVersion);
            if (cVersion >= new Version(2, 3) && new Version(fileVersion) < new Version(2, 3))
            {
                MessageBox.Show(
                    @"Версия файла " + fname + @" - " + fileVersion + @", не совпадает с версией программы - " + currentVersion + @". Файл не может быть загружен.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The tree and the error list are only cleared once the version check has passed.
            tree.Nodes.Clear();
            _exceptions.Clear();
            XmlNode root = doc.SelectSingleNode("/Unicon/Project/TreeNode");

            tree.Nodes.Add(CreateTreeNode(root, images));
            tree.ExpandAll();

            // Port errors collected by CreateDevice during this load are shown together in one
            // message box, one per line.
            string excStr = "";
            foreach (string str in _exceptions)
            {
                excStr = excStr + str + "\n";
            }
            if (_exceptions.Count != 0)
            {
                MessageBox.Show(excStr);
            }
            // A freshly loaded tree counts as unchanged.
            TreeManager.IsTreeChanged = false;
        }

        /// <summary>
        /// Chooses the tag by the name of the first child element. "Project" gives the stored
        /// string, "Device" gives a recreated device, and "Form" gives the form Type, or null if it
        /// cannot be resolved. Any other name gives an instance of the named INodeSerializable
        /// type, filled from that element. An empty Tag element leaves the tag null.
        /// </summary>
        private static object CreateTag(XmlElement node)
        {
            object result = null;
            if (node.ChildNodes.Count != 0)
            {
                switch (node.ChildNodes[0].Name)
                {
                    case "Project":
                        result = node.ChildNodes[0].InnerText;
                        break;

                    case "Device":
                        result = CreateDevice(node);
                        break;

                    case "Form":
                        XmlAttribute attr = node.ChildNodes[0].Attributes["Type"];
                        if (attr != null)
                        {
                            result = ResolveType(attr.Value, typeof(Form));
                        }
                        break;

                    default:
                        Type tagType = ResolveType(node.ChildNodes[0].Attributes["Type"].Value, typeof(INodeSerializable));
                        if (tagType != null)
                        {
                            result = Activator.CreateInstance(tagType);
                        }
                        if (result is INodeSerializable)
                        {
                            (result as INodeSerializable).FromXml(node.ChildNodes[0] as XmlElement);
                        }
                        break;
                }
            }
            return result;
        }

        private static Type ResolveType(string typeName, Type baseType)
        {
            Type type = DllLoader.GetType(typeName);
            // A type that is found but does not derive from or implement baseType gives null, the
            // same as an unknown name.
            return type != null && baseType.IsAssignableFrom(type) ? type : null;
        }

        private static Device CreateDevice(XmlElement node)
        {
            string typeName = node.ChildNodes[0].Attributes["Type"].InnerText;
            Type deviceType = ResolveType(typeName, typeof(Device));
            if (deviceType == null)
            {
                // An unknown device type stops the whole load, unlike port errors.
                throw new InvalidDataException("Неизвестный тип устройства: " + typeName);
            }
            Device dev = Activator.CreateInstance(deviceType) as Device;
            try
            {
                // A port error is recorded and the device is still built from whatever FromXml set
                // before it threw.
                dev.FromXml(node.ChildNodes[0] as XmlElement);
            }
            catch (InvalidPortException ipe)
            {
                if (!_exceptions.Contains(ipe.Message))
                {
                    _exceptions.Add(ipe.Message);
                }
            }
            // The device placed in the tree is a second instance built from the first one's MB
            // value, with its identifying properties copied over.
            Device clone = Activator.CreateInstance(dev.GetType(), new object[] {dev.MB}) as Device;
            if (clone != null)
            {
                clone.IsConnect = dev.IsConnect;
                clone.DeviceDlgInfo = dev.DeviceDlgInfo;
                clone.DeviceNumber = dev.DeviceNumber;
                clone.DeviceType = dev.DeviceType;
                clone.DeviceVersion = dev.DeviceVersion;
                clone.DevicePlant = dev.DevicePlant;
                clone.Caption = dev.Caption;
                if (clone is IDeviceVersion)
                {
                    Type[] forms = (clone as IDeviceVersion).Forms;
                }
                // Every recreated device is hooked to connect-state changes, added to
                // TreeManager's device list and hooked to number changes.
                clone.DeviceConnectStateChanged += TreeManager.DeviceConnectStateChanged;
                TreeManager.Device.Add(clone);
                clone.DeviceNumberChanged += DeviceManager.OnDeviceNumberChanged;
                
                if (clone.HaveVersion)
                {
                    // Devices that report a version also get version load callbacks. A connected
                    // device whose version is still empty starts loading it right away.
                    TreeManager.ShowFrom = false;
                    clone._versionOk += TreeManager.OnDeviceVersionLoadOk;
                    clone._versionFail += TreeManager.OnDeviceVersionLoadFail;
                    
                    if (clone.IsConnect && string.IsNullOrEmpty(clone.DeviceVersion))
                        clone.LoadVersion(clone);
                }
            }
            return clone;
        }

        /// <summary>
        /// Rebuilds one node from its TreeNode element, recursing into nested TreeNode elements.
        /// Elements with other names are ignored.
        /// </summary>
        private static TreeNode CreateTreeNode(XmlNode rootNode, ImageList imageList)
        {
            TreeNode treeNode = new TreeNode();
            foreach (XmlElement element in rootNode.ChildNodes)
            {
                switch (element.Name)
                {
                    case "TreeNode":
                        TreeNode createNode = CreateTreeNode(element, imageList);
                        //Вытаскиваем данные об окне если это окно устройства
                        if (NodeManager.IsPageNode(createNode))
                        {
                            XmlNode locX = element.SelectSingleNode("Tag/Form/Location/X");
                            XmlNode locY = element.SelectSingleNode("Tag/Form/Location/Y");
                            XmlNode wid = element.SelectSingleNode("Tag/Form/Size/Width");
                            XmlNode hei = element.SelectSingleNode("Tag/Form/Size/Height");
                            // The geometry is registered only under a device parent and only when
                            // all four values are present; int.Parse expects plain integers as
                            // written by CreateXmlFromForm.
                            if ((treeNode.Tag is Device) && (locX != null) && (locY != null) && (wid != null) && (hei != null))
                            {
                                FormManager.Add(treeNode.Tag as Device, createNode.Tag as Type,
                                    new Point(int.Parse(locX.InnerText), int.Parse(locY.InnerText)),
                                    new Size(int.Parse(wid.InnerText), int.Parse(hei.InnerText)));
                            }
                        }
                        treeNode.Nodes.Add(createNode);
                        // The node marked IsActive while saving becomes TreeManager's active node
                        // again.
                        if (element.Attributes["IsActive"] != null && "true" == element.Attributes["IsActive"].Value)
                        {
                            TreeManager.ActiveNode = createNode;
                        }
                        break;

                    case "Text":
                        treeNode.Text = element.InnerText;
                        break;

                    case "Image":
                        imageList.Images.Add(ImageHelper.FromString(element.InnerText));
                        // Each loaded image is appended, so the node points at the last index;
                        // loading twice into the same list adds the images again.
                        treeNode.ImageIndex = treeNode.SelectedImageIndex = imageList.Images.Count - 1;
                        break;

                    case "Tag":
                        treeNode.Tag = CreateTag(element);
                        break;
                }
            }
            return treeNode;
        }

        #endregion Public Methods
    }
}
