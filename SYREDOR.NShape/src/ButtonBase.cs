using System;
using System.Collections.Generic;
using System.Linq;

namespace SYREDOR.NShape
{
    /// <summary>
    /// Класс кнопки.
    /// </summary>
    public class ButtonBase : PictureBase
    {
        #region Настройки
        /// <summary>
        /// Hidden from the property grid. Loading filters it by CommandCount, and saving pads it to
        /// 24.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<string> Commands { get; set; } = new List<string>();
        #endregion

        #region Конструкторы
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SYREDOR.NShape.ButtonBase"/>.
        /// </summary>
        /// <param name="shapeType">Type of the shape.</param>
        /// <param name="template">The template.</param>
        protected internal ButtonBase(ShapeType shapeType, Template template)
      : base(shapeType, template)
        {
            Construct();
        }

        protected internal ButtonBase(ShapeType shapeType, IStyleSet styleSet)
          : base(shapeType, styleSet)
        {
            Construct();
        }
        private void Construct()
        {
        }
        #endregion

        #region Общие настройки
        /// <summary>
        /// Получает или задает переменную кнопку.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [LocalizedDisplayName("PropName_ImageBase_IsButton")]
        [LocalizedDescription("PropDesc_ImageBase_IsButton")]
        [System.ComponentModel.ReadOnly(true)]
        public bool IsButton { get; set; }
        /// <summary>
        /// Получает или задает идентификатор кнопки.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [LocalizedDisplayName("PropName_ImageBase_Value")]
        [LocalizedDescription("PropDesc_ImageBase_Value")]
        public byte Value { get; set; }
        /// <summary>
        /// Получает или задает заголовок кнопки.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [System.ComponentModel.DisplayName("Заголовок")]
        public string Heading { get; set; }
        /// <summary>
        /// Получает или задает список команд управляемых кнопкой.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [System.ComponentModel.DisplayName("Исп. команды")]
        [System.ComponentModel.ReadOnly(true)]
        public string UsedCommands { get; set; }
        /// <summary>
        /// Derived from UsedCommands on every get. It is not stored and has no setter.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<string> CommandsNumbers
        {
            get
            {
                // The split runs only when CommandCount is above zero. A null UsedCommands with a
                // nonzero count throws here. "1,5,7" gives three entries, whatever CommandCount
                // says.
                if (this.CommandCount > 0)
                {
                    return UsedCommands.Split(',').ToList();
                }
                // Returns a new empty list each time, so adding to it has no effect on the shape.
                return new List<string>();
            }
        }
        /// <summary>
        /// Получает или задает кол-во комманд управляемых кнопкой.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [System.ComponentModel.DisplayName("Кол-во команд")]
        [System.ComponentModel.ReadOnly(true)]
        public byte CommandCount { get; set; }
        /// <summary>
        /// Получает или задает номер комманды. Используется при нажатии на кнопку.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public byte CommandIndex { get; set; }
        /// <summary>
        /// Получает или задает номер пункта в главном меню, для перехода в найстройки кнопки.
        /// </summary>
        [System.ComponentModel.Category("Инфо")]
        [System.ComponentModel.DisplayName("Номер меню")]
        [System.ComponentModel.ReadOnly(true)]
        public byte StrNumber { get; set; }
        /// <summary>
        /// Получает или задает угол поворота.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override AngleEnum Angles { get; set; }
        #endregion

        #region Методы
        /// <summary>
        /// Загрузка переменных
        /// </summary>
        /// <param name="reader">Однонаправленный поток данных, содержащий только доступные для чтения данные.</param>
        /// <param name="version">Версия</param>
        protected override void LoadFieldsCore(IRepositoryReader reader, int version)
        {
            // Base fields come first. The read order must match SaveFieldsCore field by field, or
            // every later value is read from the wrong position.
            base.LoadFieldsCore(reader, version);
            this.IsButton = reader.ReadBool();
            this.Value = reader.ReadByte();
            this.UsedCommands = reader.ReadString();
            this.Heading = reader.ReadString();
            this.CommandCount = reader.ReadByte();
            this.CommandIndex = reader.ReadByte();
            this.StrNumber = reader.ReadByte();
            // The loop always reads 24 strings, matching the 24 written by SaveFieldsCore,
            // whatever CommandCount holds.
            for (int i = 0; i < 24; i++)
            {
                Commands.Add(reader.ReadString());
            }
            // Keeps only the first CommandCount of the 24 strings read. Because Add appends to the
            // existing list, the loaded entries come after any already present. With CommandCount
            // 3, only the first three list items survive.
            this.Commands = Commands.Take(this.CommandCount).ToList();
        }
        /// <summary>
        /// Сохрание переменных
        /// </summary>
        /// <param name="writer">Однонаправленный поток данных, содержащий только доступные для записи данные.</param>
        /// <param name="version">Версия</param>
        protected override void SaveFieldsCore(IRepositoryWriter writer, int version)
        {
            // The write order must stay the same as in LoadFieldsCore: base fields, then IsButton,
            // Value, UsedCommands, Heading, CommandCount, CommandIndex, StrNumber, then 24
            // commands.
            base.SaveFieldsCore(writer, version);
            writer.WriteBool(this.IsButton);
            writer.WriteByte(this.Value);
            writer.WriteString(this.UsedCommands);
            writer.WriteString(this.Heading);
            writer.WriteByte(this.CommandCount);
            writer.WriteByte(this.CommandIndex);
            writer.WriteByte(this.StrNumber);
            // Pads the live Commands list to exactly 24 entries with empty strings, because the
            // loader always reads 24. Saving therefore changes the shape's own list. A list longer
            // than 24 is written in full, which shifts every field the loader reads after it.
            for (int i = this.Commands.Count; i < 24; i++)
            {
                this.Commands.Add("");
            }
            foreach (string command in this.Commands)
            {
                writer.WriteString(command);
            }
        }
        /// <summary>
        /// Получите определения поля.
        /// </summary>
        /// <param name="version">Версия</param>
        /// <returns>Поле</returns>
        public static IEnumerable<EntityPropertyDefinition> GetPropertyDefinitions(int version)
        {
            foreach (EntityPropertyDefinition pi in PictureBase.GetPropertyDefinitions(version))
            {
                yield return pi;
            }

            // Same order and types as SaveFieldsCore and LoadFieldsCore.
            yield return new EntityFieldDefinition("IsButton", typeof(bool));
            yield return new EntityFieldDefinition("Value", typeof(byte));
            yield return new EntityFieldDefinition("UsedCommands", typeof(string));
            yield return new EntityFieldDefinition("Heading", typeof(string));
            yield return new EntityFieldDefinition("CommandCount", typeof(byte));
            yield return new EntityFieldDefinition("CommandIndex", typeof(byte));
            yield return new EntityFieldDefinition("StrNumber", typeof(byte));
            // Declares Command1 through Command24, matching the fixed 24 strings in the repository
            // format.
            for (int i = 1; i <= 24; i++)
            {
                yield return new EntityFieldDefinition(string.Format("Command{0}", i), typeof(string));
            }

            yield break;
        }
        /// <summary>
        /// Скопировать
        /// </summary>
        /// <param name="source">Фигура</param>
        public override void CopyFrom(Shape source)
        {
            base.CopyFrom(source);
            ButtonBase src = source as ButtonBase;
            // When the source is not a ButtonBase, only the base fields are copied and the button
            // fields keep their current values.
            if (src != null)
            {
                this.IsButton = src.IsButton;
                this.Value = src.Value;
                this.UsedCommands = src.UsedCommands;
                this.Heading = src.Heading;
                this.CommandCount = src.CommandCount;
                this.CommandIndex = src.CommandIndex;
                this.StrNumber = src.StrNumber;
                // A copy of the list, so padding on save or reloading one shape leaves the other's
                // commands as they are.
                this.Commands = new List<string>(src.Commands);
            }
        }
        #endregion
    }
}
