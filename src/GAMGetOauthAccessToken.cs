/*
 * Handles the password grant: a user matched by repository, name and password gets a new session,
 * which is stored. Without a two-step login, execute returns a token from tokenOf at once; with
 * one, it returns an access code and a redirect URL instead.
 * gamoauth20validaccesscodeandactivetoken and gamvalidrefreshtokenandgetnewtoken later rewrite the
 * same "sessions" rows and reuse tokenOf.
 */
using System;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamgetoauthaccesstoken : GXProcedure
   {
      public gamgetoauthaccesstoken( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* Signs the user in and saves a new session. With Login2steps the session waits, inactive, for its
         access code to be exchanged, and no token is returned. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, SdtGAMOauthAuthentication_in aP2_AuthenticationIn, SdtGAMGetOauthAccessToken_IN aP3_TokenIn, out string aP4_RedirURL, out string aP5_AccessCode, out SdtSessionSDT aP6_Session, out SdtOauth20AccessTokenSDT aP7_Token, out bool aP8_IsOK, out GXBaseCollection<SdtErrorSDT> aP9_Errors )
      {
         aP4_RedirURL = "";
         aP5_AccessCode = "";
         aP6_Session = new SdtSessionSDT( context );
         aP7_Token = new SdtOauth20AccessTokenSDT( context );
         aP8_IsOK = false;
         aP9_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         // Two-factor requests are refused with error 23 before any user is looked up, so no
         // session is created.
         if ( aP2_AuthenticationIn.gxTpr_Usetwofactorauthentication )
         {
            gxdomaingamerrormessages.addError( context, aP9_Errors, 23, "" );
            return;
         }
         foreach ( JsonNode AV5User in DataStoreUtil.Table( "users" ) )
         {
            // All three fields must match exactly, and the password is compared as stored. The
            // first matching user wins; if none matches, the loop ends and error 11 follows.
            if ( ( StringUtil.StrCmp( (string)AV5User["repository"], aP0_Repository.gxTpr_Guid ) == 0 ) && ( StringUtil.StrCmp( (string)AV5User["name"], aP3_TokenIn.gxTpr_Username ) == 0 ) && ( StringUtil.StrCmp( (string)AV5User["password"], aP3_TokenIn.gxTpr_Userpassword ) == 0 ) )
            {
               // Each GUID in "N" format is 32 hex digits with no hyphens; the token and the
               // refresh token are drawn separately.
               aP6_Session.gxTpr_Token = Guid.NewGuid( ).ToString( "N" );
               aP6_Session.gxTpr_Refreshtoken = Guid.NewGuid( ).ToString( "N" );
               aP6_Session.gxTpr_Isactive = ! aP3_TokenIn.gxTpr_Login2steps;
               aP6_Session.gxTpr_Type = aP3_TokenIn.gxTpr_Sessiontype;
               aP6_Session.gxTpr_Repository = aP0_Repository.gxTpr_Guid;
               aP6_Session.gxTpr_Applicationclientid = aP1_Application.gxTpr_Clientid;
               aP6_Session.gxTpr_Userguid = (string)AV5User["guid"];
               aP6_Session.gxTpr_Scope = aP3_TokenIn.gxTpr_Scope;
               aP6_Session.gxTpr_Properties = aP2_AuthenticationIn.gxTpr_Properties;
               // The repository's expiry is copied into the session, so every token later built
               // from this session uses this value even if the repository's value changes.
               aP6_Session.gxTpr_Securitypolicy.gxTpr_Oauthtokenexpire = aP0_Repository.gxTpr_Oauthtokenexpire;
               if ( aP3_TokenIn.gxTpr_Login2steps )
               {
                  aP5_AccessCode = Guid.NewGuid( ).ToString( "N" );
                  aP6_Session.gxTpr_Accesscode = aP5_AccessCode;
                  // The redirect is the callback URL followed by "?code=" and the code; on this
                  // path the token is left empty.
                  aP4_RedirURL = aP1_Application.gxTpr_Callbackurl + "?code=" + aP5_AccessCode;
               }
               else
               {
                  aP7_Token = tokenOf( context, aP6_Session );
               }
               // The session is stored on both paths, and IsOK becomes true only after the save.
               DataStoreUtil.Table( "sessions" ).Add( JsonNode.Parse( aP6_Session.ToJSonString( false, true ) ) );
               DataStoreUtil.Save( );
               aP8_IsOK = true;
               return;
            }
         }
         gxdomaingamerrormessages.addError( context, aP9_Errors, 11, "" );
      }

      /* The token that an active session hands out. */
      public static SdtOauth20AccessTokenSDT tokenOf( IGxContext context, SdtSessionSDT aP0_Session )
      {
         SdtOauth20AccessTokenSDT AV5Token = new SdtOauth20AccessTokenSDT( context );
         AV5Token.gxTpr_Access_token = aP0_Session.gxTpr_Token;
         AV5Token.gxTpr_Token_type = "Bearer";
         // Expires_in is the session's stored expiry times 60, so an expiry of 30 gives 1800.
         AV5Token.gxTpr_Expires_in = aP0_Session.gxTpr_Securitypolicy.gxTpr_Oauthtokenexpire * 60;
         AV5Token.gxTpr_Refresh_token = aP0_Session.gxTpr_Refreshtoken;
         AV5Token.gxTpr_Scope = aP0_Session.gxTpr_Scope;
         AV5Token.gxTpr_User_guid = aP0_Session.gxTpr_Userguid;
         return AV5Token;
      }
   }
}
