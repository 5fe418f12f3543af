/*
 * Holds a token reply with access token, type, expiry and scope, but no refresh token or user
 * GUID. Expires_in is a short, so it holds at most 32767.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtSTSAuthorizationTokenSDT : GxUserType
   {
      public SdtSTSAuthorizationTokenSDT( ) { }

      public SdtSTSAuthorizationTokenSDT( IGxContext context ) { }

      public string gxTpr_Access_token { get; set; } = "";
      public string gxTpr_Token_type { get; set; } = "";
      public short gxTpr_Expires_in { get; set; }
      public string gxTpr_Scope { get; set; } = "";
   }
}
