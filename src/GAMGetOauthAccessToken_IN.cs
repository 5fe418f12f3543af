/*
 * Holds the input of the password grant. gamgetoauthaccesstoken reads Username and Userpassword to
 * find the user and copies Scope and Sessiontype into the session; Login2steps chooses the
 * two-step path with an access code.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtGAMGetOauthAccessToken_IN : GxUserType
   {
      public SdtGAMGetOauthAccessToken_IN( ) { }

      public SdtGAMGetOauthAccessToken_IN( IGxContext context ) { }

      public string gxTpr_Authenticationtype { get; set; } = "";
      public string gxTpr_Username { get; set; } = "";
      public string gxTpr_Userpassword { get; set; } = "";
      public string gxTpr_Scope { get; set; } = "";
      public short gxTpr_Sessiontype { get; set; }
      public bool gxTpr_Notusewebsession { get; set; }
      public bool gxTpr_Login2steps { get; set; }
      public string gxTpr_Repositoryssorest { get; set; } = "";
   }
}
