/*
 * Holds the repository's token expiry, copied into each session when it is created.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtSessionSDT_Securitypolicy : GxUserType
   {
      public SdtSessionSDT_Securitypolicy( ) { }

      public SdtSessionSDT_Securitypolicy( IGxContext context ) { }

      public int gxTpr_Oauthtokenexpire { get; set; }
   }
}
