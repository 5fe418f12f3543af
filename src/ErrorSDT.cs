/*
 * Holds one error: a code from the message table and its message with the parameter filled in.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtErrorSDT : GxUserType
   {
      public SdtErrorSDT( ) { }

      public SdtErrorSDT( IGxContext context ) { }

      public short gxTpr_Code { get; set; }
      public string gxTpr_Message { get; set; } = "";
   }
}
