using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SYREDOR.Devices;
using SchemeEditorSystem.BlockS;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.LineS;
using SchemeEditorSystem.ResourceLibs.PropForms;
using static SchematicSystem;

namespace SchemeEditorSystem.managers
{
    /// <summary>
    /// Элементы листа: выделение, перемещение, отрисовка, копирование и вставка через XML, окна
    /// свойств и проверка входов и выходов по спискам устройства.
    /// </summary>
    public class BlockManager
    {
        private readonly List<Block> _blockList = new List<Block>();
        private readonly int _allign;
        private float _scale;
        private PropertiesManager _propManager;
        private string _device = string.Empty;
        private double _version;
        private InvalidListForm _invalidListForm;

        public event Action OpenPropFormAction;
        public event Action ClosePropFormAction;

        /// <summary>
        /// Сбрасывается в false проверкой CheckSelectedBlocks, если сдвиг выводит элемент за лист.
        /// </summary>
        public bool CheckOutBlock { get; set; }

        public BlockManager(int allign, float scale)
        {
            _allign = allign;
            _scale = scale;
        }

        public void SetDeviceToPropManager(string device)
        {
            _device = device ?? string.Empty;
            _propManager = new PropertiesManager(_device);
        }

        public void SetDeviceToPropManager(Device device)
        {
            _device = device.DeviceType;
            double.TryParse(device.DeviceVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out _version);
            _propManager = new PropertiesManager(device);
        }

        public List<Block> GetBlockList()
        {
            return _blockList;
        }

        public void AddBlock(BlockDesc desc, bool select = false)
        {
            var block = new Block(desc, _allign, _scale);
            if (select)
            {
                DeselectAll();
                block.Selected = true;
            }
            _blockList.Add(block);
        }

        /// <summary>
        /// Вход, выход или журнал, восстановленный из программы устройства: подпись стрелки
        /// берётся из имени сигнала.
        /// </summary>
        public void AddInOutBlock(BlockDesc desc)
        {
            var block = new Block(desc, _allign, _scale);
            block.Desc.userData["inOutName"] = desc.name;
            _blockList.Add(block);
        }

        #region Выделение и перемещение

        private Block GetBlock(int x, int y)
        {
            return _blockList.LastOrDefault(b => b.IsOn(x, y));
        }

        public bool IsOnBlock(int x, int y)
        {
            return GetBlock(x, y) != null;
        }

        public bool IsOnSelectedBlock(int x, int y)
        {
            var block = GetBlock(x, y);
            return block != null && block.Selected;
        }

        public void Select(int x, int y)
        {
            var block = GetBlock(x, y);
            if (block != null) block.Selected = true;
        }

        public int CountSelected()
        {
            return _blockList.Count(b => b.Selected);
        }

        public void DeselectAll()
        {
            foreach (var block in _blockList) block.Selected = false;
        }

        public void SelectAll()
        {
            foreach (var block in _blockList) block.Selected = true;
        }

        public void AreaSelection(int ltX, int ltY, int rbX, int rbY)
        {
            foreach (var block in _blockList) block.Selected = block.IsInArea(ltX, ltY, rbX, rbY);
        }

        public void SetScale(float scale)
        {
            _scale = scale;
            foreach (var block in _blockList) block.SetScale(scale);
        }

        public void CheckSelectedBlocks(int dx, int dy, int sizeX, int sizeY)
        {
            foreach (var block in _blockList.Where(b => b.Selected))
            {
                if (!block.CheckOutOfRange(dx, dy, sizeX, sizeY)) CheckOutBlock = false;
            }
        }

        public void MoveSelected(int dx, int dy, int sizeX, int sizeY)
        {
            foreach (var block in _blockList.Where(b => b.Selected)) block.Move(dx, dy, sizeX, sizeY);
        }

        public void MoveOne(int dx, int dy, int sizeX, int sizeY)
        {
            var block = _blockList.FirstOrDefault(b => b.Selected);
            if (block != null) block.Move(dx, dy, sizeX, sizeY);
        }

        public void RefreshPinMoved()
        {
            foreach (var pin in _blockList.SelectMany(b => b.Pins)) pin.Moved = false;
        }

        #endregion

        #region Отрисовка

        public void Draw(Graphics gr, AppState state)
        {
            foreach (var block in _blockList)
            {
                if (block.Selected && (state == AppState.ST_MOVESELECTED || state == AppState.ST_MOVEONE))
                    block.Draw(gr, Color.LightGray);
                else
                    block.Draw(gr, block.Selected ? Color.Blue : Color.Black);
            }
        }

        public void DrawPhantoms(Graphics gr, int dx, int dy)
        {
            foreach (var block in _blockList.Where(b => b.Selected)) block.DrawPhantom(gr, dx, dy);
        }

        public void DrawOneFantom(Graphics gr, int dx, int dy)
        {
            var block = _blockList.FirstOrDefault(b => b.Selected);
            if (block != null) block.DrawPhantom(gr, dx, dy);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Открывает окно свойств элемента под точкой; true, если свойства подтверждены.
        /// </summary>
        public bool OpenProperties(int x, int y)
        {
            var block = GetBlock(x, y);
            if (block == null || _propManager == null) return false;
            OpenPropFormAction?.Invoke();
            bool changed = _propManager.OpenPropertyFormWithAnswer(block.Desc);
            ClosePropFormAction?.Invoke();
            if (changed) block.RebuildPins();
            return changed;
        }

        #endregion

        #region Удаление

        /// <summary>
        /// Удаляет выделенные элементы; их выводы в линиях заменяются простыми узлами, так что
        /// линии остаются на месте, но отключаются.
        /// </summary>
        public void DeleteSelected(List<Connection> connections, Device device)
        {
            foreach (var block in _blockList.Where(b => b.Selected).ToList())
            {
                foreach (var pin in block.Pins) pin.Release(connections);
                _blockList.Remove(block);
            }
            RemoveDeletedBlocksFromLists(device);
        }

        /// <summary>
        /// Убирает из списка некорректных входов и выходов элементы, которых больше нет на листе.
        /// </summary>
        public void RemoveDeletedBlocksFromLists(Device device)
        {
            if (_invalidListForm == null || _invalidListForm.IsDisposed) return;
            _invalidListForm.SetBlocks(_invalidListForm.Blocks.Where(b => _blockList.Contains(b.Key)).ToList());
        }

        /// <summary>
        /// Перечитывает списки сигналов устройства и заново проверяет по ним входы и выходы листа.
        /// </summary>
        public void UpdateLists(Device device)
        {
            SetDeviceToPropManager(device);
            var invalid = GetInvalidBlocks();
            if (_invalidListForm != null && !_invalidListForm.IsDisposed) _invalidListForm.SetBlocks(invalid);
        }

        public void DeleteAll()
        {
            _blockList.Clear();
        }

        #endregion

        #region Проверка входов и выходов

        /// <summary>
        /// Проверяет входы, выходы и журналы листа по спискам сигналов устройства. Если есть
        /// некорректные, показывает окно со списком (щелчок по строке выделяет элемент) и
        /// возвращает false.
        /// </summary>
        public bool CheckInputsOutputs(Action redraw, Crownwood.Magic.Docking.DockingManager manager)
        {
            var invalid = GetInvalidBlocks();
            if (invalid.Count == 0)
            {
                CloseInvalidListForm();
                return true;
            }
            if (_invalidListForm == null || _invalidListForm.IsDisposed)
            {
                _invalidListForm = new InvalidListForm();
                _invalidListForm.BlockChosen += block =>
                {
                    DeselectAll();
                    block.Selected = true;
                    redraw?.Invoke();
                };
            }
            _invalidListForm.SetBlocks(invalid);
            if (!_invalidListForm.Visible)
            {
                if (manager?.Container != null) _invalidListForm.Show(manager.Container);
                else _invalidListForm.Show();
            }
            return false;
        }

        private List<KeyValuePair<Block, string>> GetInvalidBlocks()
        {
            var result = new List<KeyValuePair<Block, string>>();
            foreach (var block in _blockList.Where(b => b.IsInOut))
            {
                string error = CheckInOut(block.Desc);
                if (error != null) result.Add(new KeyValuePair<Block, string>(block, error));
            }
            return result;
        }

        private string CheckInOut(BlockDesc desc)
        {
            int baseNum = 0;
            if ((desc.TypeElem == "in" || desc.TypeElem == "in16") &&
                (!desc.userData.ContainsKey("baseNum") || !int.TryParse(desc.userData["baseNum"], out baseNum)))
                return "не выбрана база";
            if (desc.TypeElem == "in16" && baseNum == 2)
            {
                ushort value;
                return desc.userData.ContainsKey("const") && ushort.TryParse(desc.userData["const"], out value) ? null : "неверная константа";
            }
            List<string> list;
            switch (desc.TypeElem)
            {
                case "in":
                    list = InOutProps.InitInList(_device, baseNum, _version, string.Empty);
                    break;
                case "out":
                    list = InOutProps.InitOutList(_device, _version);
                    break;
                case "journal":
                    list = InOutProps.InitJournalList("ЖС", 100);
                    break;
                case "journalA":
                    list = InOutProps.InitJournalList("ЖА", 100);
                    break;
                case "in16":
                    list = InOut16Props.InitInList();
                    break;
                case "out16":
                    list = InOut16Props.InitOutList();
                    break;
                default:
                    return null;
            }
            int type;
            if (!desc.userData.ContainsKey("inOutType") || !int.TryParse(desc.userData["inOutType"], out type) || type < 0)
                return "не выбран сигнал";
            return type < list.Count ? null : "сигнала нет в списке устройства";
        }

        public void CloseInvalidListForm()
        {
            if (_invalidListForm != null && !_invalidListForm.IsDisposed) _invalidListForm.Close();
            _invalidListForm = null;
        }

        /// <summary>
        /// Окно со списком некорректных входов и выходов листа.
        /// </summary>
        private class InvalidListForm : Form
        {
            private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill };

            public event Action<Block> BlockChosen;

            public List<KeyValuePair<Block, string>> Blocks { get; private set; } = new List<KeyValuePair<Block, string>>();

            public InvalidListForm()
            {
                Text = "Некорректные входы и выходы";
                Size = new Size(360, 200);
                ShowInTaskbar = false;
                Controls.Add(_list);
                _list.DoubleClick += (s, e) =>
                {
                    if (_list.SelectedIndex >= 0) BlockChosen?.Invoke(Blocks[_list.SelectedIndex].Key);
                };
            }

            public void SetBlocks(List<KeyValuePair<Block, string>> blocks)
            {
                Blocks = blocks;
                _list.Items.Clear();
                foreach (var block in blocks)
                {
                    _list.Items.Add($"{block.Key.Desc.description} ({block.Key.Desc.posX}; {block.Key.Desc.posY}): {block.Value}");
                }
            }
        }

        #endregion

        #region XML

        public void ExportToXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("BlockList");
            foreach (var block in _blockList) block.ExportToXML(writer);
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Только выделенные элементы, для буфера обмена.
        /// </summary>
        public void CopyFromXML(XmlTextWriter writer)
        {
            writer.WriteStartElement("BlockList");
            foreach (var block in _blockList.Where(b => b.Selected)) block.ExportToXML(writer);
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// reader стоит на BlockList; после чтения он стоит на следующем за списком узле.
        /// </summary>
        public void ImportFromXML(XmlTextReader reader)
        {
            foreach (var desc in ReadBlockList(reader)) AddBlock(desc);
        }

        /// <summary>
        /// Вставленные элементы сдвигаются на tempSize шагов сетки и остаются выделенными.
        /// </summary>
        public void PasteFromXML(XmlTextReader reader, int tempSize)
        {
            DeselectAll();
            foreach (var desc in ReadBlockList(reader))
            {
                desc.posX += _allign * tempSize;
                desc.posY += _allign * tempSize;
                var block = new Block(desc, _allign, _scale) { Selected = true };
                _blockList.Add(block);
            }
        }

        private static List<BlockDesc> ReadBlockList(XmlTextReader reader)
        {
            var list = new List<BlockDesc>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "BlockList") break;
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Block") list.Add(Block.ImportFromXML(reader));
            }
            reader.Read();
            return list;
        }

        #endregion
    }
}
