/*
 * Holds the scopes accepted by gamapplicationvalidscopes, one entry per requested word in request
 * order, with repeats kept.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtGAMApplicationValidScopes_SDT : GxUserType
   {
      public SdtGAMApplicationValidScopes_SDT( ) { }

      public SdtGAMApplicationValidScopes_SDT( IGxContext context ) { }

      public GXBaseCollection<string> gxTpr_Scopes { get; set; } = new GXBaseCollection<string>( );
   }
}
