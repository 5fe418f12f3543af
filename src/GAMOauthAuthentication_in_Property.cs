/*
 * Holds one id and value pair from the authentication input; a session keeps these pairs in its
 * Properties list.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtGAMOauthAuthentication_in_Property : GxUserType
   {
      public SdtGAMOauthAuthentication_in_Property( ) { }

      public SdtGAMOauthAuthentication_in_Property( IGxContext context ) { }

      public string gxTpr_Id { get; set; } = "";
      public string gxTpr_Value { get; set; } = "";
   }
}
