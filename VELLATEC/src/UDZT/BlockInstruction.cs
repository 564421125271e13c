/*
 * Serves as the shared base for schematic blocks that are compiled into code words or rebuilt from
 * them. A block is filled either from the editor's XML (InstructionInit reads its PinData and
 * UserData nodes) or from its slice of a binary image (InstructionInitFromBin, overridden by
 * subclasses). It is then turned into an editor BlockDesc by GetBlockDescOnInstruction. Static
 * layout cursors place each rebuilt block on the schematic in columns. A static address-to-name
 * map names the variables met while reading. Both are shared by all blocks, so SetDefaultSize and
 * a clear of VarNames must come before each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SchemeEditorSystem;
using SchemeEditorSystem.descriptors;
using VELLATEC.HelperClasses;

namespace VELLATEC.UDZT
{
    class BlockInstruction : InstructionsBase
    {
        protected SchematicSystem _schematicBSBGL;
        /// <summary>
        /// This map is static, so names gathered while reading a binary are shared by every block;
        /// SourceInstruction.InstructionInitFromBin clears it before each read.
        /// </summary>
        private static Dictionary<ushort, string> _varNames = new Dictionary<ushort, string>();
        /// <summary>
        /// Input pins keyed by pin number, taken from the pin node's second attribute; outputs
        /// below uses the same key.
        /// </summary>
        protected Dictionary<int, PinData> inputs = new Dictionary<int, PinData>();
        protected Dictionary<int, PinData> outputs = new Dictionary<int, PinData>();
        protected Dictionary<string, string> _userData = new Dictionary<string, string>();
        protected string BlockType;
        protected string BlockGroup;
        protected string BlockDescription;
        protected string BlockPropType;
        protected string BlockName;
        /// <summary>
        /// Number of code words this block occupies, set by subclasses. Locate allocates this many,
        /// and the binary reader advances by it through GetBlockSize.
        /// </summary>
        protected int _blockSize;

        /// <summary>
        /// Layout cursors shared by every block: MaxY is the schematic height, and the rest are the
        /// next free positions for input, block and output placement.
        /// </summary>
        protected static int MaxY;
        protected static int _inputY;
        protected static int _inputX;
        protected static int _blockY;
        protected static int _blockX;
        protected static int _outputY;
        protected static int _outputX;

        public static int InputY
        {
            get { return _inputY; }
        }

        public static int BlockY
        {
            get { return _blockY; }
        }

        public static int OutputY
        {
            get { return _outputY; }
        }

        public static Dictionary<ushort, string> VarNames
        {
            get { return _varNames; }
        }

        /// <summary>
        /// With a schematic, recomputes MaxY and the block and output column X from its size. For
        /// example, a width of 900 gives _blockX 340 (900/3 + 40) and _outputX 705 (900/4 is 225,
        /// times 3 is 675, plus 30). Row cursors are left unchanged.
        /// </summary>
        public BlockInstruction(string sName, SchematicSystem schem)
            : base(sName)
        {
            _blockSize = 0;
            _schematicBSBGL = schem;

            if (_schematicBSBGL == null) return;
            MaxY = (int)schem.SizeY;
            _blockX = (int)schem.SizeX / 3 + 40;
            _outputX = (int)schem.SizeX / 4 * 3 + 30;
        }

        /// <summary>
        /// Resets the column and row cursors to their starting points; MaxY is not touched.
        /// </summary>
        public static void SetDefaultSize()
        {
            _inputX = 20;
            _inputY = _outputY = 10;
            _outputX = 240;
            _blockX = 150;
            _blockY = 25;
        }

        /// <summary>
        /// Known addresses return their stored name. 65535 (UInt16.MaxValue, what GetAddress yields
        /// for an unresolved pin) gives an empty name and is not stored. Any other new address is
        /// stored under its decimal text, so 42 becomes "42" and later blocks reuse it.
        /// </summary>
        public string GetVarName(ushort address)
        {
            if(_varNames.ContainsKey(address))
                return _varNames[address];
            else if (address == 65535)
                return string.Empty;
            else
            {
                _varNames.Add(address, string.Format("{0}", address));
                return _varNames[address];
            }
        }

        /// <summary>
        /// Reserves _blockSize code words under the key segment_instruction, so _blockSize must
        /// already be set.
        /// </summary>
        public override void Locate(ref MemManager mm)
        {
            _memObject = mm.Allocate(MEMTYPE.CODE, _blockSize,segmentName + "_" + instructionName);
        }

        /// <summary>
        /// Pin attributes are read by position: 0 is name, 1 is number, 2 is side, 3 is option. A
        /// "left" pin becomes an input and any other side an output. A repeated pin number or
        /// UserData key throws from Dictionary.Add.
        /// </summary>
        public virtual void InstructionInit(XmlNode blockNode)
        {
            XmlNodeList pinLists = blockNode.SelectNodes("PinData");
            foreach (XmlNode pinList in pinLists)
            {
                XmlNodeList pinNodes = pinList.SelectNodes("Pin");
                foreach (XmlNode pin in pinNodes)
                {
                    if (pin.Attributes[2].Value == "left")
                    {
                        inputs.Add(Convert.ToInt32(pin.Attributes[1].Value), new PinData(pin.Attributes[0].Value, pin.Attributes[3].Value));
                    }
                    else
                    {
                        outputs.Add(Convert.ToInt32(pin.Attributes[1].Value), new PinData(pin.Attributes[0].Value, pin.Attributes[3].Value));
                    }
                }
            }

            XmlNodeList userDataLists = blockNode.SelectNodes("UserData");
            foreach (XmlNode userDataList in userDataLists)
            {
                XmlNodeList propList = userDataList.SelectNodes("Prop");
                foreach (XmlNode prop in propList)
                {
                    _userData.Add(prop.Attributes[0].Value, prop.Attributes[1].Value);
                }
            }
        }

        /// <summary>
        /// Valid only after Locate has set _memObject.
        /// </summary>
        public override int GetBinSize()
        {
            return _memObject.Size;
        }

        public int GetBlockSize()
        {
            return _blockSize;
        }

        public static List<string> GetVarNamesList()
        {
            return _varNames.Select(vName => vName.Value).ToList();
        }

        public virtual void InstructionInitFromBin(ushort[] data)
        {
        }

        /// <summary>
        /// Adds outputs first on the right, then inputs on the left; a pin is direct when its
        /// option equals "direct" and inverse otherwise. Set/reset blocks instead get inputs 1 and
        /// 2 as direct pins suffixed " S" and " R". Multiplexer blocks get " Y" appended to the pin
        /// at list index 1.
        /// </summary>
        public virtual BlockDesc GetBlockDescOnInstruction(string device, double vers, string deviceConfig = "")
        {
            BlockDesc result = new BlockDesc();
            result.userData = _userData;
            foreach (KeyValuePair<int, PinData> outP in outputs)
            {
                PinType type = (outP.Value._option == PinData.Option[false]) ? PinType.PT_DIRECT : PinType.PT_INVERSE;
                result.AddPin(outP.Value._name, type, PinOrientation.PO_RIGHT , outP.Key);
            }
            if(this is RstInstruction||this is SrtInstruction)
            {
                result.AddPin(inputs[1]._name + " S", PinType.PT_DIRECT, PinOrientation.PO_LEFT, 1);
                result.AddPin(inputs[2]._name + " R", PinType.PT_DIRECT, PinOrientation.PO_LEFT, 2);
            }
            else
            {
                foreach (KeyValuePair<int, PinData> inP in inputs)
                {
                    PinType type = (inP.Value._option == PinData.Option[false]) ? PinType.PT_DIRECT : PinType.PT_INVERSE;
                    result.AddPin(inP.Value._name, type, PinOrientation.PO_LEFT, inP.Key);
                }
                if (this is MuxInstruction || this is Mux16Instruction)
                    result.listPinDesc[1].PinName += " Y";
            }
            result.group = BlockGroup;
            result.TypeElem = BlockType;
            result.propType = BlockPropType;
            result.description = BlockDescription;
            result.name = BlockName;
            return result;
        }

        /// <summary>
        /// Moves the input cursor down 15 and wraps to row 10 of a column 35 further right once it
        /// comes within 20 of MaxY. For example, with MaxY 400, 370 becomes 385, and since 400
        /// &lt;= 405 it wraps.
        /// </summary>
        public static void IncreaseInputY()
        {
            _inputY += 15;
            if (MaxY <= _inputY + 20)
            {
                _inputY = 10;
                _inputX += 35;
            }
        }

        /// <summary>
        /// Advances by 20 plus 5 per pin on the busier side; 3 outputs and 4 inputs move it by 40.
        /// A wrap starts a column 50 to the right.
        /// </summary>
        public static void IncreaseBlockY(int outs, int inp)
        {
            _blockY += 20 + 5 * Math.Max(outs, inp);
            if (MaxY <= _blockY + 20)
            {
                _blockY = 10;
                _blockX += 50;
            }
        }

        /// <summary>
        /// Same stepping and wrap as IncreaseInputY, applied to the output column.
        /// </summary>
        public static void IncreaseOutputY()
        {
            _outputY += 15;
            if (MaxY <= _outputY + 20)
            {
                _outputY = 10;
                _outputX += 35;
            }
        }

        /// <summary>
        /// Resolves a pin to the variable's address through the same segment_name key that
        /// VarInstruction allocates. An unresolved pin yields 0xFFFF.
        /// </summary>
        protected UInt16 GetAddress(MemManager mm, PinData pinData)
        {
            MemObject obj = mm.FindObject(segmentName + "_" + pinData._name);
            return (UInt16)((obj == null)? UInt16.MaxValue: obj.Addr);
        }
    }
}
