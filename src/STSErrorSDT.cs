/*
 * Carries one error text as its only field.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtSTSErrorSDT : GxUserType
   {
      public SdtSTSErrorSDT( ) { }

      public SdtSTSErrorSDT( IGxContext context ) { }

      public string gxTpr_Error { get; set; } = "";
   }
}
