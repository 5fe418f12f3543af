/*
 * Exchanges the access code from a two-step login for a token. It looks in the "sessions" table
 * for an inactive session of this application and repository that holds the code. It activates
 * that session in place, saves, and builds the token with gamgetoauthaccesstoken.tokenOf.
 */
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamoauth20validaccesscodeandactivetoken : GXProcedure
   {
      public gamoauth20validaccesscodeandactivetoken( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* The application's session that waits with that access code becomes active; the code is spent. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_AccessCode, out SdtOauth20AccessTokenSDT aP3_Token, out GXBaseCollection<SdtErrorSDT> aP4_Errors )
      {
         aP3_Token = new SdtOauth20AccessTokenSDT( context );
         aP4_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         JsonArray AV5Sessions = DataStoreUtil.Table( "sessions" );
         // An index loop is used so that the matched row can be replaced at the same position in
         // the array.
         for ( int AV6i = 0 ; AV6i < AV5Sessions.Count ; AV6i++ )
         {
            JsonNode AV7Row = AV5Sessions[AV6i];
            if ( ! (bool)AV7Row["isactive"] && ( StringUtil.StrCmp( (string)AV7Row["accesscode"], aP2_AccessCode ) == 0 ) && ( StringUtil.StrCmp( (string)AV7Row["applicationclientid"], aP1_Application.gxTpr_Clientid ) == 0 ) && ( StringUtil.StrCmp( (string)AV7Row["repository"], aP0_Repository.gxTpr_Guid ) == 0 ) )
            {
               SdtSessionSDT AV8Session = new SdtSessionSDT( context );
               AV8Session.FromJSonString( AV7Row.ToJsonString( ), null );
               AV8Session.gxTpr_Isactive = true;
               // Clearing the code while marking the session active means the same code cannot
               // match again; a second exchange gets error 20.
               AV8Session.gxTpr_Accesscode = "";
               AV5Sessions[AV6i] = JsonNode.Parse( AV8Session.ToJSonString( false, true ) );
               DataStoreUtil.Save( );
               aP3_Token = gamgetoauthaccesstoken.tokenOf( context, AV8Session );
               return;
            }
         }
         gxdomaingamerrormessages.addError( context, aP4_Errors, 20, "" );
      }
   }
}
