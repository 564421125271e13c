/*
 * Parses a device's identification reply into a DeviceInfo and reads the connection port from a
 * second reply. GetVersion decodes the bytes as ASCII, splits them into tokens on spaces and NULs,
 * and tries a long chain of token patterns in a fixed order; the first pattern that matches fills
 * type, version and plant and returns. Some branches pass the trailing configuration token through
 * OptimizeDeviceConfigString. For one device type, ArcCheck reads the discrete-input count from
 * the plant string. The static IsAvailableShowAllInformation flag is overwritten by every
 * GetVersion call, so all instances share the result of the most recent parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Unicon.Common.Connection;

namespace SYREDOR.Devices
{
    /// <summary>
    /// Holds what is known about one connected device: type, version, plant string, arc-sensor flag
    /// and connection port. Channel counts are not stored; they are derived from Plant on each
    /// read.
    /// </summary>
    public class DeviceInfo
    {
        #region [Private fields]

        /// <summary>
        /// Тип устройсва
        /// </summary>
        string _deviceType = string.Empty;
        /// <summary>
        /// Исполнение устройства
        /// </summary>
        private string _plant = string.Empty;
        /// <summary>
        /// Версия устройства
        /// </summary>
        private string _version = string.Empty;
        /// <summary>
        /// Если true, то устройство располагает датчиком ДУГА
        /// </summary>
        private bool _arc = false;
        #endregion [Private fields]

        /// <summary>
        /// Порт подключения к устройству
        /// </summary>
        public enum ConnectionPortEnum
        {
            /// <summary>
            /// Numeric values match the codes read in GetConnectionPort: 0, 1 and 2 map here, and
            /// any other code falls back to USB.
            /// </summary>
            TCPIP = 0,
            USB = 1,
            RS485 = 2
        }

        #region [Public fields]

        /// <summary>
        /// Тип устройства
        /// </summary>
        public string Type
        {
            get { return this._deviceType; }
            set { this._deviceType = value; }
        }
        /// <summary>
        /// Исполнение устройсва
        /// </summary>
        public string Plant
        {
            get { return this._plant; }
            set { this._plant = value; }
        }
        /// <summary>
        /// Версия устройства
        /// </summary>
        public string Version
        {
            get { return this._version; }
            set { this._version = value; }
        }
        /// <summary>
        /// Тип подключения к устройству
        /// </summary>
        public ConnectionPortEnum ConnectionPort = ConnectionPortEnum.USB;

        /// <summary>
        /// Есть ли датчик Дуга
        /// </summary>
        public bool ArcSensor
        {
            get { return this._arc; }
            set { this._arc = value; }
        }

        /// <summary>
        /// Количество токовых измерений
        /// </summary>
        public int CurrentsCount
        {
            get
            {
                // Counts are taken from digit runs that follow a letter in Plant; see
                // GetCountFromString.
                return this.GetCountFromString("T");
            }
        }
        /// <summary>
        /// Количество измерений напряжения
        /// </summary>
        public int VoltagesCount
        {
            get
            {
                return this.GetCountFromString("N");
            }
        }
        /// <summary>
        /// Количество дискретных входов
        /// </summary>
        public int DiskretsCount
        {
            get
            {
                return this.GetCountFromString("D");
            }
        }
        /// <summary>
        /// Количество реле
        /// </summary>
        public int RelaysCount
        {
            get
            {
                return this.GetCountFromString("R");
            }
        }

        /// <summary>
        /// Finds the first occurrence of the letter anywhere in Plant and collects the digits right
        /// after it. For example, with Plant "T12N5D58R51" and "N", IndexOf gives 3, index 4 yields
        /// '5', and index 5 is 'D', which stops the loop, so the result is 5. A null Plant, a
        /// letter not found, or a letter with no digits after it all return 0. A digit run too
        /// large for int makes int.Parse throw OverflowException.
        /// </summary>
        private int GetCountFromString(string chanelName)
        {
            if (this.Plant == null)
            {
                return 0;
            }

            string valueFromPlant = string.Empty;
            int startIndex = this.Plant.IndexOf(chanelName, StringComparison.InvariantCulture);
            // Checking against Length - 1 before the pre-increment keeps the read inside the
            // string, so a letter in the last position collects nothing.
            while (startIndex >= 0 && startIndex < this.Plant.Length - 1)
            {
                char c = this.Plant[++startIndex];
                if (char.IsDigit(c))
                {
                    valueFromPlant += c.ToString();
                    continue;
                }
                break;
            }
            return string.IsNullOrEmpty(valueFromPlant) ? 0 : int.Parse(valueFromPlant);
        }

        /// <summary>
        /// Static and shared across every instance: true when the last decoded reply held at least
        /// 64 characters. It is set only inside GetVersion.
        /// </summary>
        public static bool IsAvailableShowAllInformation
        {
            get;
            private set;
        }

        /// <summary>
        /// Marked with XmlIgnore, so XmlSerializer skips it. It is set only by the branch that
        /// checks for the "CAZ" token.
        /// </summary>
        [XmlIgnore] 
        public bool IsAz { get; private set; }

        /// <summary>
        /// Содержит в себе полную строку конфигурации устройства
        /// </summary>
        public string DeviceConfiguration { get; set; }
        #endregion [Public fields]

        /// <summary>
        /// Joins type, version and plant with single spaces; empty parts still leave their
        /// separating spaces.
        /// </summary>
        public override string ToString()
        {
            return this.Type + " " + this.Version + " " + this.Plant;
        }

        /// <summary>
        /// Возвращает описание устройства
        /// </summary>
        /// <param name="byteBuf">Ответ от устройства</param>
        /// <returns></returns>
        public static DeviceInfo GetVersion(byte[] byteBuf)
        {
            // Every branch below fills this one instance and returns it as soon as its token
            // pattern matches, so the order of the checks decides which interpretation wins.
            DeviceInfo info = new DeviceInfo();

            Decoder unicodeDecoder = Encoding.ASCII.GetDecoder();
            // One char is allocated per byte, so the window lengths below (64, 30, 16) are also
            // byte counts.
            char[] chars = new char[byteBuf.Length];
            string[] ver;
			

			try
			{
				int bytesUsed;
				int charsUsed;
				bool completed;
				unicodeDecoder.Convert(byteBuf, 0, byteBuf.Length, chars, 0, byteBuf.Length, true, out bytesUsed, out charsUsed, out completed);
			}
			catch (ArgumentNullException e)
			{
				throw new ApplicationException("Передан нулевой буфер");
			}

			try
			{
                // Replies of 64 or more characters are read as a 64-char window; shorter ones as a
                // 30-char window. If fewer than 30 characters exist, new string throws
                // ArgumentOutOfRangeException and the catch retries with 16 characters.
                if (chars.Length >= 64)
                {
                    IsAvailableShowAllInformation = true;
                    // Splitting on both space and NUL with RemoveEmptyEntries turns padded fields
                    // into a compact token list, so later indexes count tokens, not byte offsets.
                    ver = new string(chars, 0, 64).Split(new[] { ' ', '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    IsAvailableShowAllInformation = false;
                    ver = new string(chars, 0, 30).Split(new[] { ' ', '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
			catch (ArgumentOutOfRangeException e)
			{
				ver = new string(chars, 0, 16).Split(new[] { ' ', '\0' }, StringSplitOptions.RemoveEmptyEntries);
			}
            
			// The "2PRO", "3PRO" and "MPZ" checks come first and each takes the version from token
			// 4.
			if (ver[0].Contains("2PRO"))
			{
				
				info._deviceType = ver[0].Replace("?", "M");
				info._version = ver[4];

				return info;
            }
		    
            if (ver[0].Contains("3PRO"))
            {

                info._deviceType = ver[0].Replace("???", "MPZ");
                info._version = ver[4];

                return info;
            }
            
		    if (ver[0].StartsWith("MPZ"))
		    {
		        info._deviceType = ver[0];
		        info._version = ver[4];
		        return info;
		    }
            
			// && binds tighter than ||, so this is true either when tokens 1 and 3 are "801" and
			// "CAZ", or when a fifth token exists and equals "CAZ". It runs before the MR801
			// branch, so such a reply never reaches that branch.
			if (ver[1] == "801" && ver[3] == "CAZ" || ver.Length > 4 && ver[4] == "CAZ")
			{
			    info.IsAz = true;
			    info._deviceType = ver[0] + ver[1];
				Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
				// With exactly 8 tokens the plant is searched in token 7, otherwise in the last
				// token; a failed match leaves an empty string.
				info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                
			    info._version = (ver.Length == 10) ? ver[6] : ver[5];
                return info;
			}

            #region МЛК

            if (ver[0] == "MLK" || ver[0] == "KL" || ver[0] == "KL4_3I")
            {
                // These device names are re-read as three fixed 16-char windows split only on
                // spaces, so NULs stay inside the tokens. Index 9 and index 3 then refer to this
                // list, not to ver.
                List<string> ver2 = new List<string>();
                ver2.AddRange(new string(chars, 0, 16)
                    .Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries));
                ver2.AddRange(new string(chars, 16, 16)
                    .Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries));
                ver2.AddRange(new string(chars, 32, 16)
                    .Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries));

                switch (ver[0])
                {
                    case "MLK":
                    {
                        string subtype = ver2[9];
                        // The first character of the token is dropped before comparison. A letter
                        // outside the listed cases leaves the version empty.
                        subtype = subtype.Remove(0, 1);
                        switch (subtype)
                        {
                            case "A":
                                info._version = "МЛК10";
                                break;
                            case "B":
                                info._version = "МЛК11";
                                break;
                            case "C":
                                info._version = "МЛК12";
                                break;
                            case "D":
                                info._version = "МЛК13";
                                break;
                        }
                    }
                        break;
                    case "KL":
                    {
                        string subtype = ver2[9];
                        subtype = subtype.Remove(0, 1);
                        switch (subtype)
                        {
                            case "A":
                                info._version = "КЛ27";
                                break;
                        }
                    }
                        break;
                    // Only "KL4_3I" reaches the default case, because the outer if admits just
                    // three names.
                    default:
                        info._version = "МЛК МИИ " + ver2[3];
                        break;
                }

                info._plant = ver2[3];
                info._deviceType = ver2[0];
                return info;
            }

            #endregion

            #region LM-65

            if (ver[0] == "LM65")
            {
                info._deviceType = ver[0];
                info._version = ver[3];
                return info;
            }

            #endregion

			#region МР5

			// The MR5 check requires at least 7 tokens because the version comes from token 6.
			if (ver[0] == "MR" && ver[1] == "5" && ver.Length > 6)
			{
				info._deviceType = ver[0] + ver[1];
				info._version = ver[6];
				return info;
			}

			#endregion 
            
            #region МР801

            if (ver[0] == "MR" && ver[1] == "801")
            {
                info._deviceType = ver[0] + ver[1];
                // The "N"-prefixed plant built here is replaced at the end of the branch by the
                // cleaned last token.
                bool res = int.TryParse(ver[3], out int plant);
                info._plant = "N" + (res ? plant.ToString() : string.Empty);
                try
                {
                    string value = ver[2];
                    StringBuilder resBuilder = new StringBuilder(value);
                    // The length of token 2 decides where the version sits: longer than one char
                    // gives token 4; otherwise token 5 is used if it starts with a digit, else
                    // token 4.
                    if (resBuilder.Length > 1)
                    {
                        info._version = ver[4];
                    }
                    else info._version = char.IsDigit(ver[5][0]) ? ver[5] : ver[4];
                }
                catch (Exception e)
                {
                    // If the lookup above throws, for example because token 5 is missing, the same
                    // choice is repeated with a length guard.
                    info._version = ver.Length > 5 && char.IsDigit(ver[5][0]) ? ver[5] : ver[4];
                }

                info._plant = OptimizeDeviceConfigString(ver.Last());
                return info;
            }

            #endregion

            #region МР761 (старый вариант)
            
            // The old MR761 layout is recognised by having fewer than 8 tokens and takes its plant
            // from token 6.
            if (ver[0] == "MR" && ver[1] == "761" && ver.Length < 8)
			{
				info._deviceType = ver[0] + ver[1];

				try
				{
					string value = ver[2];
					StringBuilder resBuilder = new StringBuilder(value);
					Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
					// With fewer than 7 tokens this index throws, so control goes to the catch;
					// the plant stays empty and only the version is set.
					info._plant = planRegex.Match(ver[6]).Value;

                    // ArcCheck must run after the plant is set, because it reads DiskretsCount
                    // from Plant.
                    info._arc = ArcCheck(info);
                    if (info._arc)
                        info._plant = Common.PlantRestore(info._plant);

                    if (resBuilder.Length > 1)
                    {
                        info._version = ver[4];
                    }
                    else
                    {
                        info._version = char.IsDigit(ver[5][0]) ? ver[5] : ver[4];
                    }
				}
				catch (Exception e)
				{
				    if (ver.Length < 6)
				    {
                        info._version = ver[4];
                    }
				    else
				    {
                        info._version = char.IsDigit(ver[5][0]) ? ver[5] : ver[4];
                    }
				}

				// The full configuration for this layout is the regex-matched plant, after any
				// restoration applied above.
				info.DeviceConfiguration = info._plant;
                return info;
			} 
            #endregion

			#region МР761 (бывш. МР761ОБР)

			if (ver[0] == "MR" && ver[1] == "761OBR")
			{
				info._deviceType = ver[0] + ver[1];
				bool res = int.TryParse(ver[3], out int plant);
				info._plant = "N" + (res ? plant.ToString() : string.Empty);

				// A plant of just "N" means token 3 did not parse as an integer; then the version
				// is token 4.
				if (info._plant == "N")
				{
					info._version = ver[4];
				}
				else
				{
					info._version = char.IsDigit(ver[5][0]) ? ver[5] : ver[4];
				}
                
				// A 10-token reply carries its configuration in token 8; otherwise the last token
				// is used.
				if (ver.Length == 10)
				{
				   info._plant = OptimizeDeviceConfigString(ver[8]);
				}
				else
				    info._plant = OptimizeDeviceConfigString(ver.Last());

                return info;
			}

			#endregion

			#region МР901

			// Both 901 and 902 replies need at least 6 tokens. Any index failure inside falls to
			// the catch, which takes the plant from token 2 when it starts with "A".
			if ((ver[1] == "901" || ver[1] == "902") && ver.Length >= 6)
			{
				try
				{

					info._deviceType = ver[0] + ver[1];
					// Evaluating this condition can throw when token 6 is missing and token 5 does
					// not start with "3"; the catch then supplies plant and version.
					if (ver.Length < 8 && (ver[5].StartsWith("3") || ver[6].StartsWith("3")) && ver[1] != "902") // вариант со старой прошивкой 1.07, стало возможным из-за слова VERSION
					{
						Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
						info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                        info._version = ver.Length > 8 ? ver[6] : ver[5];
				    }
                    else
                    {
                        if ((ver[5].StartsWith("3") || ver[6].StartsWith("3")) && ver[1] != "902") // в вирсии 2.00 всегда есть слово VERSION в байте 9-11
                        {
                            Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                            info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                            info._version = ver.Length > 8 ? ver[6] : ver[5];
                            
						    info.DeviceConfiguration = OptimizeDeviceConfigString(ver.Last());
                        }
                        else
                        {
                            // A "?" in token 2 takes the version from token 4; otherwise the
                            // "VERSION" token, if present at index 5, is skipped.
                            if (ver[2].Contains("?"))
                            {
                                Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                                info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                                info._version = ver[4];
                            }
                            else
                            {
                                Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                                info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                                info._version = ver[5] == "VERSION" ? ver[6] : ver[5];

                                // When no channel pattern is found, the plant falls back to token
                                // 2 when it starts with "A", and the version is re-read.
                                if (info._plant == string.Empty)
                                {
                                    info._plant = ver[2].StartsWith("A") ? ver[2] : string.Empty;
                                    info._version = ver.Length > 6 ? ver[6] : ver[5];
                                }
                            }
                        }
                    }
                    
				}
				catch (Exception e)
				{
					info._plant = ver[2].StartsWith("A") ? ver[2] : string.Empty;
					info._version = ver.Length > 6 ? ver[6] : ver[5];
				}

                return info;
			}

            #endregion

            if (ver[0] == "TEZ")
            {
                try
                {
                    info._deviceType = "ТЭЗ-24";
                    // The version is a label rather than a number: exactly "1.4" in token 5 gives
                    // the "and above" label, anything else the "before" label. A missing token 5
                    // falls to the catch.
                    info._version = ver[5] == "1.4" ? "1.4 и выше" : "до 1.4";
                }
                catch (Exception e)
                {
                    info._deviceType = ver[0] + ver[1];
                    info._plant = ver[3];
                    info._version = ver[4]; 
                }

                return info;
            }
            
            // Two MR771 layouts with "?" at the end of token 2 are told apart by token count: 7
            // tokens carry a plant in token 6, 5 tokens carry none.
            if (ver[0] == "MR" && ver[1] == "771" && ver[2].EndsWith("?") && ver.Length == 7)
            {
                info._deviceType = ver[0] + ver[1];
                info._version = ver[4];
                Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                info._plant = planRegex.Match(ver[6]).Value;

                return info;
            }
            
            if (ver[0] == "MR" && ver[1] == "771" && ver[2].EndsWith("?") && ver.Length == 5)
            {
                info._deviceType = ver[0] + ver[1];
                info._version = ver[4];
                info._plant = string.Empty;

                return info;
            }

            // Any remaining 5-token reply is read as name, number, plant and version.
            if (ver.Length == 5)
			{
				info._deviceType = ver[0] + ver[1];
				info._plant = ver[3];
                // If the version token contains any letter, its last character is removed; for
                // example "1.10b" becomes "1.10".
                info._version = ver[4].Any(char.IsLetter)
                    ? ver[4].Remove(ver[4].Length - 1)
                    : ver[4];
                
				return info;
			}
            
            // Both inner paths read token 7, since this block only runs with at least 8 tokens.
            if (ver.Length >= 8 && (ver[5] == "A" || ver[5] == "B"))
            {
                info._deviceType = ver[0] + ver[1];
                Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                
                if (ver.Length > 8)
                {
                    info._plant = planRegex.Match(ver[7]).Value;
                }
                else
                {
                    info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last()).Value;
                }
                info._version = ver[4];
                return info;
            }
            
            if (ver.Length >= 8)
            {
                info._deviceType = ver[0] + ver[1];

                if (ver[2].Contains("?")) // Если буквы на месте знаков, значит блок еще не конфигурировали
                {
                    Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                    // The plant search falls back from the last token (or token 7) to token 6 and
                    // then token 7 until the pattern matches.
                    info._plant =
                        planRegex.Match(ver.Length == 8 ? ver[7] : ver.Last())
                            .Value; // Если забыли конфигурирвО=Вать, то MR801 выдаёт один байт больше
                    if (info._plant == "")
                        info._plant = planRegex.Match(ver[6]).Value;
                    if (info._plant == "")
                        info._plant = planRegex.Match(ver[7]).Value;
                    info._version = ver[4];
                }
                else
                {
                    Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
                    // Configured units use token 8 when there are more than 8 tokens, falling back
                    // to token 7 if the pattern is not found.
                    info._plant = planRegex.Match(ver.Length == 8 ? ver[7] : ver[8]).Value;
                    if (info._plant == "")
                        info._plant = planRegex.Match(ver[7]).Value;
                    info._version = ver[5];
                }

                info._arc = ArcCheck(info);
                if (info._arc)
                    info._plant = Common.PlantRestore(info._plant);

                return info;
            }

		    // The 761, 762 and 763 cases need exactly 7 tokens and read the plant from token 6 and
		    // the version from token 4.
		    if (ver.Length > 6 && ver.Length < 8 && ver[1] == "761")
		    {
		        info._deviceType = ver[0] + ver[1];
		        Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
		        info._plant = planRegex.Match(ver[6]).Value;
                info._version = ver[4];
            }
			else if (ver.Length > 6 && ver.Length < 8 && ver[1] == "762")
			{
				info._deviceType = ver[0] + ver[1];
				Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
				info._plant = planRegex.Match(ver[6]).Value;
			    info._version = ver[4];
			}
			else if (ver.Length > 6 && ver.Length < 8 && ver[1] == "763")
			{
				info._deviceType = ver[0] + ver[1];
				Regex planRegex = new Regex("T\\d+N\\d+D\\d+R\\d+");
				info._plant = planRegex.Match(ver[6]).Value;
				info._version = ver[4];
			}
			//mr902
			else if (ver.Length > 5 && ver.Length < 8)
			{
				info._deviceType = ver[0] + ver[1];
				info._plant = string.Empty;
				info._version = ver[5] == "VERSION" ? ver[6] : ver[5];
			}
			else
			{
				// The final fallback reads type, version and plant from tokens 0, 3 and 1.
				info._deviceType = ver[0];
				info._version = ver[3];
				info._plant = ver[1];
			}

		    return info;
		}
        
        /// <summary>
        /// Метод готовит уже прочитанную строку конфигурации из МР761/771
        /// </summary>
        /// <param name="value">Строка конфигурации</param>
        /// <returns></returns>
	    private static string OptimizeDeviceConfigString(string value)
	    {
	        // For example, "$HT12N5D58R51_0" is cut to "T12N5D58R51_0" at the first 'T', loses its
	        // last two characters because it is in the listed set, and is then split on '_',
	        // giving "T12N5D58R51".
	        string result = string.Empty;

            int i = 0;
            // If there is no 'T', i ends at value.Length and the result is empty.
            for (; i < value.Length; i++)
            {
                if (value[i] == 'T')
                    break;
            }

	        result = new string(value.Skip(i).ToArray());

	        // Listed values lose their final two characters. Values ending in "-0" have no
	        // underscore, so the later split on '_' would not remove that suffix.
	        if (value == "$HT6N3D42R35-0" || value == "$HT12N4D26R19-0" || value == "$HT12N5D58R51_0" ||
	            value == "$HT12N6D58R51_0" || value == "$HT9N8D58R51_0")
                result = result.Remove(result.Length - 2);

            if (value == "$HT0N0D74R35-0" || value == "$HT0N0D74R35_0" || value == "$HT0N0D106R67_0" || value == "$HT0N0D114R59_0")
                result = result.Remove(result.Length - 2);

            // Only the part before the first '_' is kept; an empty result is returned as is.
            return string.IsNullOrEmpty(result) ? result : result.Split('_')[0];
	    }

        /// <summary>
        /// Возвращает описание устройства
        /// </summary>
        /// <param name="buffer">Ответ от устройства</param>
        /// <returns></returns>
        public static DeviceInfo GetVersion(ushort[] buffer)
        {
            // The word array is converted by Common.TOBYTES and then parsed by the byte overload,
            // so both overloads follow the same rules.
            byte[] buf = Common.TOBYTES(buffer, true);
            return GetVersion(buf);
        }

        /// <summary>
        /// Получает установленный порт подключения
        /// </summary>
        public static void GetPortConnection(ushort[] buffer, DeviceInfo deviceInfo)
        {
            // Updates deviceInfo in place rather than returning a value; the reply is converted
            // with Common.TOBYTES first.
            byte[] buf = Common.TOBYTES(buffer, true);
            GetConnectionPort(buf, deviceInfo);
        }

        /// <summary>
        /// Возращает порт подключения
        /// </summary>
        /// <param name="byteBuf"></param>
        /// <param name="deviceInfo"></param>
        private static void GetConnectionPort(byte[] byteBuf, DeviceInfo deviceInfo)
        {
            // Unlike GetVersion, the whole buffer is decoded and split, with no fixed window.
            Decoder unicodeDecoder = Encoding.ASCII.GetDecoder();
            char[] chars = new char[byteBuf.Length];
            string[] ver;

            try
            {
                int bytesUsed;
                int charsUsed;
                bool completed;
                unicodeDecoder.Convert(byteBuf, 0, byteBuf.Length, chars, 0, byteBuf.Length, true, out bytesUsed, out charsUsed, out completed);
            }
            catch (ArgumentNullException e)
            {
                throw new ApplicationException("Передан нулевой буфер");
            }

            try
            {
                ver = new string(chars).Split(new[] { ' ', '\0' }, StringSplitOptions.RemoveEmptyEntries);
                // Only the digits of token 1 are kept: "P2" gives 2. A token with no digits gives
                // an empty string, Convert.ToInt32 throws FormatException, and the catch sets USB.
                int num = Convert.ToInt32(new string(ver[1].Where(char.IsDigit).ToArray()));

                //0-TCP/IP
                //1-USB
                //2-RS-485
                switch (num)
                {
                    case 0:
                        deviceInfo.ConnectionPort = ConnectionPortEnum.TCPIP;
                        break;
                    case 1:
                        deviceInfo.ConnectionPort = ConnectionPortEnum.USB;
                        break;
                    case 2:
                        deviceInfo.ConnectionPort = ConnectionPortEnum.RS485;
                        break;
                    default:
                        deviceInfo.ConnectionPort = ConnectionPortEnum.USB;
                        break;
                }
            }
            catch (Exception e)
            {
                // Any parse failure, including a missing token 1, leaves the port as USB.
                deviceInfo.ConnectionPort = ConnectionPortEnum.USB;
            }
        }
        
        /// <summary>
        /// True only for type "MR761" with exactly 34 discrete inputs; for example, plant
        /// "T12N5D34R35" yields 34. It needs _deviceType and _plant to be set before the call.
        /// </summary>
        private static bool ArcCheck(DeviceInfo info)
        {
            if (info._deviceType == "MR761" && info.DiskretsCount == 34) // остальные МР761 используются как источник сигнала Дуга, но кодировка реле идёт с начала, поэтому сетка меняется 
            {
                return true;
            }
            else return false;
        }
    }
}
