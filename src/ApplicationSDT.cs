/*
 * Holds an application record, loaded from an "applications" row. Scopes is space-separated,
 * Clientencryptionkey decrypts token-request keys, Clientsecret is checked for client credentials,
 * and Callbackurl receives two-step access codes.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtApplicationSDT : GxUserType
   {
      public SdtApplicationSDT( ) { }

      public SdtApplicationSDT( IGxContext context ) { }

      public string gxTpr_Repository { get; set; } = "";
      public string gxTpr_Clientid { get; set; } = "";
      public string gxTpr_Clientsecret { get; set; } = "";
      public string gxTpr_Clientencryptionkey { get; set; } = "";
      public string gxTpr_Scopes { get; set; } = "";
      public string gxTpr_Callbackurl { get; set; } = "";
   }
}
