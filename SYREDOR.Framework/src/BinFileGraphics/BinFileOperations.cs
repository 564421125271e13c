/*
 * Converts a device menu-and-graphics binary image to and from an in-memory BinFileStruct.
 * StructToBytes walks the structure in file order and writes each field with a BinaryWriter: the
 * GM header, the IDD directory, IDM menu blocks, IDG graphics blocks, IDT text-line blocks and raw
 * IDE blocks. It pads parts of each menu block to 16-byte boundaries and appends a two-byte CRC.
 * BytesToStruct reads the same order back. Each block starts with a 16-bit id and a 32-bit size
 * that counts those six header bytes, and the id read after a block decides which kind comes next.
 * The directory is parsed on a background task that is joined before the result is returned, and
 * ReadBlock caps every body read at the bytes left in the stream.
 */
namespace SYREDOR.Framework.BinFileGraphics
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Unicon.Common.Connection;

    /// <summary>
    /// Stateless helpers: all state lives in the BinFileStruct passed in or returned.
    /// </summary>
    public static class BinFileOperations
    {

        /// <summary>
        /// Структура в массив байт
        /// </summary>
        public static byte[] StructToBytes(BinFileStruct binFile)
        {
            // Every field goes out through BinaryWriter, so multi-byte numbers are little-endian
            // and each value's width follows its property type. The write order here is the layout
            // BytesToStruct expects.
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The GM header comes first: Gm, its size, a reserve area and the version
                    // bytes. The reader takes these back as a fixed 2 + 2 + 16 + 44 = 64 bytes.
                    bw.Write(binFile.GM.Gm);
                    bw.Write(binFile.GM.BlockSize);
                    bw.Write(binFile.GM.Reserv);
                    bw.Write(binFile.GM.Version);
                    // Directory block: its id and size, then each key/value pair of the IDM, IDG,
                    // IDT and IDE maps, in that order and in each map's enumeration order, key
                    // before value.
                    bw.Write(binFile.IDD.Id);
                    bw.Write(binFile.IDD.BlockSize);
                    foreach (var pair in binFile.IDD.IDM)
                    {
                        bw.Write(pair.Key);
                        bw.Write(pair.Value);
                    }
                    foreach (var pair in binFile.IDD.IDG)
                    {
                        bw.Write(pair.Key);
                        bw.Write(pair.Value);
                    }
                    foreach (var pair in binFile.IDD.IDT)
                    {
                        bw.Write(pair.Key);
                        bw.Write(pair.Value);
                    }
                    foreach (var pair in binFile.IDD.IDE)
                    {
                        bw.Write(pair.Key);
                        bw.Write(pair.Value);
                    }
                    // Reserv fills the directory after its entries. The reader sizes it as the
                    // body bytes left over after six bytes per entry.
                    bw.Write(binFile.IDD.Reserv);
                    // Each IDM block is written as a header, article entries, menu entries, string
                    // entries with their child items, and then the padded data areas. The index
                    // idm also selects the matching InfoList entry below, so a non-null InfoList
                    // needs at least as many entries as IDM.
                    for (int idm = 0; idm < binFile.IDM.Count; idm++)
                    {
                        BlockIDM blockIdm = binFile.IDM[idm];
                        bw.Write(blockIdm.Id);
                        bw.Write(blockIdm.BlockSize);
                        // Article entries hold id, size and offset only; the article texts
                        // themselves are written at the very end of the block.
                        foreach (TypeArticle article in blockIdm.Articles)
                        {
                            bw.Write(article.Id);
                            bw.Write(article.Size);
                            bw.Write(article.Offset);
                        }
                        // All menu headers follow the articles directly. The reader scans article
                        // and menu entries from the front until it meets the first word that is
                        // neither.
                        foreach (TypeMenu menu in blockIdm.Menus)
                        {
                            bw.Write(menu.Id);
                            bw.Write(menu.StringsCount);
                            bw.Write(menu.Offset);
                            bw.Write(menu.Command);
                            bw.Write(menu.Type);
                            bw.Write(menu.Reserv);
                        }

                        // The first menu is handled apart from the rest, and its string entries
                        // are written in ascending order of Value. Menus must therefore hold at
                        // least one menu in every block.
                        var strings = blockIdm.Menus[0].Strings.OrderBy(x => x.Value);
                        foreach (TypeString item in strings)
                        {
                            bw.Write(item.Id);
                            bw.Write(item.Count);
                            bw.Write(item.Offset);
                            bw.Write(item.AddressSubMenu);
                            bw.Write(item.Reserv);
                        }
                        
                        // Child items of the first menu's strings are grouped per string as texts,
                        // then numbers, then lists. They follow the Strings list order as stored,
                        // not the sorted order used just above.
                        foreach (TypeString typeString in blockIdm.Menus[0].Strings)
                        {
                            foreach (TypeText typeText in typeString.Texts)
                            {
                                bw.Write(typeText.Id);
                                bw.Write(typeText.Size);
                                bw.Write(typeText.Offset);
                                bw.Write(typeText.Count);
                                bw.Write(typeText.Position);
                                bw.Write(typeText.ShowCount);
                                bw.Write(typeText.Reserv);
                            }
                            foreach (TypeNumber typeNumber in typeString.Numbers)
                            {
                                bw.Write(typeNumber.Id);
                                bw.Write(typeNumber.Size);
                                bw.Write(typeNumber.OffsetData);
                                bw.Write(typeNumber.Position);
                                bw.Write(typeNumber.Property);
                                bw.Write(typeNumber.Reserv);
                            }
                            foreach (TypeList typeList in typeString.Lists)
                            {
                                bw.Write(typeList.Id);
                                bw.Write(typeList.Size);
                                bw.Write(typeList.Offset);
                                bw.Write(typeList.OffsetData);
                                bw.Write(typeList.Mask);
                                bw.Write(typeList.Count);
                                bw.Write(typeList.StringSize);
                                bw.Write(typeList.Position);
                                bw.Write(typeList.Property);
                                bw.Write(typeList.Reserv);
                            }
                        }

                        // For menus from index 1 on, each menu's string entries are written, then
                        // the text items of those strings. Numbers and lists are written only for
                        // the first menu.
                        for (int i = 1; i < blockIdm.Menus.Count; i++)
                        {
                            foreach (TypeString item in blockIdm.Menus[i].Strings)
                            {
                                bw.Write(item.Id);
                                bw.Write(item.Count);
                                bw.Write(item.Offset);
                                bw.Write(item.AddressSubMenu);
                                bw.Write(item.Reserv);
                            }

                            foreach (var typeString in blockIdm.Menus[i].Strings)
                            {
                                foreach (TypeText typeText in typeString.Texts)
                                {
                                    bw.Write(typeText.Id);
                                    bw.Write(typeText.Size);
                                    bw.Write(typeText.Offset);
                                    bw.Write(typeText.Count);
                                    bw.Write(typeText.Position);
                                    bw.Write(typeText.ShowCount);
                                    bw.Write(typeText.Reserv);
                                }
                            }
                        }
                        // Pads with zeros so the stream length, counted from the start of the
                        // whole file, becomes a multiple of 16. For example, a length of 1000
                        // leaves 1000 % 16 = 8, so 8 zero bytes bring it to 1008. An aligned
                        // length adds nothing.
                        if (bw.BaseStream.Length%16 != 0)
                        {
                            long len = 16 - (bw.BaseStream.Length%16);
                            bw.Write(new byte[len]);
                        }
                        // Result-menu data comes from this block's InfoList entry. When InfoList
                        // is null, or that entry's Values is null, the shared Info values are used
                        // instead.
                        var resultMenuFiles = binFile.InfoList?[idm].ResultMenuFile.Values == null ? binFile.Info.ResultMenuFile.Values : binFile.InfoList[idm].ResultMenuFile.Values;
                        foreach (var b in resultMenuFiles)
                        {
                            // Each value is turned into bytes by Converter.DecodeString and
                            // written as is, with no separator or length between values.
                            byte[] dec = Converter.DecodeString(b);
                            bw.Write(dec);
                        }
                        // Realigns to 16 bytes before the menu texts.
                        if (bw.BaseStream.Length % 16 != 0)
                        {
                            long len = 16 - (bw.BaseStream.Length % 16);
                            bw.Write(new byte[len]);
                        }
                        // Writes the text strings of the menus from index 1 on, encoded in code
                        // page 1251 at one byte per character. They come in the same menu, string
                        // and item order as their text items above; the first menu's texts are not
                        // written here.
                        for (int i = 1; i < blockIdm.Menus.Count; i++)
                        {
                            foreach (TypeString typeString in blockIdm.Menus[i].Strings)
                            {
                                foreach (TypeText typeText in typeString.Texts)
                                {
                                    bw.Write(System.Text.Encoding.GetEncoding(1251).GetBytes(typeText.Text));
                                }
                            }
                        }
                        // Aligns again before the article texts, which are written in article
                        // order and end the block without further padding.
                        if (bw.BaseStream.Length % 16 != 0)
                        {
                            long len = 16 - (bw.BaseStream.Length % 16);
                            bw.Write(new byte[len]);
                        }
                        foreach (TypeArticle article in blockIdm.Articles)
                        {
                            bw.Write(System.Text.Encoding.GetEncoding(1251).GetBytes(article.Text));
                        }
                    }
                    // Graphics blocks: the header, then the elements grouped by kind (backgrounds,
                    // texts, images, lines, rectangles, circles) whatever their order when read,
                    // then the Reserv tail.
                    foreach (var blockIdg in binFile.IDG)
                    {
                        bw.Write(blockIdg.Id);
                        bw.Write(blockIdg.BlockSize);

                        foreach (ElementBackground elementBackground in blockIdg.Elements.Backgrounds)
                        {
                            bw.Write(elementBackground.Id);
                            bw.Write(elementBackground.BlockSize);
                            bw.Write(elementBackground.Color);
                            bw.Write(elementBackground.ColorLine);
                            bw.Write(elementBackground.ColorText);
                            bw.Write(elementBackground.ColorState1);
                            bw.Write(elementBackground.ColorState2);
                            bw.Write(elementBackground.ColorState3);
                        }
                        foreach (ElementText elementText in blockIdg.Elements.Texts)
                        {
                            bw.Write(elementText.Id);
                            bw.Write(elementText.BlockSize);
                            bw.Write(elementText.X);
                            bw.Write(elementText.Y);
                            bw.Write(elementText.Count);
                            bw.Write(elementText.MenuResultPosition);
                            bw.Write(elementText.MenuResultPositionColor);
                            bw.Write(elementText.Color);
                        }
                        foreach (ElementImage elementImage in blockIdg.Elements.Images)
                        {
                            bw.Write(elementImage.Id);
                            bw.Write(elementImage.BlockSize);
                            bw.Write(elementImage.X);
                            bw.Write(elementImage.Y);
                            bw.Write(elementImage.IsButtonAndRotation);
                            bw.Write(elementImage.Address);
                            bw.Write(elementImage.Value);
                            bw.Write(elementImage.MenuResultPositionColor);
                        }
                        foreach (ElementLine elementLine in blockIdg.Elements.Lines)
                        {
                            bw.Write(elementLine.Id);
                            bw.Write(elementLine.BlockSize);
                            bw.Write(elementLine.X);
                            bw.Write(elementLine.Y);
                            bw.Write(elementLine.Rotation);
                            bw.Write(elementLine.Width);
                            bw.Write(elementLine.MenuResultPositionColor);
                            bw.Write(elementLine.Length);
                            bw.Write(elementLine.Color);
                        }
                        foreach (ElementRectangle elementRectangle in blockIdg.Elements.Rectangles)
                        {
                            bw.Write(elementRectangle.Id);
                            bw.Write(elementRectangle.BlockSize);
                            bw.Write(elementRectangle.X);
                            bw.Write(elementRectangle.Y);
                            bw.Write(elementRectangle.Reserv);
                        }
                        foreach (ElementCircle elementCorcle in blockIdg.Elements.Circles)
                        {
                            bw.Write(elementCorcle.Id);
                            bw.Write(elementCorcle.BlockSize);
                            bw.Write(elementCorcle.X);
                            bw.Write(elementCorcle.Y);
                            bw.Write(elementCorcle.Reserv1);
                            bw.Write(elementCorcle.Width);
                            bw.Write(elementCorcle.Reserv2);
                            bw.Write(elementCorcle.Radius);
                            bw.Write(elementCorcle.Reserv3);
                        }
                        bw.Write(blockIdg.Reserv);
                    }
                    // Text-line blocks: the 1251 bytes of TextsInLine, then Reserv. The reader
                    // sizes Reserv to the zeros trimmed off the end, so the written block comes
                    // back to its read length.
                    foreach (var blockIdt in binFile.IDT)
                    {
                        bw.Write(blockIdt.Id);
                        bw.Write(blockIdt.BlockSize);
                        bw.Write(System.Text.Encoding.GetEncoding(1251).GetBytes(blockIdt.TextsInLine));
                        bw.Write(blockIdt.Reserv);
                    }
                    // IDE blocks are written only as their stored Bytes; no separate id or size is
                    // written here.
                    foreach (var blockIde in binFile.IDE)
                    {
                        bw.Write(blockIde.Bytes);
                    }


                    // Two extra bytes at the end make room for the checksum. ms.ToArray() fills
                    // everything before them, and the last two stay zero until the CRC is placed.
                    byte[] resultData = new byte[bw.BaseStream.Length + 2];
                    Array.Copy(ms.ToArray(), 0, resultData, 0, ms.Length);


                    byte[] crc = CRC16.GetModbusCrc16(resultData);

                    // CalcCrcFast covers every byte except the two trailing slots.
                    ushort crcFast = CRC16.CalcCrcFast(resultData, resultData.Length - 2);

                    // The checksum is stored high byte first; for example, 0xA1B2 becomes A1 then
                    // B2.
                    resultData[resultData.Length - 2] = Common.HIBYTE(crcFast);
                    resultData[resultData.Length - 1] = Common.LOBYTE(crcFast);
                    return resultData;
                }
            }
        }

        /// <summary>
        /// Массив байт в структуру
        /// </summary>
        public static BinFileStruct BytesToStruct(byte[] readBytes)
        {
            // Parses a whole image in one pass. Each block kind is read by a loop that runs while
            // the current 16-bit id falls in that kind's range, so blocks must appear as IDM, then
            // IDG, then IDT, then IDE. The first id outside those ranges is kept as the CRC.
            BinFileStruct binFile = new BinFileStruct();
            // The input is copied into a fresh stream positioned at its start; disposing the
            // reader at the end of the using block also disposes this stream.
            MemoryStream stream = new MemoryStream();
            stream.Write(readBytes, 0, readBytes.Length);
            stream.Position = 0;
            using (BinaryReader br = new BinaryReader(stream))
            {
                // PeekChar returns -1 at the end of the stream. After the CRC word of an image
                // with no trailing bytes the stream is at its end, so the body runs once.
                while (br.PeekChar() > -1)
                {
                    #region GM

                    // The GM header is read as a fixed 64-byte layout; reading does not depend on
                    // the BlockSize stored in it.
                    binFile.GM.Gm = br.ReadBytes(2);
                    binFile.GM.BlockSize = br.ReadUInt16();
                    binFile.GM.Reserv = br.ReadBytes(16);
                    binFile.GM.Version = br.ReadBytes(44);

                    #endregion

                    #region IDD

                    // The directory size counts its own 6 header bytes, hence the BlockSize - 6
                    // body.
                    binFile.IDD.Id = br.ReadUInt16();
                    binFile.IDD.BlockSize = br.ReadInt32();
                    byte[] bytesIDD = ReadBlock(br, binFile.IDD.BlockSize - 6);
                    // The directory body is decoded on a thread-pool task while the main thread
                    // goes on reading the menu blocks. The task writes only the binFile.IDD maps
                    // and Reserv, and t.Wait() below joins it before the result is returned.
                    var t = Task.Run(() =>
                    {
                        // The body is split into 16-bit words, built from consecutive byte pairs
                        // in the machine's byte order.
                        ushort[] idmsBytes = new ushort[bytesIDD.Length/2];
                        for (int i = 0, j = 0; i < bytesIDD.Length; i += 2, j++)
                        {
                            idmsBytes[j] = BitConverter.ToUInt16(new byte[] {bytesIDD[i], bytesIDD[i + 1]}, 0);
                        }
                        // Entries are three words each: a block id, then two words whose bytes are
                        // joined, first word first, into an Int32 value. For example, words
                        // 0x0101, 0x0040, 0x0000 give IDM[0x101] = 0x40 on a little-endian
                        // machine.
                        for (int i = 0; i < idmsBytes.Length; i += 3)
                        {
                            var b0 = BitConverter.GetBytes(idmsBytes[i + 1]);
                            var b1 = BitConverter.GetBytes(idmsBytes[i + 2]);
                            ushort addr = idmsBytes[i];
                            // The id decides the map: 256–511 goes to IDM, 512–766 to IDG, exactly
                            // 0x303 (771) to IDT, and the other ids in 767–1000 to IDE. 0x303 lies
                            // inside the IDE range but is tested first, so it always lands in IDT.
                            if (addr > 255 && addr < 512)
                                binFile.IDD.IDM.Add(addr,BitConverter.ToInt32(b0.Concat(b1).ToArray(),0));
                            else if (addr >= 512 && addr < 767)
                                binFile.IDD.IDG.Add(addr, BitConverter.ToInt32(b0.Concat(b1).ToArray(), 0));
                            else if (addr == 0x303)
                                binFile.IDD.IDT.Add(addr, BitConverter.ToInt32(b0.Concat(b1).ToArray(), 0));
                            else if (addr >= 767 && addr <= 1000)
                                binFile.IDD.IDE.Add(addr, BitConverter.ToInt32(b0.Concat(b1).ToArray(), 0));
                            else
                            {
                                // The first id outside every range ends the entries. Reserv is
                                // sized to the body bytes left after six per entry; for example, a
                                // 100-byte body with 10 entries leaves 40 bytes. If every entry
                                // matches, Reserv is not set here.
                                binFile.IDD.Reserv = new byte[bytesIDD.Length - ((binFile.IDD.IDM.Count * 6) +
                                                                                 (binFile.IDD.IDG.Count * 6) +
                                                                                 (binFile.IDD.IDT.Count * 6) +
                                                                                 (binFile.IDD.IDE.Count * 6))];
                                break;
                            }
                        }
                    });
                    #endregion

                    #region IDM
                    // Reads the next block id. Every loop below leaves the following id in tmp, so
                    // the value carries from one block kind to the next.
                    ushort tmp = br.ReadUInt16();
                    while (tmp >= 0x100 && tmp < 0x200)
                    {
                        // Each IDM block is appended first and then filled through its index.
                        binFile.IDM.Add(new BlockIDM());
                        int index = binFile.IDM.Count - 1;
                        binFile.IDM[index].Id = tmp;
                        binFile.IDM[index].BlockSize = br.ReadInt32();
                        // The body excludes the 6-byte id and size header.
                        byte[] bytes = ReadBlock(br, binFile.IDM[index].BlockSize - 6);

                        // These scratch lists gather the child items of the string being read and
                        // the strings of the menu being read. Each finished object gets copies of
                        // them, and the lists are then cleared, so no two objects share a list.
                        var strings = new System.Collections.Generic.List<TypeString>();
                        var texts = new System.Collections.Generic.List<TypeText>();
                        var lists = new System.Collections.Generic.List<TypeList>();
                        var numbers = new System.Collections.Generic.List<TypeNumber>();

                        // Offsets stored in entries count words from the start of the block,
                        // including its 3-word header. A stored offset v is therefore word v - 3
                        // of this array, or byte v * 2 - 6 of bytes.
                        var wordsIDM = new ushort[bytes.Length / 2];
                        for (int i = 0, j = 0; i < bytes.Length; i += 2, j++)
                        {
                            wordsIDM[j] = BitConverter.ToUInt16(new byte[] {bytes[i], bytes[i + 1]}, 0);
                        }

                        // Scans article and menu entries from the front of the body, with i
                        // advancing by each entry's length. The first word that is neither id ends
                        // the scan.
                        for (int i = 0; i < wordsIDM.Length;)
                        {
                            // Article entry, 4 words: id, text size in bytes, and two offset words
                            // OR-ed into one value. For example, offset 20 puts the text at byte
                            // 20 * 2 - 6 = 34, and the text is decoded from code page 1251.
                            if (wordsIDM[i] == 0x3E9) 
                            {
                                byte[] s = new byte[(int)wordsIDM[i + 1]];
                                int offset = ((wordsIDM[i + 2] | wordsIDM[i + 3]) * 2) - 6;
                                Array.Copy(bytes, offset, s, 0, s.Length);
                                // PositionInBlockIDM = i + 3 turns the array index back into the
                                // block-relative word count used by stored offsets.
                                binFile.IDM[index].Articles.Add(
                                    new TypeArticle
                                    {
                                        Id = wordsIDM[i],
                                        Size = wordsIDM[i + 1],
                                        Offset = (ushort)(wordsIDM[i + 2] | wordsIDM[i + 3]),
                                        Text = System.Text.Encoding.GetEncoding(1251).GetString(s),
                                        PositionInBlockIDM = i + 3
                                    });
                                // An article entry is 4 words long.
                                i += 4;
                            }
                            else if (wordsIDM[i] == 0x3EA) 
                            {
                                // Menu entry: its string entries start at the stored offset minus
                                // the 3 header words.
                                int offset = (wordsIDM[i + 2] | wordsIDM[i + 3])-3;
                                
                                ushort countInLine = (wordsIDM[i + 1]);
                                // Reads as many string entries as the menu's count word says. Each
                                // string entry is 10 words, hence offset += 10 after each one.
                                for (int k = 0; k < countInLine; k++)
                                {
                                    // String entry (0x3EB) layout: id, count of child items, child
                                    // offset, a 32-bit submenu address from words 4 and 5 with the
                                    // low word first, and four reserve words.
                                    if (wordsIDM[offset] == 0x3EB)
                                    {
                                        // The child items of this string begin at their own
                                        // block-relative offset, converted to an array index the
                                        // same way.
                                        int offsetDoStrings = (wordsIDM[offset + 2] | wordsIDM[offset + 3]) - 3;
                                        ushort countDoStrungs = (wordsIDM[offset + 1]);
                                        if (countDoStrungs > 0)
                                        {
                                            for (int z = 0; z < countDoStrungs; z++)
                                            {
                                                if (wordsIDM[offsetDoStrings] == 0x3EC)
                                                {
                                                    // Text item, 8 words. The number of bytes copied for
                                                    // its text comes from word 6 (ShowCount), not word 1
                                                    // (Size).
                                                    byte[] s1 = new byte[(int)wordsIDM[offsetDoStrings + 6]];
                                                    int offset1 = ((wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]) * 2) - 6;
                                                    Array.Copy(bytes, offset1, s1, 0, s1.Length);

                                                    // PositionInBlockIDM here is a byte position from
                                                    // the block start: the array index times 2, plus the
                                                    // 6 header bytes.
                                                    texts.Add(new TypeText
                                                    {
                                                        Id = wordsIDM[offsetDoStrings],
                                                        Size = wordsIDM[offsetDoStrings + 1],
                                                        Offset = (ushort)(wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]),
                                                        Count = wordsIDM[offsetDoStrings + 4],
                                                        Position = wordsIDM[offsetDoStrings + 5],
                                                        ShowCount = wordsIDM[offsetDoStrings + 6],
                                                        Reserv = new byte[] {Common.LOBYTE(wordsIDM[offsetDoStrings + 7]), Common.HIBYTE(wordsIDM[offsetDoStrings + 7])},
                                                        Text = System.Text.Encoding.GetEncoding(1251).GetString(s1),
                                                        PositionInBlockIDM = offsetDoStrings * 2 + 6
                                                    });
                                                    // A text item takes 8 words.
                                                    offsetDoStrings += 8;
                                                }
                                                else if (wordsIDM[offsetDoStrings] == 0x3ED)
                                                {
                                                    // List item, 12 words. Count items of StringSize
                                                    // bytes each are read as one run at the list's
                                                    // offset.
                                                    byte[] s2 = new byte[(int)wordsIDM[offsetDoStrings + 7] * wordsIDM[offsetDoStrings + 8]];
                                                    int offset2 = ((wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]) * 2) - 6;
                                                    Array.Copy(bytes, offset2, s2, 0, s2.Length);
                                                    var items = new System.Collections.Generic.List<string>();
                                                    string str = System.Text.Encoding.GetEncoding(1251).GetString(s2);
                                                    for (int itemIndex = 0; itemIndex < wordsIDM[offsetDoStrings + 7]; itemIndex++)
                                                    {
                                                        // Code page 1251 maps one byte to one character, so
                                                        // character positions equal byte positions. For
                                                        // example, Count 3 and StringSize 8 read 24 bytes
                                                        // and cut items at 0, 8 and 16.
                                                        items.Add(str.Substring(itemIndex * wordsIDM[offsetDoStrings + 8], wordsIDM[offsetDoStrings + 8]));
                                                    }
                                                    
                                                    lists.Add(new TypeList
                                                    {
                                                        Id = wordsIDM[offsetDoStrings],
                                                        Size = wordsIDM[offsetDoStrings + 1],
                                                        Offset = (ushort)(wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]),
                                                        OffsetData = (ushort)(wordsIDM[offsetDoStrings + 4] | wordsIDM[offsetDoStrings + 5]),
                                                        Mask = wordsIDM[offsetDoStrings + 6],
                                                        Count = wordsIDM[offsetDoStrings + 7],
                                                        StringSize = wordsIDM[offsetDoStrings + 8],
                                                        Position = wordsIDM[offsetDoStrings + 9],
                                                        Property = wordsIDM[offsetDoStrings + 10],
                                                        Reserv = new byte[] {Common.LOBYTE(wordsIDM[offsetDoStrings + 11]), Common.HIBYTE(wordsIDM[offsetDoStrings + 11])},
                                                        Items = items,
                                                        PositionInBlockIDM = offsetDoStrings * 2 + 6
                                                    });
                                                    // A list item takes 12 words.
                                                    offsetDoStrings += 12;
                                                }
                                                else if (wordsIDM[offsetDoStrings] >= 0x3EE && wordsIDM[offsetDoStrings] <= 0x3F7)
                                                {
                                                    // Number item (ids 0x3EE to 0x3F7), 8 words: size,
                                                    // data offset, position, property and two reserve
                                                    // words.
                                                    byte[] s3 = new byte[(int)wordsIDM[offsetDoStrings + 1]];
                                                    int offset3 = ((wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]) * 2) - 6;
                                                    Array.Copy(bytes, offset3, s3, 0, s3.Length);

                                                    numbers.Add(new TypeNumber
                                                    {
                                                        Id = wordsIDM[offsetDoStrings],
                                                        Size = wordsIDM[offsetDoStrings + 1],
                                                        OffsetData = (ushort)(wordsIDM[offsetDoStrings + 2] | wordsIDM[offsetDoStrings + 3]),
                                                        Position = wordsIDM[offsetDoStrings + 4],
                                                        Property = wordsIDM[offsetDoStrings + 5],
                                                        Reserv = new byte[]
                                                        {
                                                            Common.LOBYTE(wordsIDM[offsetDoStrings + 6]), Common.HIBYTE(wordsIDM[offsetDoStrings + 6]), Common.LOBYTE(wordsIDM[offsetDoStrings + 7]), Common.HIBYTE(wordsIDM[offsetDoStrings + 7])
                                                        },
                                                        PositionInBlockIDM = offsetDoStrings * 2 + 6
                                                    });
                                                    
                                                    offsetDoStrings += 8;
                                                }
                                            }
                                            // The string takes copies of the items gathered for
                                            // it. Its 32-bit AddressSubMenu is later compared with
                                            // menu positions.
                                            strings.Add(new TypeString
                                            {
                                                Id = wordsIDM[offset],
                                                Count = wordsIDM[offset + 1],
                                                Offset = (ushort)(wordsIDM[offset + 2] | wordsIDM[offset + 3]),
                                                AddressSubMenu = (uint)wordsIDM[offset + 4] | ((uint)wordsIDM[offset + 5] << 16),
                                                Reserv = new byte[]
                                                {
                                                  Common.LOBYTE(wordsIDM[offset + 6]), Common.HIBYTE(wordsIDM[offset + 6]), Common.LOBYTE(wordsIDM[offset + 7]), Common.HIBYTE(wordsIDM[offset + 7]), Common.LOBYTE(wordsIDM[offset + 8]), Common.HIBYTE(wordsIDM[offset + 8]), Common.LOBYTE(wordsIDM[offset + 9]), Common.HIBYTE(wordsIDM[offset + 9])
                                                },
                                                Texts = new System.Collections.Generic.List<TypeText>(texts),
                                                Lists = new System.Collections.Generic.List<TypeList>(lists),
                                                Numbers = new System.Collections.Generic.List<TypeNumber>(numbers),
                                                PositionInBlockIDM = offset + 3
                                            });
                                            // Clearing makes the next string start with no items.
                                            texts.Clear();
                                            lists.Clear();
                                            numbers.Clear();
                                            offset += 10;
                                        }
                                        else
                                        {
                                            // A string whose count word is zero gets empty item
                                            // lists; here PositionInBlockIDM is stored as offset *
                                            // 2 + 6.
                                            strings.Add(new TypeString
                                            {
                                                Id = wordsIDM[offset],
                                                Count = wordsIDM[offset + 1],
                                                Offset = (ushort)(wordsIDM[offset + 2] | wordsIDM[offset + 3]),
                                                AddressSubMenu = (uint)wordsIDM[offset + 4] | ((uint)wordsIDM[offset + 5] << 16),
                                                Reserv = new byte[]
                                                {
                                                  Common.LOBYTE(wordsIDM[offset + 6]), Common.HIBYTE(wordsIDM[offset + 6]), Common.LOBYTE(wordsIDM[offset + 7]), Common.HIBYTE(wordsIDM[offset + 7]), Common.LOBYTE(wordsIDM[offset + 8]), Common.HIBYTE(wordsIDM[offset + 8]), Common.LOBYTE(wordsIDM[offset + 9]), Common.HIBYTE(wordsIDM[offset + 9])
                                                },
                                                Texts = new System.Collections.Generic.List<TypeText>(texts),
                                                Lists = new System.Collections.Generic.List<TypeList>(lists),
                                                Numbers = new System.Collections.Generic.List<TypeNumber>(numbers),
                                                PositionInBlockIDM = offset * 2 + 6
                                            });
                                            texts.Clear();
                                            lists.Clear();
                                            numbers.Clear();
                                            offset += 10;
                                        }
                                    }
                                }

                                // Menu entry fields: id, string count, offset, command, type and
                                // four reserve words. PositionInBlockIDM = i + 3 is the
                                // block-relative word position that string AddressSubMenu values
                                // are matched against below.
                                binFile.IDM[index].Menus.Add(new TypeMenu
                                {
                                    Id = wordsIDM[i],
                                    StringsCount = wordsIDM[i + 1],
                                    Offset = (ushort)(wordsIDM[i + 2] | wordsIDM[i + 3]),
                                    Command = wordsIDM[i + 4],
                                    Type = wordsIDM[i + 5],
                                    Reserv = new byte[]
                                    {
                                      Common.LOBYTE(wordsIDM[i + 6]), Common.HIBYTE(wordsIDM[i + 6]), Common.LOBYTE(wordsIDM[i + 7]), Common.HIBYTE(wordsIDM[i + 7]), Common.LOBYTE(wordsIDM[i + 8]), Common.HIBYTE(wordsIDM[i + 8]), Common.LOBYTE(wordsIDM[i + 9]), Common.HIBYTE(wordsIDM[i + 9])
                                    },
                                    Strings = new System.Collections.Generic.List<TypeString>(strings),
                                    PositionInBlockIDM = i + 3
                                });
                                // The strings were copied into the menu, so the list is cleared
                                // for the next menu.
                                strings.Clear();
                                // A menu entry is 10 words long.
                                i += 10;
                            }
                            else
                            {
                                // Links submenus once all menu entries are read. indexes maps a
                                // menu's position in Menus to the block index, and the dictionary
                                // keeps each position once even when several strings point to the
                                // same menu.
                                System.Collections.Generic.Dictionary<int, int> indexes = new System.Collections.Generic.Dictionary<int, int>();
                                foreach (TypeMenu typeMenu in binFile.IDM[index].Menus)
                                {
                                    // Only the first StringsCount strings of each menu are
                                    // checked, so Strings must hold at least that many.
                                    for (int j = 0; j < typeMenu.StringsCount; j++)
                                    {
                                        for (int k = 0; k < binFile.IDM[index].Menus.Count; k++)
                                        {
                                            TypeMenu typeMenuA = binFile.IDM[index].Menus[k];
                                            // A string points at a menu when its AddressSubMenu
                                            // equals that menu's PositionInBlockIDM. For example,
                                            // a menu entry at array word 7 has position 10 and is
                                            // matched by AddressSubMenu 10.
                                            if (typeMenuA.PositionInBlockIDM == typeMenu.Strings[j].AddressSubMenu)
                                            {
                                                typeMenu.Strings[j].Menu = typeMenuA;
                                                    indexes[k] = index;
                                            }
                                        }
                                    }
                                }
                                // Submenus hung on their strings leave the block's list, the last first, so
                                // the earlier positions stay valid.
                                foreach (int k in indexes.Keys.OrderByDescending(key => key))
                                {
                                    binFile.IDM[indexes[k]].Menus.RemoveAt(k);
                                }
                                // Leaves the scan, since the remaining words hold string and child
                                // entries already reached through offsets. Linking runs only when
                                // such a word is met, not when article and menu entries fill the
                                // body to its end.
                                break;
                            }
                        }

                        // Reads the next block id for the IDM loop or the kinds after it.
                        tmp = br.ReadUInt16();
                    }

                    #endregion

                    #region IDG
                    // Graphics blocks use ids 0x200 to 0x2FF.
                    while (tmp >= 0x200 && tmp < 0x300)
                    {
                        binFile.IDG.Add(new BlockIDG());
                        int index = binFile.IDG.Count - 1;
                        
                        binFile.IDG[index].Id = tmp;
                        binFile.IDG[index].BlockSize = br.ReadInt32();
                       
                        // PositionInFile sums the stored sizes of GM, IDD, every IDM block and the
                        // earlier IDG blocks, giving this block's byte offset. For example, 64 +
                        // 100 + (500 + 300) + 200 = 1164 for the second IDG block.
                        binFile.IDG[index].PositionInFile = binFile.GM.BlockSize + binFile.IDD.BlockSize + binFile.IDM.Sum(s => s.BlockSize) + binFile.IDG.Take(index).Sum(s => s.BlockSize);
                        // The body excludes the 6-byte header.
                        byte[] bytes = ReadBlock(br, binFile.IDG[index].BlockSize - 6);

                        var words = new ushort[bytes.Length / 2];
                        for (int i = 0, j = 0; i < bytes.Length; i += 2, j++)
                        {
                            words[j] = BitConverter.ToUInt16(new byte[] { bytes[i], bytes[i + 1] }, 0);
                        }

                        // Elements are fixed 8-word (16-byte) records scanned in file order, and
                        // the id word picks the kind. Diagramm = index + 1 numbers the graphics
                        // blocks from 1.
                        for (int i = 0; i < words.Length; i += 8)
                        {
                            if (words[i] == 0x2FF) 
                            {
                                // Background: its size word, then six color words.
                                binFile.IDG[index].Elements.Backgrounds.Add(new ElementBackground
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    Color = words[i + 2],
                                    ColorLine = words[i + 3],
                                    ColorText = words[i + 4],
                                    ColorState1 = words[i + 5],
                                    ColorState2 = words[i + 6],
                                    ColorState3 = words[i + 7],
                                    Diagramm = index + 1                                    
                                });                                
                            }
                            else if (words[i] == 0x300) 
                            {
                                // Line: if the low byte of word 4 is 0x01 it is stored as rotation
                                // 90, anything else as 0. The high byte of the same word is the
                                // width.
                                binFile.IDG[index].Elements.Lines.Add(new ElementLine
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    X = words[i + 2],
                                    Y = words[i + 3],
                                    Rotation = Common.LOBYTE(words[i + 4]) == 0x01 ? (byte)90 : (byte)0,
                                    Width = Common.HIBYTE(words[i + 4]),
                                    MenuResultPositionColor = words[i + 5],
                                    Length = words[i + 6],
                                    Color = words[i + 7],
                                    Diagramm = index + 1                                    
                                });
                            
                            }
                            else if (words[i] == 0x301) 
                            {
                                // Rectangle: position plus eight reserve bytes built from words 4
                                // to 7, low byte first.
                                binFile.IDG[index].Elements.Rectangles.Add(new ElementRectangle
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    X = words[i + 2],
                                    Y = words[i + 3],
                                    Reserv =
                                      new byte[]
                                      {
                                        Common.LOBYTE(words[i + 4]), Common.HIBYTE(words[i + 4]), Common.LOBYTE(words[i + 5]), Common.HIBYTE(words[i + 5]), Common.LOBYTE(words[i + 6]), Common.HIBYTE(words[i + 6]), Common.LOBYTE(words[i + 7]), Common.HIBYTE(words[i + 7])
                                      },
                                    Diagramm = index + 1

                                });
                            
                            }
                            else if (words[i] == 0x302) 
                            {
                                // Circle: reserve byte and width share word 4 as its low and high
                                // bytes; the radius is word 6.
                                binFile.IDG[index].Elements.Circles.Add(new ElementCircle
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    X = words[i + 2],
                                    Y = words[i + 3],
                                    Reserv1 = Common.LOBYTE(words[i + 4]),
                                    Width = Common.HIBYTE(words[i + 4]),
                                    Reserv2 = words[i + 5],
                                    Radius = words[i + 6],
                                    Reserv3 = words[i + 7],
                                    Diagramm = index + 1
                                });
                                
                            }
                            else if (words[i] == 0x303) 
                            {
                                // Text element: position, count, menu result position, its color
                                // position and the color.
                                binFile.IDG[index].Elements.Texts.Add(new ElementText
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    X = words[i + 2],
                                    Y = words[i + 3],
                                    Count = words[i + 4],
                                    MenuResultPosition = words[i + 5],
                                    MenuResultPositionColor = words[i + 6],
                                    Color = words[i + 7],
                                    Diagramm = index + 1
                                });
                                
                            }
                            else if (words[i] >= 0x304 && words[i] <= 0x3e8) 
                            {
                                // Ids 0x304 to 0x3E8 are images: position, a button/rotation word,
                                // address, value and a color position.
                                binFile.IDG[index].Elements.Images.Add(new ElementImage
                                {
                                    Id = words[i],
                                    BlockSize = words[i + 1],
                                    X = words[i + 2],
                                    Y = words[i + 3],
                                    IsButtonAndRotation = words[i + 4],
                                    Address = words[i + 5],
                                    Value = words[i + 6],
                                    MenuResultPositionColor = words[i + 7],
                                    Diagramm = index + 1
                                });
                               
                            }
                            else
                            {
                                // Any other id ends the elements, and Reserv is sized to the bytes
                                // left after 16 per element. For example, a 100-byte body with 5
                                // elements leaves 20. A body filled with elements to its end
                                // leaves Reserv unset here.
                                binFile.IDG[index].Reserv = new byte[bytes.Length - ((binFile.IDG[index].Elements.Backgrounds.Count * 16) +
                                                                 (binFile.IDG[index].Elements.Lines.Count * 16) +
                                                                 (binFile.IDG[index].Elements.Rectangles.Count * 16) +
                                                                                    (binFile.IDG[index].Elements.Circles.Count * 16) +
                                                                 (binFile.IDG[index].Elements.Texts.Count * 16) +
                                                                  (binFile.IDG[index].Elements.Images.Count * 16))];
                                break;
                            }
                        }

                        // Reads the next block id.
                        tmp = br.ReadUInt16();
                    }
                    #endregion

                    #region IDT
                    // Text-line blocks all carry id 0x303 and are read for as long as that id
                    // repeats.
                    while (tmp == 0x303)
                    {
                        binFile.IDT.Add(new BlockIDT());
                        int index = binFile.IDT.Count - 1;

                        binFile.IDT[index].Id = tmp;
                        binFile.IDT[index].BlockSize = br.ReadInt32();
                        // The body excludes the 6-byte header.
                        byte[] bytes = ReadBlock(br, binFile.IDT[index].BlockSize - 6);
                        // Decoded from code page 1251 with trailing nulls trimmed. For example, a
                        // 20-byte body holding "ABC" and 17 zeros gives "ABC", and the line below
                        // builds a 17-byte zero Reserv.
                        binFile.IDT[index].TextsInLine = System.Text.Encoding.GetEncoding(1251).GetString(bytes).TrimEnd('\0');
                        binFile.IDT[index].Reserv = new byte[bytes.Length - binFile.IDT[index].TextsInLine.Length];
                        tmp = br.ReadUInt16();
                    }
                    #endregion

                    #region IDE
                    // IDE blocks use ids 0x304 to 0x3E7. The id and the body after the header are
                    // handed to BlockIDE.GetValues.
                    while (tmp >= 0x300 + 4 && tmp < 0x3E8)
                    {
                        binFile.IDE.Add(new BlockIDE());
                        int index = binFile.IDE.Count - 1;

                        binFile.IDE[index].Id = tmp;
                        binFile.IDE[index].BlockSize = br.ReadInt32();
                        binFile.IDE[index].GetValues(tmp, ReadBlock(br, binFile.IDE[index].BlockSize - 6));
                        tmp = br.ReadUInt16();
                    }
                    #endregion

                    // The first id that matches no block range is kept as the CRC; ReadUInt16
                    // reads it as a little-endian word.
                    binFile.CRC = tmp;

                    // Joins the directory task so its maps are complete before the structure is
                    // returned. An exception thrown inside the task surfaces here wrapped in an
                    // AggregateException.
                    t.Wait();
                }
            }
            return binFile;
        }

        /// <summary>
        /// Reads up to count bytes but never more than remain in the stream, so a block whose
        /// stated size runs past the end yields only the bytes that exist.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader br, int count)
        {
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            return br.ReadBytes(count > remaining ? (int)remaining : count);
        }
    }
}
