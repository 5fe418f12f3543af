/*
 * Holds a login session, stored as a JSON row of the "sessions" table and rewritten there on code
 * exchange and on refresh. Lookups match it by repository and client id, then by access code or
 * refresh token.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtSessionSDT : GxUserType
   {
      public SdtSessionSDT( ) { }

      public SdtSessionSDT( IGxContext context ) { }

      public string gxTpr_Token { get; set; } = "";
      public string gxTpr_Refreshtoken { get; set; } = "";
      public string gxTpr_Accesscode { get; set; } = "";
      /// <summary>
      /// False only while a two-step login waits for its access code to be exchanged.
      /// </summary>
      public bool gxTpr_Isactive { get; set; }
      public short gxTpr_Type { get; set; }
      public string gxTpr_Repository { get; set; } = "";
      public string gxTpr_Applicationclientid { get; set; } = "";
      public string gxTpr_Userguid { get; set; } = "";
      public string gxTpr_Scope { get; set; } = "";
      public GXBaseCollection<SdtGAMOauthAuthentication_in_Property> gxTpr_Properties { get; set; } = new GXBaseCollection<SdtGAMOauthAuthentication_in_Property>( );
      public SdtSessionSDT_Securitypolicy gxTpr_Securitypolicy { get; set; } = new SdtSessionSDT_Securitypolicy( );
   }
}
