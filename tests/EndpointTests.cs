/*
 * Runs the endpoint agamoauth20getaccesstoken_v20 end to end over real HTTP. A static initializer
 * picks a free loopback port and starts the in-process server there, and each test sends requests
 * through one shared HttpClient, reading back the status and the body text. Refusals are checked
 * by the numeric "code" in their JSON body. Token answers are checked field by field and, in some
 * tests, against the session written to repository.json beside the test binary. All tests share
 * that file and the store loaded once per process, so data one test writes, such as sessions or
 * the tracing flag, is visible to the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Encryption;
using GeneXus.Http;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
using Xunit;
using Answer = (System.Net.HttpStatusCode Status, string Body);

/* Every test goes through the web server in this process, against the seed data file. */
public class EndpointTests
{
   /// <summary>
   /// The user_guid that the tests expect for user admin after any successful user login.
   /// </summary>
   const string UserGuid = "cf385dd2-2127-41ef-849e-52c6d86d395e";
   /// <summary>
   /// The key that the key-grant tests use to encrypt the request and decrypt the answer with
   /// Crypto; for those tests to pass, the endpoint must use the same key for keyclient.
   /// </summary>
   const string EncryptionKey = "302CB7389A795B77C149D009F2B259A8";
   /// <summary>
   /// A valid password grant for client webclient; other tests build failing forms by replacing one
   /// part of it, for example admin123 with wrong, so editing these values changes what those tests
   /// exercise.
   /// </summary>
   const string PasswordForm = "grant_type=password&client_id=webclient&client_secret=webclient-secret&username=admin&password=admin123";
   static readonly string Url = StartServer( );
   static readonly HttpClient Client = new HttpClient( );

   /// <summary>
   /// Binds a TcpListener to port 0 so the system assigns a free port, reads that port, releases
   /// it, and starts the server on it; the returned URL is the only path the server answers with
   /// something other than 404.
   /// </summary>
   static string StartServer( )
   {
      TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
      probe.Start( );
      int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
      probe.Stop( );
      GxWebServer.Start( port );
      return "http://127.0.0.1:" + port + "/agamoauth20getaccesstoken_v20";
   }

   /// <summary>
   /// The body is always sent as UTF-8 bytes with the given content type, even for GET and OPTIONS;
   /// basic, when given, is "id:secret" and is sent base64-encoded as a Basic Authorization header;
   /// the call blocks on .Result so the tests stay synchronous.
   /// </summary>
   static Answer Send( HttpMethod method, string form, string contentType = "application/x-www-form-urlencoded", string basic = null )
   {
      HttpRequestMessage request = new HttpRequestMessage( method, Url ) { Content = new ByteArrayContent( Encoding.UTF8.GetBytes( form ) ) };
      request.Content.Headers.ContentType = new MediaTypeHeaderValue( contentType );
      if ( basic != null )
      {
         request.Headers.Authorization = new AuthenticationHeaderValue( "Basic", Convert.ToBase64String( Encoding.UTF8.GetBytes( basic ) ) );
      }
      HttpResponseMessage response = Client.Send( request );
      return ( response.StatusCode, response.Content.ReadAsStringAsync( ).Result );
   }

   static Answer Post( string form, string basic = null ) => Send( HttpMethod.Post, form, basic: basic );

   /// <summary>
   /// The body must be JSON with an integer "code"; for example, AssertError(answer, BadRequest,
   /// 48) passes only for status 400 with code 48 in the body.
   /// </summary>
   static void AssertError( Answer answer, HttpStatusCode status, int code )
   {
      Assert.Equal( status, answer.Status );
      Assert.Equal( code, (int)JsonNode.Parse( answer.Body )["code"] );
   }

   static JsonNode Token( Answer answer )
   {
      Assert.Equal( HttpStatusCode.OK, answer.Status );
      return JsonNode.Parse( answer.Body );
   }

   /// <summary>
   /// Reads the file on disk, not the in-memory store, so a match proves that the session was
   /// saved; Single throws when no session, or more than one, holds the token.
   /// </summary>
   static JsonNode SavedSession( string token ) =>
      JsonNode.Parse( File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "repository.json" ) ) )["sessions"].AsArray( ).Single( s => (string)s["token"] == token );

   [Fact]
   public void RequestChecksAnswerWithTheirErrors( )
   {
      // OPTIONS gets an empty 200, GET is refused with 48, a JSON body with 60 and a message
      // naming ContentType, an unknown repository with 401 and code 1, and an unknown grant_type
      // with 292.
      Assert.Equal( (HttpStatusCode.OK, ""), Send( HttpMethod.Options, "" ) );
      AssertError( Send( HttpMethod.Get, "" ), HttpStatusCode.BadRequest, 48 );
      Answer json = Send( HttpMethod.Post, "{}", "application/json" );
      AssertError( json, HttpStatusCode.BadRequest, 60 );
      Assert.Contains( "ContentType", json.Body );
      AssertError( Post( "repository=nosuch" ), HttpStatusCode.Unauthorized, 1 );
      AssertError( Post( "grant_type=nosuch&client_id=webclient" ), HttpStatusCode.BadRequest, 292 );
   }

   [Fact]
   public void TracingPrintsTheEndpointsLines( )
   {
      // Loads the store here first so that Table reaches the same in-memory document the endpoint
      // will read; the finally restores both the console and the flag, because later tests share
      // that document.
      DataStoreUtil.LoadDataStores( new GxContext( ) );
      TextWriter console = Console.Out;
      StringWriter output = new StringWriter( );
      DataStoreUtil.Table( "repositories" )[0]["enabletracing"] = 1;
      Console.SetOut( output );
      try
      {
         Post( PasswordForm );
      }
      finally
      {
         Console.SetOut( console );
         DataStoreUtil.Table( "repositories" )[0]["enabletracing"] = 0;
      }
      // These lines are what the endpoint writes to the console while tracing is on; they are
      // captured only because Console.Out was redirected before the request.
      Assert.Contains( "GAMTrace-==+++GAMOauth20GetAccessToken_v20 ====== START ---", output.ToString( ) );
      Assert.Contains( "GAMTrace-==-GAMOauth20GetAccessToken_v20 ====== END ---", output.ToString( ) );
   }

   [Fact]
   public void PasswordGrantHandsOutATokenAndSavesTheSession( )
   {
      // initial_properties is a URL-escaped JSON array of id/value pairs; the test expects the
      // first pair to appear in the saved session's properties.
      JsonNode token = Token( Post( PasswordForm + "&scope=gam_user_data&initial_properties=" + Uri.EscapeDataString( "[{\"id\":\"device\",\"value\":\"tests\"}]" ) ) );
      Assert.Equal( "Bearer", (string)token["token_type"] );
      Assert.Equal( 3600, (int)token["expires_in"] );
      Assert.Equal( "gam_user_data", (string)token["scope"] );
      Assert.Equal( UserGuid, (string)token["user_guid"] );
      JsonNode session = SavedSession( (string)token["access_token"] );
      Assert.Equal( (string)token["refresh_token"], (string)session["refreshtoken"] );
      Assert.Equal( "device", (string)session["properties"][0]["id"] );
   }

   [Fact]
   public void PasswordGrantRules( )
   {
      // The scope fullcontrol is answered with the two scopes gam_user_data and gam_user_roles,
      // while a list that contains an unknown scope is refused with 401 and code 19.
      Assert.Equal( "gam_user_data gam_user_roles", (string)Token( Post( PasswordForm + "&scope=fullcontrol" ) )["scope"] );
      AssertError( Post( PasswordForm + "&scope=gam_user_data%20other" ), HttpStatusCode.Unauthorized, 19 );
      // Each refusal below changes one field of an otherwise valid form, so each code belongs to
      // that field: client secret 116, password 11, empty client_id 17, two-factor request 23,
      // unknown authentication type 60.
      AssertError( Post( PasswordForm.Replace( "webclient-secret", "wrong" ) ), HttpStatusCode.Unauthorized, 116 );
      AssertError( Post( PasswordForm.Replace( "admin123", "wrong" ) ), HttpStatusCode.Unauthorized, 11 );
      AssertError( Post( PasswordForm.Replace( "client_id=webclient", "client_id=" ) ), HttpStatusCode.Unauthorized, 17 );
      AssertError( Post( PasswordForm + "&use_2fa=true" ), HttpStatusCode.Unauthorized, 23 );
      AssertError( Post( PasswordForm + "&authentication_type_name=nosuch" ), HttpStatusCode.Unauthorized, 60 );
   }

   [Fact]
   public void AuthorizationCodeIsExchangedOnce( )
   {
      // Calls the procedures directly to obtain a code without HTTP: it loads the store, takes the
      // repository and the webclient application, then asks for a token with Login2steps set,
      // which yields a redirect URL that carries a code.
      GxContext context = new GxContext( );
      DataStoreUtil.LoadDataStores( context );
      string repositoryGUID = "";
      new gamgetrepositoryandsetconnection( context ).execute( false, ref repositoryGUID, out SdtCacheRepository repository, out GXBaseCollection<SdtErrorSDT> errors );
      new gamgetapplicationbyclientid( context ).execute( repository, "webclient", out SdtApplicationSDT application, out errors );
      SdtGAMGetOauthAccessToken_IN tokenIn = new SdtGAMGetOauthAccessToken_IN { gxTpr_Username = "admin", gxTpr_Userpassword = "admin123", gxTpr_Login2steps = true };
      new gamgetoauthaccesstoken( context ).execute( repository, application, new SdtGAMOauthAuthentication_in( ), tokenIn, out string redirURL, out string code, out SdtSessionSDT session, out SdtOauth20AccessTokenSDT token, out bool isOK, out errors );
      Assert.Equal( "http://localhost:8080/callback?code=" + code, redirURL );
      string form = "grant_type=authorization_code&client_id=webclient&client_secret=webclient-secret&redirect_uri=http://localhost:8080/callback&code=" + code;
      Assert.Equal( UserGuid, (string)Token( Post( form ) )["user_guid"] );
      // A second exchange of the same code is answered with 417 and code 20, so each code works
      // only once.
      AssertError( Post( form ), HttpStatusCode.ExpectationFailed, 20 );
   }

   [Fact]
   public void RefreshTokenReplacesTheTokens( )
   {
      // The refusal for a wrong secret does not use up the refresh token, since the next post with
      // the same token succeeds; that success issues a new access token and a new refresh token,
      // after which the old refresh token is refused with 401 and code 21.
      JsonNode first = Token( Post( PasswordForm ) );
      string form = "grant_type=refresh_token&client_id=webclient&client_secret=webclient-secret&refresh_token=" + first["refresh_token"];
      AssertError( Post( form.Replace( "webclient-secret", "wrong" ) ), HttpStatusCode.Unauthorized, 116 );
      JsonNode second = Token( Post( form ) );
      Assert.NotEqual( (string)first["access_token"], (string)second["access_token"] );
      Assert.NotEqual( (string)first["refresh_token"], (string)second["refresh_token"] );
      AssertError( Post( form ), HttpStatusCode.Unauthorized, 21 );
   }

   [Fact]
   public void ClientCredentialsGrantHandsOutATokenWithoutUser( )
   {
      // This grant authenticates the client through the Basic header rather than form fields, and
      // the saved session has an empty userguid because no user takes part.
      JsonNode token = Token( Post( "grant_type=client_credentials&scope=api.read", "webclient:webclient-secret" ) );
      Assert.Equal( 3600, (int)token["expires_in"] );
      Assert.Equal( "api.read", (string)token["scope"] );
      Assert.Equal( "", (string)SavedSession( (string)token["access_token"] )["userguid"] );
   }

   [Fact]
   public void ClientCredentialsRefusals( )
   {
      // Refusals in this grant are bodies of the form {"error":...} rather than code JSON: a
      // missing scope, a scope containing a double quote (%22) or a client sent in the form
      // without a Basic header give invalid_request with 400, and a wrong secret or unknown client
      // gives invalid_client with 401.
      Answer invalidRequest = (HttpStatusCode.BadRequest, "{\"error\":\"invalid_request\"}");
      Assert.Equal( invalidRequest, Post( "grant_type=client_credentials", "webclient:webclient-secret" ) );
      Assert.Equal( invalidRequest, Post( "grant_type=client_credentials&scope=a%22b", "webclient:webclient-secret" ) );
      Assert.Equal( invalidRequest, Post( "grant_type=client_credentials&scope=api.read&client_id=webclient" ) );
      Answer invalidClient = (HttpStatusCode.Unauthorized, "{\"error\":\"invalid_client\"}");
      Assert.Equal( invalidClient, Post( "grant_type=client_credentials&scope=api.read", "webclient:wrong" ) );
      Assert.Equal( invalidClient, Post( "grant_type=client_credentials&scope=api.read", "nosuch:webclient-secret" ) );
   }

   [Fact]
   public void KeyGrantIsDecryptedAndItsAnswerEncrypted( )
   {
      // The whole form except client_id is encrypted and sent as key, URL-escaped because base64
      // can contain +, / and =; the answer body is itself encrypted and is decrypted with the same
      // key before it is parsed.
      string key = Crypto.Encrypt64( "grant_type=password&client_secret=keyclient-secret&username=admin&password=admin123&scope=gam_user_data", EncryptionKey );
      Answer answer = Post( "client_id=keyclient&key=" + Uri.EscapeDataString( key ) );
      Assert.Equal( HttpStatusCode.OK, answer.Status );
      Assert.Equal( UserGuid, (string)JsonNode.Parse( Crypto.Decrypt64( answer.Body, EncryptionKey ) )["user_guid"] );
   }

   [Fact]
   public void KeyThatDoesNotDecryptIsRefused( )
   {
      // A key that does not decrypt is refused with 400 and code 18.
      AssertError( Post( "client_id=keyclient&key=abc" ), HttpStatusCode.BadRequest, 18 );
   }
}
