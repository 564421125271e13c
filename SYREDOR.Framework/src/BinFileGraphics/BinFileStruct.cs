/*
 * Builds in memory the blocks of a binary graphics file for a device from a diagram, with
 * XmlSerializer attributes setting the XML names the blocks are written under. GetValues drives
 * the whole process: it reads the diagram into a DiagramInformation and fills the GM header from
 * the device. It then turns each shape listed for images into one or more IDE picture blocks
 * through Converter and sorts them by id. After that it adds one IDG block, one IDM block, an IDT
 * block when the diagram needs one, and last the IDD directory. Info is the state shared along the
 * way and is passed to the IDG and IDM builders, while IDM, IDT and IDD get this whole object, so
 * each can see the blocks filled before it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.NShape;
using SYREDOR.Framework.Properties;
using Unicon.Common.Connection;

namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// With no name given, XmlSerializer uses the class name BinFileStruct as the root element
    /// name.
    /// </summary>
    [XmlRoot]
    public class BinFileStruct
    {
        /// <summary>
        /// The ElementName values fix the XML tags, so renaming a property here does not change the
        /// serialised names.
        /// </summary>
        [XmlElement(ElementName = "GM")]
        public BlockGM GM { get; set; }

        [XmlElement(ElementName = "IDD")]
        public BlockIDD IDD { get; set; }

        /// <summary>
        /// XmlElement on a List makes XmlSerializer write each block as a repeated IDM element
        /// directly under the root, with no wrapping list element; the IDG, IDT and IDE lists below
        /// follow the same rule.
        /// </summary>
        [XmlElement(ElementName = "IDM")]
        public List<BlockIDM> IDM { get; set; }

        [XmlElement(ElementName = "IDG")]
        public List<BlockIDG> IDG { get; set; }

        [XmlElement(ElementName = "IDT")]
        public List<BlockIDT> IDT { get; set; }

        [XmlElement(ElementName = "IDE")]
        public List<BlockIDE> IDE { get; set; }

        /// <summary>
        /// The CRC is never assigned in this class, so a new instance holds 0 until some caller
        /// sets it.
        /// </summary>
        [XmlElement(ElementName = "CRC")]
        public ushort CRC { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML. The setter is private and neither the constructor
        /// nor GetValues sets it, so it is null on any instance built here.
        /// </summary>
        [XmlIgnore]
        public List<DiagramInformation> InfoList { get; private set; }

        /// <summary>
        /// Set at the start of each GetValues call and then handed to the IDG and IDM builders.
        /// XmlIgnore keeps it out of the serialised file.
        /// </summary>
        [XmlIgnore]
        public DiagramInformation Info { get; private set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. Creating every block and list
        /// up front lets GetValues call Add and GM.GetValues or IDD.GetValues without null checks.
        /// </summary>
        public BinFileStruct()
        {
            // GM and IDD are single objects filled in place by their own GetValues. The four lists
            // are only appended to.
            this.GM = new BlockGM();
            this.IDD = new BlockIDD();
            this.IDM = new List<BlockIDM>();
            this.IDG = new List<BlockIDG>();
            this.IDT = new List<BlockIDT>();
            this.IDE = new List<BlockIDE>();
        }

        #region Методы

        /// <summary>
        /// Fills every block from the device and the diagram shapes. The order matters: diagram
        /// information first, then the header, element images, graphics, menu, timers, and the
        /// directory last. The lists are never cleared, so calling this twice on one instance adds
        /// repeated blocks.
        /// </summary>
        public void GetValues(Device device, IShapeCollection diagrammCollection)
        {
            // A new DiagramInformation replaces any earlier Info on every call, so GetInfo, the
            // IDE loop, IDG, IDM and IDT all work from this diagram's data even when the instance
            // is reused.
            this.Info = new DiagramInformation();

            //Взять информацию с конфигурационной схемы
            IShapeCollection saveCollection = diagrammCollection;
            // mInfo and Info point to the same object, so the ForBlockIDE list and the
            // NeedBlockIDT flag read below are the ones GetInfo just filled.
            DiagramInformation mInfo = this.Info;

            // GetInfo must succeed before any block is built, because every later step reads what
            // it collected; on failure nothing has yet been added to the block lists.
            try
            {
                mInfo.GetInfo(saveCollection);
            }
            catch (Exception ex)
            {
                // Wraps the failure with the class and method name so the source of a diagram read
                // error shows in the message; the original exception stays as the inner one.
                throw new Exception(
                    "Ошибка при получении информации со схемы в классе DiagramInformation методе GetInfo().", ex);
            }

            //////////////////////////////////////////////BLOCK GM START/////////////////////////////////////////////////////////
            //BLOCK GM
            GM.GetValues(device);
            ////////////////////////////////////////////////BLOCK GM END //////////////////////////////////////////////////////

            ///////////////////////////////////////////////BLOCK IDE START/////////////////////////////////////////////////////
            //BLOCK IDE
            foreach (PictureBase shape in mInfo.ForBlockIDE)
            {
                // The description is compared both with and without a trailing space, so templates
                // saved either way land in this branch.
                if (shape.Template.Description == "Произвольные" || shape.Template.Description == "Произвольные ")
                {
                    // Template names are matched exactly, so a shape in this group whose name is
                    // not one of these cases adds no IDE block at all and falls through silently.
                    switch (shape.Template.Name)
                    {
                        // A button has two pictures: the plain one at Identity and the pressed or
                        // active one at Identity+1.
                        case "Произвольная кнопка":
                            {
                                // Each image is scaled to the shape's own width and height; the
                                // cast to RectangleBase throws for any shape that is not a
                                // rectangle.
                                byte[] image = Converter.PngToGe2(Properties.Resources.button1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                // The block returned by BlockIDE.GetValues is what goes into the
                                // list, so its id is the one passed here, not anything read later
                                // from the shape.
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.button1_active, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                // The sum is cast back to ushort, which keeps only the low 16
                                // bits, so a total above 65535 wraps around; for example, 65535 +
                                // 1 would become id 0.
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));
                            }
                            break;
                        // Which resource goes to which offset is fixed only by the order of these
                        // lines; here it is _3, _1, the base image, then _2 for ids +0 to +3, and
                        // swapping two lines swaps the pictures for those states.
                        case "Выключатель":
                            {
                                // Four state pictures per element use ids Identity through
                                // Identity+3, so the next element's Identity must be at least 4
                                // higher or its ids will clash with these.
                                byte[] image = Converter.PngToGe2(Properties.Resources.Выключатель_3, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.Выключатель_1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.Выключатель, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.Выключатель_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Same four-picture pattern as above, but with the resource order _2, _1,
                        // base, _3 at ids +0 to +3, which differs from the order used for the
                        // switch.
                        case "ТТ":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.ТТ_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.ТТ_1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.ТТ, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.ТТ_3, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Uses the same _3, _1, base, _2 order as the switch in this group, at ids
                        // Identity to Identity+3.
                        case "Разъединитель":
                           {
                                byte[] image = Converter.PngToGe2(Properties.Resources.Разъединитель_3, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.Разъединитель_1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.Разъединитель, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.Разъединитель_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Uses the _2, _1, base, _3 order, like the current transformer, at ids
                        // Identity to Identity+3.
                        case "Земля":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.Земля_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.Земля_1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.Земля, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.Земля_3, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Also uses the _2, _1, base, _3 order, so each element in this group
                        // reserves four consecutive ids.
                        case "Нагрузка":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.Нагрузка_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.Нагрузка_1, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.Нагрузка, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.Нагрузка_3, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                    }
                }
                else if (shape.Template.Description == "Динамический элемент")
                {
                    // As in the group above, a dynamic element whose template name matches no case
                    // adds no pictures.
                    switch (shape.Template.Name)
                    {
                        case "Разъединитель":
                            {
                                // For dynamic elements the order is OFF, ON, intermediate position
                                // and FAULT at ids +0 to +3, so the offset of each state image is
                                // what ties it to a device state.
                                byte[] image = Converter.PngToGe2(Properties.Resources.DISCONNECTOR_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.DISCONNECTOR_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.DISCONNECTOR_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.DISCONNECTOR_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Same OFF, ON, intermediate and FAULT order at ids +0 to +3 as the
                        // disconnector case, so the device can use one rule for every dynamic
                        // element type.
                        case "Выключатель":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.BREAKER_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.BREAKER_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.BREAKER_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.BREAKER_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Four state pictures again, at Identity to Identity+3, in the OFF, ON,
                        // intermediate, FAULT order.
                        case "Втычной контакт":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.PLUG_CONTACT_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.PLUG_CONTACT_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.PLUG_CONTACT_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.PLUG_CONTACT_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Same four-state layout; the shape must again be a RectangleBase for the
                        // size casts to succeed.
                        case "Автоматический выключатель":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.CIRCUIT_BREAKER_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.CIRCUIT_BREAKER_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.CIRCUIT_BREAKER_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.CIRCUIT_BREAKER_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Same four-state layout at Identity to Identity+3.
                        case "Выключатель нагрузки":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.LOAD_BREAK_SWITCH_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.LOAD_BREAK_SWITCH_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.LOAD_BREAK_SWITCH_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.LOAD_BREAK_SWITCH_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                        // Last dynamic case; it also takes four ids, from Identity to Identity+3.
                        case "Тележка измерения напряжения":
                            {
                                byte[] image = Converter.PngToGe2(Properties.Resources.VOLTAGE_MEASUREMENT_CART_OFF, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                                image = Converter.PngToGe2(Properties.Resources.VOLTAGE_MEASUREMENT_CART_ON, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));

                                image = Converter.PngToGe2(Properties.Resources.VOLTAGE_MEASUREMENT_CART_INTER_POS, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 2), image));

                                image = Converter.PngToGe2(Properties.Resources.VOLTAGE_MEASUREMENT_CART_FAULT, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                                this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 3), image));
                            }
                            break;
                    }
                }
                else if (shape.Template.Description == "Основной элемент")
                {
                    // Main elements get two images, normal and active, at Identity and Identity+1;
                    // a wide shape uses the same horizontal image for both, and a tall or square
                    // one uses separate normal and active images.
                    byte[] image = new byte[0];
                    // The test is strictly greater, so a 120x40 shape takes the horizontal image
                    // for both ids, while a 40x40 or 40x120 shape takes BUTTON11 at Identity and
                    // BUTTON_ACTIVE at Identity+1.
                    if (((RectangleBase)shape).Width > ((RectangleBase)shape).Height)
                    {
                        // Main elements go through ButtonToGe2 rather than PngToGe2, which the
                        // picture elements use.
                        image = Converter.ButtonToGe2(Properties.Resources.button_new_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                        this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                        image = Converter.ButtonToGe2(Properties.Resources.button_new_2, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                        this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));
                    }
                    else
                    {
                        image = Converter.ButtonToGe2(Properties.Resources.BUTTON11, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                        this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));

                        image = Converter.ButtonToGe2(Properties.Resources.BUTTON_ACTIVE, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                        this.IDE.Add(new BlockIDE().GetValues((ushort)(shape.Identity + 1), image));
                    }
                }
                else
                {
                    // Any other template gets a single image taken from the shape's own picture,
                    // at its Identity only.
                    byte[] image = Converter.PngToGe2(shape.Image.Image, new Size(((RectangleBase)shape).Width, ((RectangleBase)shape).Height));
                    // Even this fallback casts to RectangleBase to get the target size, and it
                    // reserves just one id, so the next element may use Identity+1.
                    this.IDE.Add(new BlockIDE().GetValues(shape.Identity, image));
                }
            }
            // Each element can add several images with consecutive ids (Identity, Identity+1 and
            // so on), so the list is sorted by id here so that IDE blocks and the IDD directory
            // built from them come out in ascending id order.
            this.IDE = this.IDE.OrderBy(ide => ide.Id).ToList();
            ///////////////////////////////////////////////BLOCK IDE END///////////////////////////////////////////////////////

            ///////////////////////////////////////////////BLOCK IDG START/////////////////////////////////////////////////////
            //BLOCK IDG
            try
            {
                // Runs after the IDE list has been sorted, and only one IDG block is added per
                // call; the whole diagram collection and the shared Info go into it.
                this.IDG.Add(new BlockIDG().GetValues(saveCollection, Info));
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка при получении данных блока IDG в классе BinFileStruct методе GetValues().", ex);
            }
            ////////////////////////////////////////////////BLOCK IDG END /////////////////////////////////////////////////////

            /////////////////////////////////////////////////BLOCK IDM START ////////////////////////////////////////////////////
            //BLOCK IDM
            this.IDM.Add(new BlockIDM());
            // By this point GM, IDE and IDG are filled, and passing this gives the IDM builder
            // access to them; the IDD directory is still empty here.
            try
            {
                // Passes the index of the block just added, which is 0 as only one IDM block is
                // built, along with this whole structure.
                this.IDM[this.IDM.Count - 1].GetValues(this, this.IDM.Count - 1, saveCollection, Info);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка при получении данных блока IDM в классе BinFileStruct методе GetValues().", ex);
            }
            ////////////////////////////////////////////////BLOCK IDM END //////////////////////////////////////////////////////

            //Добавление в блок IDT, если есть элемент "Таймер"
            if (mInfo.NeedBlockIDT)
            {
                // The IDT block is added only when the diagram info reports a timer element.
                // Otherwise the IDT list stays empty and the directory built next gets no IDT
                // entries.
                this.IDT.Add(new BlockIDT());
                // The IDT list is indexed with the IDM count minus one; since exactly one IDM
                // block is added above, this is index 0, the block just added to IDT.
                this.IDT[this.IDM.Count - 1].GetValues(this, mInfo, 0);
            }

            ///////////////////////////////////////////////////BLOCK IDD START /////////////////////////////////////////////////
            //BLOCK IDD
            IDD.GetValues(this);
            ////////////////////////////////////////////////////BLOCK IDD END/////////////////////////////////////////////////
        }
        #endregion
    }
}
