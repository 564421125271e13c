using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;


namespace SYREDOR.Forms.FileSharing
{
   public class DescriptionFileStorageStruct : StructBase
   {
      #region [private values]
         
         
         [Layout(0)] 
         private ushort _sizeFile;
         /// <summary>
         /// Fifteen words give at most 30 name bytes, two characters per word.
         /// </summary>
         [Layout(1,Count =15)] 
         private ushort[] _nameFile;

      #endregion



      #region [Public Properties]
         public ushort SizeFile
         {
            get { return this._sizeFile; }
            set { this._sizeFile = value; }
         }

         public string NameFile
         {
            get { return this.GetName();
            }
         }
      #endregion



      #region [Methods]
      /// <summary>
      /// Replaces the array as given, without checking its length against the fifteen-word layout.
      /// </summary>
      public void SetName(ushort[] words)
      {
         this._nameFile = words;
      }
      private string GetName()
      {
         string nameBack = "";
       
         for (int i = 0; i < this._nameFile.Length; i++)
         {
            byte[] two;
            two = Common.TOBYTE(this._nameFile[i], true);
            // A word is skipped only when both its bytes are zero, so empty slots anywhere drop
            // out rather than ending the name; the zero byte of a half-filled word (a name of odd
            // length) is dropped too.
            if (!two.All(e=>e.Equals((byte)0)))
            nameBack += (Encoding.GetEncoding(1251).GetString(two.Where(e => e != 0).ToArray()));
         }
      
         return nameBack;
      }
      #endregion





      //================================================================================================
      public DescriptionFileStorageStruct()
      {
      }
      //================================================================================================

   }
}
