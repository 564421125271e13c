/*
 * Discovers plugin types in every DLL in the "Devices" folder plus "Device.dll" and records, per
 * type, its display name and image, and for form types a force-show flag. LoadDllData runs the
 * steps in order: ParseTypes fills the static type lists, then either GetDataFromDll instantiates
 * each node type to read its name and image and SaveCache writes them to cache.xml, or LoadCache
 * restores them when the DLL list matches the one stored in the cache. Cache entries carry no type
 * names; they are paired with the types by position, so LoadCache depends on ParseTypes having
 * just produced the types in the same order as when the cache was written. All state is static and
 * shared across the process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using SYREDOR.Interfaces;

namespace SYREDOR.Devices
{
    /// <summary>
    /// Raised by ParseTypes when a device type key is added twice; DllName names the DLL being
    /// scanned when it happened.
    /// </summary>
    public class TypeNotUniqueException : ApplicationException
    {
        public string DllName { get; }

        public TypeNotUniqueException(string msg, string dllName) : base(msg)
        {
            this.DllName = dllName;
        }
    }


    public class DllLoader
    {
        #region PRIVATES
        /// <summary>
        /// Filled by ParseTypes in DLL order and then in the order the assembly returns its types;
        /// the cached names and images are matched to this order.
        /// </summary>
        public static List<Type> NodeTypes { get; } = new List<Type>();

        /// <summary>
        /// Types that derive from Device and also implement INodeView, in the same relative order
        /// as NodeTypes.
        /// </summary>
        public static List<Type> DeviceTypes { get; } = new List<Type>();

        public static List<Type> FormTypes { get; } = new List<Type>();

        public static List<Type> ConnectModuleTypes { get; } = new List<Type>();

        public static List<Type> ModuleTypes { get; } = new List<Type>();

        /// <summary>
        /// These dictionaries are replaced by LoadCache, so a reference taken from a hash property
        /// before LoadCache runs keeps pointing at the old instance.
        /// </summary>
        private static Dictionary<Type, Image> _deviceImagesHash = new Dictionary<Type, Image>();
        private static Dictionary<Type, string> _deviceNamesHash = new Dictionary<Type, string>();
        private static Dictionary<Type, Image> _nodeImagesHash = new Dictionary<Type, Image>();
        private static Dictionary<Type, string> _nodeNamesHash = new Dictionary<Type, string>();
        /// <summary>
        /// Maps a device type to every IFormView type found in the same DLL; rebuilt only by
        /// ParseTypes and never written to the cache.
        /// </summary>
        private static readonly Dictionary<Type, List<Type>> _formTypeHash = new Dictionary<Type, List<Type>>();
        private static Dictionary<Type, bool> _formForceShowHash = new Dictionary<Type, bool>();
        private static Dictionary<Type, Image> _formImagesHash = new Dictionary<Type, Image>();
        private static Dictionary<Type, string> _formNamesHash = new Dictionary<Type, string>();

        public class ImageHelper
        {
            public static Image FromString(string imgString)
            {
                // The string is base64 of encoded image bytes, as produced by ToString below.
                byte[] imgBytes = Convert.FromBase64String(imgString);
                // The MemoryStream is left open because GDI+ needs the source stream for the
                // lifetime of the Image.
                Image img = Image.FromStream(new MemoryStream(imgBytes));
                return img;
            }

            public static string ToString(Image img)
            {
                // Reads the "Data" entry that the image's ISerializable implementation writes,
                // which holds the encoded image bytes.
                SerializationInfo info = new SerializationInfo(img.GetType(), new FormatterConverter());
                ((ISerializable)img).GetObjectData(info, new StreamingContext());
                byte[] data = (byte[])info.GetValue("Data", typeof(byte[]));
                string imgString = Convert.ToBase64String(data);
                return imgString;
            }
        }

        private class DictionaryHelper<TKey, TValue>
        {

            /// <summary>
            /// Copies the values in the dictionary's enumeration order; the cache depends on that
            /// order matching the order the types were added in GetDataFromDll.
            /// </summary>
            public static List<TValue> GetDictionaryValues(Dictionary<TKey, TValue> dictionary)
            {
                List<TValue> list = new List<TValue>();
                foreach (var value in dictionary.Values)
                {
                    list.Add(value);
                }
                return list;
            }
        }


        private class NodeHelper<T>
        {
            /// <summary>
            /// Writes one child per item; images become base64, everything else uses ToString, so
            /// bools become "True" or "False".
            /// </summary>
            public static XmlElement CreateXmlNodeFromList(XmlDocument doc, List<T> list, string rootName, string nodesName)
            {
                XmlElement element = doc.CreateElement(rootName);
                foreach (var item in list)
                {
                    XmlElement name = doc.CreateElement(nodesName);
                    if (item is Image)
                    {
                        name.InnerText = ImageHelper.ToString(item as Image);
                    }
                    else
                    {
                        name.InnerText = item.ToString();
                    }


                    element.AppendChild(name);
                }
                return element;
            }

            /// <summary>
            /// The i-th child is paired with types[i]: with types [A, B] and children "Alpha",
            /// "Beta", A maps to "Alpha" and B to "Beta". More children than types throws
            /// ArgumentOutOfRangeException; fewer leaves the trailing types without an entry.
            /// </summary>
            public static Dictionary<Type, string> CreateStringHashFromXmlNode(XmlElement node, List<Type> types)
            {
                var result = new Dictionary<Type, string>(types.Count);
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childnode = node.ChildNodes[i];
                    result.Add(types[i], childnode.InnerText);
                }
                return result;
            }

            /// <summary>
            /// Uses the same positional pairing as the string version, decoding each child through
            /// ImageHelper.FromString.
            /// </summary>
            public static Dictionary<Type, Image> CreateImageHashFromXmlNode(XmlElement node, List<Type> types)
            {
                var result = new Dictionary<Type, Image>(types.Count);
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childnode = node.ChildNodes[i];
                    result.Add(types[i], ImageHelper.FromString(childnode.InnerText));
                }
                return result;
            }

            public static Dictionary<Type, bool> CreateBoolHashFromXmlNode(XmlElement node, List<Type> types)
            {
                var result = new Dictionary<Type, bool>(types.Count);
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childnode = node.ChildNodes[i];
                    // bool.Parse reads the "True" or "False" written by CreateXmlNodeFromList and
                    // throws FormatException on anything else.
                    result.Add(types[i], bool.Parse(childnode.InnerText));
                }
                return result;
            }
        }
        #endregion

        #region STATIC METHODS

        /// <summary>
        /// Loads each DLL in DllNames order and returns the first type with that full name, or null
        /// if no DLL has it.
        /// </summary>
        public static Type GetType(string typeStr)
        {
            var result = (Type)null;
            foreach (var name in DllNames)
            {
                var assembly = Assembly.LoadFrom(name);
                result = assembly.GetType(typeStr);
                if (null != result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rebuilt on every access by listing the "Devices" folder, with paths relative to the
        /// current directory; the folder's files come first and "Device.dll" is always last.
        /// Directory.GetFiles throws DirectoryNotFoundException when the folder is missing.
        /// </summary>
        protected static List<string> DllNames => new List<string>(Directory.GetFiles("Devices", "*.dll")) { "Device.dll" };

        private static bool _dllListChanged;

        /// <summary>
        /// Set by GetDataFromDll when some type could not be cached.
        /// </summary>
        private static bool _typeNotCached;

        public static void LoadDllData()
        {
            // Must run first: both branches below read NodeTypes, DeviceTypes and FormTypes.
            ParseTypes();
            _dllListChanged = IsDllListChanged();
            if (_dllListChanged)
            {
                GetDataFromDll();
                // The cache pairs its entries with the types by position, so it is written only
                // when every type got its entries; otherwise the next start scans again.
                if (!_typeNotCached)
                    SaveCache();
            }
            else LoadCache();
        }

        /// <summary>
        /// Returns true when cache.xml does not exist, so the first start always scans the DLLs;
        /// otherwise it compares the stored names with the current DllNames in order.
        /// </summary>
        public static bool IsDllListChanged()
        {
            var result = true;
            var doc = new XmlDocument();
            if (File.Exists("cache.xml"))
            {
                var tmpList = new List<string>();
                doc.Load("cache.xml");
                var node = doc.SelectSingleNode("/Cache/Dlls");
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childNode = node.ChildNodes[i];
                    tmpList.Add(childNode.InnerText);
                }
                result = !IsListEquals(tmpList, DllNames);
            }
            return result;
        }

        /// <summary>
        /// Order-sensitive and ordinal: ["a.dll", "Device.dll"] against ["Device.dll", "a.dll"]
        /// gives false, as does any difference in count.
        /// </summary>
        private static bool IsListEquals(List<string> list1, List<string> list2)
        {
            var result = true;
            if (list1.Count != list2.Count)
                result = false;
            else
            {
                for (int i = 0; i < list1.Count; i++)
                {
                    if (list2[i] != list1[i])
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each getter returns a new list, so changing it does not touch the dictionaries.
        /// </summary>
        public static List<Image> GetFormImages() => DictionaryHelper<Type, Image>.GetDictionaryValues(_formImagesHash);

        public static List<Image> GetDeviceImages() => DictionaryHelper<Type, Image>.GetDictionaryValues(_deviceImagesHash);

        public static List<string> GetFormNames() => DictionaryHelper<Type, string>.GetDictionaryValues(_formNamesHash);

        public static List<string> GetDeviceNames() => DictionaryHelper<Type, string>.GetDictionaryValues(_deviceNamesHash);

        public static List<bool> GetFormForceShow() => DictionaryHelper<Type, bool>.GetDictionaryValues(_formForceShowHash);

        public static List<Image> GetNodeImages() => DictionaryHelper<Type, Image>.GetDictionaryValues(_nodeImagesHash);

        public static List<string> GetNodeNames() => DictionaryHelper<Type, string>.GetDictionaryValues(_nodeNamesHash);

        /// <summary>
        /// Sections are assigned one after another; if an exception occurs, it is swallowed, the
        /// dictionaries already assigned keep their new contents and the rest keep their previous
        /// ones. Form-to-device mapping is not read here because ParseTypes has already rebuilt it.
        /// </summary>
        public static void LoadCache()
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load("cache.xml");
                var node = (XmlElement)doc.SelectSingleNode("/Cache/Nodes/Names");
                _nodeNamesHash = NodeHelper<object>.CreateStringHashFromXmlNode(node, NodeTypes);
                var imgNode = (XmlElement)doc.SelectSingleNode("/Cache/Nodes/Images");
                _nodeImagesHash = NodeHelper<object>.CreateImageHashFromXmlNode(imgNode, NodeTypes);
                node = (XmlElement)doc.SelectSingleNode("/Cache/Devices/Names");
                _deviceNamesHash = NodeHelper<object>.CreateStringHashFromXmlNode(node, DeviceTypes);
                imgNode = (XmlElement)doc.SelectSingleNode("/Cache/Devices/Images");
                _deviceImagesHash = NodeHelper<object>.CreateImageHashFromXmlNode(imgNode, DeviceTypes);
                node = (XmlElement)doc.SelectSingleNode("/Cache/Forms/Names");
                _formNamesHash = NodeHelper<object>.CreateStringHashFromXmlNode(node, FormTypes);
                imgNode = (XmlElement)doc.SelectSingleNode("/Cache/Forms/Images");
                _formImagesHash = NodeHelper<object>.CreateImageHashFromXmlNode(imgNode, FormTypes);
                var fsNode = (XmlElement)doc.SelectSingleNode("/Cache/Forms/ForceShows");
                _formForceShowHash = NodeHelper<object>.CreateBoolHashFromXmlNode(fsNode, FormTypes);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the current DLL list, which IsDllListChanged compares on the next start, then the
        /// names, images and force-show flags in dictionary order, which LoadCache maps back onto
        /// the type lists by position.
        /// </summary>
        public static void SaveCache()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Cache"));

            var dlls = doc.CreateElement("Dlls");
            // DllNames is evaluated on each iteration, so the folder is listed again every time.
            for (int i = 0; i < DllNames.Count; i++)
            {
                var dllNode = doc.CreateElement("Name");
                dllNode.InnerText = DllNames[i];
                dlls.AppendChild(dllNode);
            }

            doc.DocumentElement.AppendChild(dlls);

            var nodeNames = GetNodeNames();
            var nodeImages = GetNodeImages();
            var nodes = doc.CreateElement("Nodes");

            nodes.AppendChild(NodeHelper<string>.CreateXmlNodeFromList(doc, nodeNames, "Names", "Name"));
            nodes.AppendChild(NodeHelper<Image>.CreateXmlNodeFromList(doc, nodeImages, "Images", "Image"));

            nodeNames = GetDeviceNames();
            nodeImages = GetDeviceImages();
            var devices = doc.CreateElement("Devices");

            devices.AppendChild(NodeHelper<string>.CreateXmlNodeFromList(doc, nodeNames, "Names", "Name"));
            devices.AppendChild(NodeHelper<Image>.CreateXmlNodeFromList(doc, nodeImages, "Images", "Image"));

            nodeNames = GetFormNames();
            nodeImages = GetFormImages();
            var formForceShows = GetFormForceShow();
            var forms = doc.CreateElement("Forms");
            forms.AppendChild(NodeHelper<string>.CreateXmlNodeFromList(doc, nodeNames, "Names", "Name"));
            forms.AppendChild(NodeHelper<Image>.CreateXmlNodeFromList(doc, nodeImages, "Images", "Image"));
            forms.AppendChild(NodeHelper<bool>.CreateXmlNodeFromList(doc, formForceShows, "ForceShows", "ForceShow"));

            doc.DocumentElement.AppendChild(nodes);
            doc.DocumentElement.AppendChild(devices);
            doc.DocumentElement.AppendChild(forms);
            doc.Save("cache.xml");
        }

        /// <summary>
        /// These properties expose the live dictionaries; a change made through them also changes
        /// what SaveCache writes.
        /// </summary>
        public static Dictionary<Type, string> FormNameHash => _formNamesHash;

        public static Dictionary<Type, bool> FormForceShowHash => _formForceShowHash;

        public static Dictionary<Type, string> DeviceNameHash => _deviceNamesHash;

        public static Dictionary<Type, Image> DeviceImageHash => _deviceImagesHash;

        /// <summary>
        /// Returns True if class of type 'childType' inherited from 'baseType'
        /// </summary>
        /// <param name="childType"></param>
        /// <param name="baseType"></param>
        /// <returns></returns>
        public static bool IsInheritedFrom(Type childType, Type baseType)
        {
            bool result;
            // Types are compared by their full-name string rather than by Type identity, and the
            // type itself does not count. For C : B : Device, C's base B does not match, so the
            // recursion checks B, whose base Device matches, and returns true.
            if (childType == typeof(object) || null == childType.BaseType)
                result = false;
            else if (childType.BaseType.ToString() == baseType.ToString())
                result = true;
            else result = IsInheritedFrom(childType.BaseType, baseType);
            return result;
        }

        public static bool IsCorrectDeviceType(Type curType)
        {
            bool result = false;
            if (IsInheritedFrom(curType, typeof(Device)))
            {
                // IsAssignableFrom compares Type identity, unlike the name comparison in
                // IsInheritedFrom.
                if (typeof(INodeView).IsAssignableFrom(curType))
                    result = true;
            }
            return result;
        }

        public static bool IsCorrectFormType(Type curType) => typeof(IFormView).IsAssignableFrom(curType);

        public static bool IsNodeType(Type curType) => typeof(INodeView).IsAssignableFrom(curType);

        /// <summary>
        /// Throws KeyNotFoundException for a type that ParseTypes did not record as a DLL's device
        /// type.
        /// </summary>
        public static Type[] GetFormTypes(Type deviceType) => _formTypeHash[deviceType].ToArray();

        /// <summary>
        /// Instantiates each node type, reads its name and image, and adds device and form entries
        /// for types that qualify. A type that fails sets the flag, shows a message and is skipped,
        /// though entries added for it before the failure stay.
        /// </summary>
        public static void GetDataFromDll()
        {
            // Reset here so LoadDllData sees only failures from this run.
            _typeNotCached = false;
            _deviceNamesHash.Clear();
            _deviceImagesHash.Clear();
            _formForceShowHash.Clear();
            _formImagesHash.Clear();
            _formNamesHash.Clear();
            _nodeImagesHash.Clear();
            _nodeNamesHash.Clear();
            foreach (var type in NodeTypes)
            {
                try
                {
                    // Activator.CreateInstance needs a public parameterless constructor; otherwise
                    // MissingMethodException is thrown and handled below.
                    var obj = Activator.CreateInstance(type);
                    var nView = (INodeView)obj;
                    _nodeImagesHash.Add(type, nView.NodeImage);
                    _nodeNamesHash.Add(type, nView.NodeName);

                    if (IsCorrectDeviceType(type))
                    {
                        _deviceNamesHash.Add(type, nView.NodeName);
                        _deviceImagesHash.Add(type, nView.NodeImage);
                    }
                    if (IsCorrectFormType(type))
                    {
                        var frm = (IFormView)obj;
                        _formNamesHash.Add(type, frm.NodeName);
                        _formImagesHash.Add(type, frm.NodeImage);
                        _formForceShowHash.Add(type, frm.ForceShow);
                    }
                }
                catch (Exception e)
                {
                    _typeNotCached = true;
                    MessageBox.Show(@"Невозможно закэшировать тип " + type.FullName + @". Обратитесь к разработчикам" +
                        Environment.NewLine + e.Message, @"Ошибка");
                }
            }
        }

        /// <summary>
        /// Clears all type lists and rescans every DLL; the order of DllNames and of each
        /// assembly's types sets the order the cache relies on.
        /// </summary>
        public static void ParseTypes()
        {
            var dllNameArr = DllNames.ToArray();
            NodeTypes.Clear();
            _formTypeHash.Clear();
            DeviceTypes.Clear();
            FormTypes.Clear();
            ModuleTypes.Clear();
            ConnectModuleTypes.Clear();
            foreach (string dllName in dllNameArr)
            {
                // Called outside the try, so a DLL that cannot be loaded raises its exception to
                // the caller.
                var asm = Assembly.LoadFrom(dllName);
                try
                {
                    var types = asm.GetTypes();
                    var formTypes = new List<Type>(types.Length);
                    Type deviceType = null;

                    foreach (var type in types)
                    {
                        if (IsCorrectDeviceType(type))
                        {
                            DeviceTypes.Add(type);
                            // Keeps only the last device type found, so in a DLL with two device
                            // types only the later one gets the DLL's form list.
                            deviceType = type;
                        }
                        if (IsCorrectFormType(type))
                        {
                            FormTypes.Add(type);
                            formTypes.Add(type);
                        }

                        if (IsNodeType(type))
                            NodeTypes.Add(type);
                    }
                    // A device type seen twice throws ArgumentException here, which is reported
                    // as TypeNotUniqueException.
                    if (null != deviceType)
                        _formTypeHash.Add(deviceType, formTypes);
                }
                catch (ArgumentException)
                {
                    throw new TypeNotUniqueException("Конфликт имен типов", dllName);
                }
                catch (ReflectionTypeLoadException e)
                {
                    // When GetTypes fails this way, nothing from that DLL is added, and scanning
                    // continues with the next DLL.
                    Exception[] expts = e.LoaderExceptions;
                }
            }
        }
        #endregion
    }
}
