/*
 * Checks a requested scope against the application's space-separated scopes and collects the
 * accepted words into the ValidScopes result.
 */
using System;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamapplicationvalidscopes : GXProcedure
   {
      public gamapplicationvalidscopes( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* Every scope asked for must be one of the application's; the scope comes back with single spaces. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_Version, ref string aP3_Scope, out SdtGAMApplicationValidScopes_SDT aP4_ValidScopes, out GXBaseCollection<SdtErrorSDT> aP5_Errors )
      {
         aP4_ValidScopes = new SdtGAMApplicationValidScopes_SDT( context );
         aP5_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         string[] AV5Allowed = aP1_Application.gxTpr_Scopes.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
         foreach ( string AV6Scope in aP3_Scope.Split( ' ', StringSplitOptions.RemoveEmptyEntries ) )
         {
            // Matching is exact and case-sensitive. The first unknown word adds error 19 naming it
            // and returns, which leaves Scope as it was passed and ValidScopes holding only the
            // words before it.
            if ( Array.IndexOf( AV5Allowed, AV6Scope ) < 0 )
            {
               gxdomaingamerrormessages.addError( context, aP5_Errors, 19, AV6Scope );
               return;
            }
            aP4_ValidScopes.gxTpr_Scopes.Add( AV6Scope, 0 );
         }
         // Repeated words stay, so "read  read" gives "read read"; a blank scope becomes "".
         aP3_Scope = String.Join( " ", aP4_ValidScopes.gxTpr_Scopes );
      }
   }
}
