/*
 * Holds the token reply built by gamgetoauthaccesstoken.tokenOf from a session. Token_type is
 * "Bearer", and Expires_in is the session's expiry times 60, held in an int.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtOauth20AccessTokenSDT : GxUserType
   {
      public SdtOauth20AccessTokenSDT( ) { }

      public SdtOauth20AccessTokenSDT( IGxContext context ) { }

      public string gxTpr_Access_token { get; set; } = "";
      public string gxTpr_Token_type { get; set; } = "";
      public int gxTpr_Expires_in { get; set; }
      public string gxTpr_Refresh_token { get; set; } = "";
      public string gxTpr_Scope { get; set; } = "";
      public string gxTpr_User_guid { get; set; } = "";
   }
}
