/*
 * Checks that a protocol code is among the repository's enabled OAuth protocols; an empty error
 * collection means it is. Otherwise error 2 carries the number as text, so 3 gives "OAuth protocol
 * 3 is not enabled in the repository."
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamvalidrepositoryoauthprotocolenable : GXProcedure
   {
      public gamvalidrepositoryoauthprotocolenable( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( SdtCacheRepository aP0_Repository, short aP1_Protocol, out GXBaseCollection<SdtErrorSDT> aP2_Errors )
      {
         aP2_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         if ( ! aP0_Repository.gxTpr_Oauthprotocols.Contains( aP1_Protocol ) )
         {
            gxdomaingamerrormessages.addError( context, aP2_Errors, 2, aP1_Protocol.ToString( ) );
         }
      }
   }
}
