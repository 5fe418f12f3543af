/*
 * Exchanges a refresh token for a new token. It searches the "sessions" table for this
 * application's active session in this repository with that refresh token, then replaces both its
 * token and its refresh token. It writes the row back in place, saves, and returns a token from
 * gamgetoauthaccesstoken.tokenOf.
 */
using System;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamvalidrefreshtokenandgetnewtoken : GXProcedure
   {
      public gamvalidrefreshtokenandgetnewtoken( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* The application's active session with that refresh token gets a new token and refresh token. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_RefreshToken, out SdtSessionSDT aP3_Session, out SdtOauth20AccessTokenSDT aP4_Token, out GXBaseCollection<SdtErrorSDT> aP5_Errors )
      {
         aP3_Session = new SdtSessionSDT( context );
         aP4_Token = new SdtOauth20AccessTokenSDT( context );
         aP5_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         JsonArray AV5Sessions = DataStoreUtil.Table( "sessions" );
         for ( int AV6i = 0 ; AV6i < AV5Sessions.Count ; AV6i++ )
         {
            JsonNode AV7Row = AV5Sessions[AV6i];
            // A blank refresh token is rejected up front, so sessions stored without one, such as
            // client-credentials sessions, never match. Inactive two-step sessions must first have
            // their code exchanged.
            if ( (bool)AV7Row["isactive"] && ! String.IsNullOrEmpty( StringUtil.RTrim( aP2_RefreshToken ) ) && ( StringUtil.StrCmp( (string)AV7Row["refreshtoken"], aP2_RefreshToken ) == 0 ) && ( StringUtil.StrCmp( (string)AV7Row["applicationclientid"], aP1_Application.gxTpr_Clientid ) == 0 ) && ( StringUtil.StrCmp( (string)AV7Row["repository"], aP0_Repository.gxTpr_Guid ) == 0 ) )
            {
               aP3_Session.FromJSonString( AV7Row.ToJsonString( ), null );
               aP3_Session.gxTpr_Token = Guid.NewGuid( ).ToString( "N" );
               // The old refresh token is replaced, so it matches no session afterwards and a
               // second use gets error 21.
               aP3_Session.gxTpr_Refreshtoken = Guid.NewGuid( ).ToString( "N" );
               AV5Sessions[AV6i] = JsonNode.Parse( aP3_Session.ToJSonString( false, true ) );
               DataStoreUtil.Save( );
               // The expiry comes from the stored session, not from the repository's current
               // value.
               aP4_Token = gamgetoauthaccesstoken.tokenOf( context, aP3_Session );
               return;
            }
         }
         gxdomaingamerrormessages.addError( context, aP5_Errors, 21, "" );
      }
   }
}
