/*
 * Issues a token for the client-credentials grant and reports the HTTP status and OAuth error text
 * for the reply. The checks run in order, scope first and then client, and each stops at its first
 * failure. Only a request that passes both gets a session, stored in the "sessions" table.
 */
using System;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamstsgetaccesstoken : GXProcedure
   {
      public gamstsgetaccesstoken( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* Client credentials: the scope first (the endpoint skips the application when the scope is bad),
         then the application and its secret, then a new session without a user. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_ClientSecret, string aP3_Scope, out short aP4_StatusCode, out string aP5_StatusDsc, out SdtSessionSDT aP6_Session, out GXBaseCollection<SdtErrorSDT> aP7_Errors )
      {
         aP6_Session = new SdtSessionSDT( context );
         aP7_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         // A blank scope, or one that fails gamstsvalidscopes, gives 400 with error 24.
         if ( String.IsNullOrEmpty( StringUtil.RTrim( aP3_Scope ) ) || ! new gamstsvalidscopes( context ).executeUdp( aP3_Scope ) )
         {
            aP4_StatusCode = 400;
            aP5_StatusDsc = "invalid_request";
            gxdomaingamerrormessages.addError( context, aP7_Errors, 24, "" );
            return;
         }
         // An application with no client id, such as an empty one, or a secret that differs, gives
         // 401 with error 22.
         if ( String.IsNullOrEmpty( StringUtil.RTrim( aP1_Application.gxTpr_Clientid ) ) || ( StringUtil.StrCmp( aP1_Application.gxTpr_Clientsecret, aP2_ClientSecret ) != 0 ) )
         {
            aP4_StatusCode = 401;
            aP5_StatusDsc = "invalid_client";
            gxdomaingamerrormessages.addError( context, aP7_Errors, 22, "" );
            return;
         }
         // The session gets no refresh token and no user GUID. gamvalidrefreshtokenandgetnewtoken
         // rejects a blank refresh token, so this session can never be refreshed.
         aP6_Session.gxTpr_Token = Guid.NewGuid( ).ToString( "N" );
         aP6_Session.gxTpr_Isactive = true;
         aP6_Session.gxTpr_Repository = aP0_Repository.gxTpr_Guid;
         aP6_Session.gxTpr_Applicationclientid = aP1_Application.gxTpr_Clientid;
         aP6_Session.gxTpr_Scope = aP3_Scope;
         aP6_Session.gxTpr_Securitypolicy.gxTpr_Oauthtokenexpire = aP0_Repository.gxTpr_Oauthtokenexpire;
         DataStoreUtil.Table( "sessions" ).Add( JsonNode.Parse( aP6_Session.ToJSonString( false, true ) ) );
         DataStoreUtil.Save( );
         aP4_StatusCode = 200;
         aP5_StatusDsc = "";
      }
   }
}
