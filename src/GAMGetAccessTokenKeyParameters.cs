/*
 * Turns the encrypted key parameter of a token request into the grant's separate fields. The key
 * is decrypted with the application's encryption key and parsed as a URL query string, and then
 * each field is read by name. Any field that is missing comes back as an empty string.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamgetaccesstokenkeyparameters : GXProcedure
   {
      public gamgetaccesstokenkeyparameters( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* The key is the urlencoded form of the grant's fields, encrypted with the application's key. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_Key, out string aP3_GrantType, out string aP4_ClientSecret, out string aP5_Scope, out string aP6_UserName, out string aP7_UserPassword, out string aP8_AuthenticationTypeName, out string aP9_InitialProperties, out string aP10_RequestTokenType, out string aP11_AdditionalParameters, out string aP12_Code, out string aP13_RedirectURL, out string aP14_RefreshToken, out GXBaseCollection<SdtErrorSDT> aP15_Errors )
      {
         aP15_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         string AV5Decrypted = Decrypt64( aP2_Key, aP1_Application.gxTpr_Clientencryptionkey );
         // An empty decryption adds error 18 but does not stop the procedure; parsing the empty
         // string then leaves every output empty.
         if ( String.IsNullOrEmpty( AV5Decrypted ) )
         {
            gxdomaingamerrormessages.addError( context, aP15_Errors, 18, "" );
         }
         NameValueCollection AV6Parameters = HttpUtility.ParseQueryString( AV5Decrypted );
         // Names are the query-string keys. A key given twice yields both values joined by a
         // comma, so "scope=a&scope=b" gives "a,b".
         string value( string name ) => AV6Parameters[name] ?? "";
         // Only the grant type is normalized: " Password " becomes "password".
         aP3_GrantType = StringUtil.Trim( StringUtil.Lower( value( "grant_type" ) ) );
         aP4_ClientSecret = value( "client_secret" );
         aP5_Scope = value( "scope" );
         aP6_UserName = value( "username" );
         aP7_UserPassword = value( "password" );
         aP8_AuthenticationTypeName = value( "authentication_type_name" );
         aP9_InitialProperties = value( "initial_properties" );
         aP10_RequestTokenType = value( "request_token_type" );
         aP11_AdditionalParameters = value( "additional_parameters" );
         aP12_Code = value( "code" );
         aP13_RedirectURL = value( "redirect_uri" );
         aP14_RefreshToken = value( "refresh_token" );
      }
   }
}
