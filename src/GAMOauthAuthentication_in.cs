/*
 * Holds the authentication input of the password grant. gamgetoauthaccesstoken refuses the request
 * when Usetwofactorauthentication is true and puts Properties, id and value pairs, into the new
 * session.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtGAMOauthAuthentication_in : GxUserType
   {
      public SdtGAMOauthAuthentication_in( ) { }

      public SdtGAMOauthAuthentication_in( IGxContext context ) { }

      public string gxTpr_Repository { get; set; } = "";
      public string gxTpr_Authenticationtypename { get; set; } = "";
      public bool gxTpr_Usetwofactorauthentication { get; set; }
      public short gxTpr_Otpstep { get; set; }
      public GXBaseCollection<SdtGAMOauthAuthentication_in_Property> gxTpr_Properties { get; set; } = new GXBaseCollection<SdtGAMOauthAuthentication_in_Property>( );
   }
}
