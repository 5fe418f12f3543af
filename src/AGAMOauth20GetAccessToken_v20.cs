/*
 * Serves an OAuth 2.0 token endpoint as a GeneXus web procedure. It reads a form-encoded POST,
 * resolves the repository and the client application, validates the grant, gets a token from the
 * security procedures and writes a JSON reply with an HTTP status. Control goes from webExecute or
 * execute into executePrivate, which calls LoadVars, then ValidClientApp and ValidGrantType only
 * while the shared error list AV18Errors is empty, then GenerateResponse and PrintResponse. The
 * steps pass data through the AV fields rather than parameters, chiefly AV22GrantType,
 * AV10Application, AV15CacheRepository and AV18Errors. A step that has already answered the
 * request sets returnInSub, and executePrivate then stops.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
using GeneXus.Http.Server;
using GeneXus.Data.NTier;
using System;
using System.Net;
using GeneXus.Http;
using GeneXus.Programs.genexussecuritycommon;
namespace GeneXus.Security.API {
   /// <summary>
   /// Each instance handles one request. initialize must run before executePrivate because it
   /// creates the request and response wrappers, the error list and the data objects that the steps
   /// read and write.
   /// </summary>
   public class agamoauth20getaccesstoken_v20 : GXWebProcedure
   {
      /// <summary>
      /// HTTP entry point. If there is no GX_SESSION_ID cookie, it sets one holding the encryption
      /// key encrypted with the server key. It then decrypts the cookie back into GXKey, so the
      /// first request and later ones get the same key. The body runs only when GxWebError is 0,
      /// and cleanup runs in either case.
      /// </summary>
      public override void webExecute( )
      {
         context.SetDefaultTheme("Modern", false);
         initialize();
         if ( String.IsNullOrEmpty(StringUtil.RTrim( context.GetCookie( "GX_SESSION_ID"))) )
         {
            gxcookieaux = context.SetCookie( "GX_SESSION_ID", Encrypt64( Encryption.Crypto.GetEncryptionKey( ), Encryption.Crypto.GetServerKey( )), "", DateTime.MinValue, "", context.GetHttpSecure( ));
         }
         GXKey = Decrypt64( context.GetCookie( "GX_SESSION_ID"), Encryption.Crypto.GetServerKey( ));
         // When no parameters have been taken yet (nGotPars is 0, its field default), the first
         // web parameter is read and the JavaScript output setting is captured.
         if ( nGotPars == 0 )
         {
            entryPointCalled = false;
            gxfirstwebparm = GetNextPar( );
            toggleJsOutput = isJsOutputEnabled( );
         }
         if ( GxWebError == 0 )
         {
            executePrivate();
         }
         cleanup();
      }

      /// <summary>
      /// Standalone construction creates its own context and loads the data stores. IsMain true
      /// makes cleanup close the connections this instance opened.
      /// </summary>
      public agamoauth20getaccesstoken_v20( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         IsMain = true;
         context.SetDefaultTheme("Modern", false);
      }

      /// <summary>
      /// Used when called from other procedures. It shares the caller's context, and IsMain false
      /// leaves closing connections to the caller.
      /// </summary>
      public agamoauth20getaccesstoken_v20( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /// <summary>
      /// Synchronous run on this instance. initialize recreates the error list, request, response
      /// and data objects first, so a reused instance starts with an empty error list.
      /// </summary>
      public void execute( )
      {
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Runs the procedure on a fresh instance whose context copies this one's submit settings, so
      /// the submitted work does not share this instance's fields. Submit is given
      /// executePrivateCatch with the new object as its state.
      /// </summary>
      public void executeSubmit( )
      {
         agamoauth20getaccesstoken_v20 objagamoauth20getaccesstoken_v20;
         objagamoauth20getaccesstoken_v20 = new agamoauth20getaccesstoken_v20();
         objagamoauth20getaccesstoken_v20.context.SetSubmitInitialConfig(context);
         objagamoauth20getaccesstoken_v20.initialize();
         Submit( executePrivateCatch,objagamoauth20getaccesstoken_v20);
      }

      /// <summary>
      /// Wrapper for submitted work: an exception from executePrivate is written to the event log
      /// and then rethrown unchanged, so it still propagates.
      /// </summary>
      void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((agamoauth20getaccesstoken_v20)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "GeneXus 18 U2 - Trunk", e);
            throw;
         }
      }

      /// <summary>
      /// Drives the request. A failure in LoadVars skips both validations, and a client secret
      /// mismatch skips ValidGrantType. GenerateResponse and PrintResponse still run, so a failing
      /// request still gets a status and a body. Example: an unknown grant_type leaves one error,
      /// validation is skipped, and GenerateResponse answers 400.
      /// </summary>
      void executePrivate( )
      {
         LoadVars ();
         // returnInSub true means LoadVars already wrote the reply, or for OPTIONS deliberately
         // wrote none. Continuing would print a second response.
         if ( returnInSub )
         {
            cleanup();
            return;
         }
         if ( AV18Errors.Count == 0 )
         {
            ValidClientApp ();
            if ( returnInSub )
            {
               cleanup();
               return;
            }
            if ( AV18Errors.Count == 0 )
            {
               ValidGrantType ();
               if ( returnInSub )
               {
                  cleanup();
                  return;
               }
            }
         }
         GenerateResponse ();
         if ( returnInSub )
         {
            cleanup();
            return;
         }
         PrintResponse ();
         if ( returnInSub )
         {
            cleanup();
            return;
         }
         // Applies a redirect location set during processing and then clears wjLoc.
         if ( context.WillRedirect( ) )
         {
            context.Redirect( context.wjLoc );
            context.wjLoc = "";
         }
         cleanup();
      }

      /// <summary>
      /// Reads and normalises the request into the shared fields and, for grant types other than
      /// client_credentials, loads the client application. Most problems are gathered in AV18Errors
      /// for GenerateResponse to answer. Repository failures are answered here at once.
      /// </summary>
      protected void LoadVars( )
      {
         returnInSub = false;
         AV8AccessCode = "";
         // Only POST carries a token request. OPTIONS gets an empty reply, and any other method
         // gets an error.
         if ( StringUtil.StrCmp(AV24HttpRequest.Method, "POST") == 0 )
         {
            AV16ContentType = AV24HttpRequest.GetHeader("Content-Type");
            // The comparison is exact, so a header such as application/x-www-form-urlencoded;
            // charset=UTF-8 is rejected as well. The early return leaves AV22GrantType empty, so
            // GenerateResponse falls into its default branch and answers 400.
            if ( StringUtil.StrCmp(AV16ContentType, "application/x-www-form-urlencoded") != 0 )
            {
               AV17Error = new SdtErrorSDT(context);
               AV17Error.gxTpr_Code = 60;
               AV17Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code), "ContentType", "", "", "", "", "", "", "", "");
               AV18Errors.Add(AV17Error, 0);
               return;
            }
            AV11ApplicationCliId = AV24HttpRequest.GetValue("client_id");
            AV23GUIDRepository = AV24HttpRequest.GetValue("repository");
            AV22GrantType = AV24HttpRequest.GetValue("grant_type");
            // Grant type is matched without case and surrounding blanks: " Password " becomes
            // "password".
            AV22GrantType = StringUtil.Trim( StringUtil.Lower( AV22GrantType));
            // Passes the repository GUID by ref, so the procedure may change it. It replaces
            // AV18Errors with its own list through the out parameter.
            new gamgetrepositoryandsetconnection(context ).execute(  false, ref  AV23GUIDRepository, out  AV15CacheRepository, out  AV18Errors) ;
            // Tracing writes diagnostic status messages. Secrets are printed as asterisks here and
            // below, while ids, scope and the response appear in plain text.
            if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
            {
               context.StatusMessage( "GAMTrace-==+++GAMOauth20GetAccessToken_v20 ====== START ---" );
               context.StatusMessage( "GAMTrace-&Repository:" + AV23GUIDRepository );
               context.StatusMessage( "GAMTrace-&CacheRepository:" + AV15CacheRepository.ToJSonString(false, true) );
               context.StatusMessage( "GAMTrace-&GrantType:" + AV22GrantType );
               context.StatusMessage( "GAMTrace-&ApplicationCliId:" + AV11ApplicationCliId );
            }
            if ( AV18Errors.Count == 0 )
            {
               // Checks the repository's OAuth setting only when the repository loaded without
               // errors; the literal 3 is passed as given.
               new gamvalidrepositoryoauthprotocolenable(context ).execute(  AV15CacheRepository,  3, out  AV18Errors) ;
            }
            // Repository problems are answered at once with 401 and the first error as JSON.
            // returnInSub tells executePrivate that the reply is complete.
            if ( AV18Errors.Count > 0 )
            {
               AV39StatusCode = 401;
               AV41StringResponse = AV18Errors.Item(1).ToJSonString(false, true);
               PrintResponse ();
               if (returnInSub) return;
               context.nUserReturn = 1;
               if ( context.WillRedirect( ) )
               {
                  context.Redirect( context.wjLoc );
                  context.wjLoc = "";
               }
               returnInSub = true;
               return;
            }
            // client_credentials takes its client id from the Authorization header later, so only
            // the other grants look up the application by the form's client_id. An empty client_id
            // is logged but still passed to the lookup, and errors from the lookup skip the grant
            // branches below.
            if ( StringUtil.StrCmp(AV22GrantType, "client_credentials") != 0 )
            {
               if ( String.IsNullOrEmpty(StringUtil.RTrim( AV11ApplicationCliId)) )
               {
                  new gamgenerategenerallog(context ).execute(  AV60Pgmname, context.GetMessage( " access_token service read client_id empty.", "")) ;
               }
               // The lookup overwrites AV18Errors through its out parameter.
               new gamgetapplicationbyclientid(context).execute( AV15CacheRepository, AV11ApplicationCliId, out  AV10Application, out  AV18Errors) ;
            }
            // An empty grant_type together with a client id means the parameters may arrive packed
            // in the "key" value. Decoding it against the application fills the grant type,
            // secret, scope, user data, code, redirect URI and refresh token, and replaces
            // AV18Errors.
            if ( ( AV18Errors.Count == 0 ) && ! String.IsNullOrEmpty(StringUtil.RTrim( AV11ApplicationCliId)) && String.IsNullOrEmpty(StringUtil.RTrim( AV22GrantType)) )
            {
               AV29KeyParameters = AV24HttpRequest.GetValue("key");
               if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV29KeyParameters)) )
               {
                  // Marks the fields as already filled, so the grant branches below do not read
                  // them again from the form.
                  AV26isEncryptedParameters = true;
                  if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
                  {
                     context.StatusMessage( "GAMTrace-&KeyParameters:" + "********" );
                  }
                  new gamgetaccesstokenkeyparameters(context ).execute(  AV15CacheRepository,  AV10Application,  AV29KeyParameters, out  AV22GrantType, out  AV12ApplicationCliSecret, out  AV36Scope, out  AV46UserName, out  AV47UserPassword, out  AV44UserAutTypeName, out  AV48InitialProperties, out  AV35RequestTokenType, out  AV9AdditionalParameters, out  AV8AccessCode, out  AV32RedirectURL, out  AV34RefreshToken, out  AV18Errors) ;
               }
            }
            if ( AV18Errors.Count == 0 )
            {
               // Each grant branch reads its own form fields only when they were not decoded from
               // "key". In the decoded case use_2fa, otp_step and repository_ssorest are not among
               // the decoder's outputs and keep their initialised empty values.
               if ( StringUtil.StrCmp(AV22GrantType, "password") == 0 )
               {
                  if ( ! AV26isEncryptedParameters )
                  {
                     AV12ApplicationCliSecret = AV24HttpRequest.GetValue("client_secret");
                     AV36Scope = AV24HttpRequest.GetValue("scope");
                     AV46UserName = AV24HttpRequest.GetValue("username");
                     AV47UserPassword = AV24HttpRequest.GetValue("password");
                     AV44UserAutTypeName = AV24HttpRequest.GetValue("authentication_type_name");
                     AV53VarUseTwoFactorAuth = AV24HttpRequest.GetValue("use_2fa");
                     AV54VarOTPStep = AV24HttpRequest.GetValue("otp_step");
                     AV48InitialProperties = AV24HttpRequest.GetValue("initial_properties");
                     AV35RequestTokenType = AV24HttpRequest.GetValue("request_token_type");
                     AV9AdditionalParameters = AV24HttpRequest.GetValue("additional_parameters");
                     AV49RepositorySSORest = AV24HttpRequest.GetValue("repository_ssorest");
                  }
                  // additional_parameters is JSON for the authentication input. A value sent in
                  // the request takes precedence field by field. When the request lacks it, the
                  // JSON value is copied back, so both places hold the same repository and
                  // authentication type name.
                  AV21GAMOauthAuthentication_in.FromJSonString(AV9AdditionalParameters, null);
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV23GUIDRepository)) )
                  {
                     AV21GAMOauthAuthentication_in.gxTpr_Repository = AV23GUIDRepository;
                  }
                  else
                  {
                     AV23GUIDRepository = AV21GAMOauthAuthentication_in.gxTpr_Repository;
                  }
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV44UserAutTypeName)) )
                  {
                     AV21GAMOauthAuthentication_in.gxTpr_Authenticationtypename = AV44UserAutTypeName;
                  }
                  else
                  {
                     AV44UserAutTypeName = AV21GAMOauthAuthentication_in.gxTpr_Authenticationtypename;
                  }
                  // use_2fa accepts "true" or "1" in any case and with blanks: " TRUE " gives true
                  // and "yes" gives false. The input object is updated only when the field was
                  // sent, so a missing use_2fa keeps whatever additional_parameters supplied.
                  if ( String.IsNullOrEmpty(StringUtil.RTrim( AV53VarUseTwoFactorAuth)) )
                  {
                     AV51UseTwoFactorAuthentication = false;
                  }
                  else
                  {
                     if ( ( StringUtil.StrCmp(StringUtil.Trim( StringUtil.Lower( AV53VarUseTwoFactorAuth)), "true") == 0 ) || ( StringUtil.StrCmp(StringUtil.Trim( StringUtil.Lower( AV53VarUseTwoFactorAuth)), "1") == 0 ) )
                     {
                        AV51UseTwoFactorAuthentication = true;
                     }
                     else
                     {
                        AV51UseTwoFactorAuthentication = false;
                     }
                     AV21GAMOauthAuthentication_in.gxTpr_Usetwofactorauthentication = AV51UseTwoFactorAuthentication;
                  }
                  // otp_step is parsed as a number with "." as separator and narrowed to short, so
                  // "2" gives 2. As with use_2fa, a missing value leaves the JSON's setting in
                  // place.
                  if ( String.IsNullOrEmpty(StringUtil.RTrim( AV54VarOTPStep)) )
                  {
                     AV52OTPStep = 0;
                  }
                  else
                  {
                     AV52OTPStep = (short)(NumberUtil.Val( AV54VarOTPStep, "."));
                     AV21GAMOauthAuthentication_in.gxTpr_Otpstep = AV52OTPStep;
                  }
                  // initial_properties JSON is loaded into the properties collection of the
                  // authentication input.
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV48InitialProperties)) )
                  {
                     AV21GAMOauthAuthentication_in.gxTpr_Properties.FromJSonString(AV48InitialProperties, null);
                  }
                  // request_token_type selects the session type passed to the token call. "oauth"
                  // or empty gives 3, "web" gives 1, and anything else adds an error, which skips
                  // ValidGrantType.
                  AV35RequestTokenType = StringUtil.Trim( StringUtil.Lower( AV35RequestTokenType));
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV35RequestTokenType)) )
                  {
                     if ( StringUtil.StrCmp(AV35RequestTokenType, "oauth") == 0 )
                     {
                        AV38SesType = 3;
                     }
                     else if ( StringUtil.StrCmp(AV35RequestTokenType, "web") == 0 )
                     {
                        AV38SesType = 1;
                     }
                     else
                     {
                        AV17Error = new SdtErrorSDT(context);
                        AV17Error.gxTpr_Code = 15;
                        AV17Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code), "", "", "", "", "", "", "", "", "");
                        AV18Errors.Add(AV17Error, 0);
                     }
                  }
                  else
                  {
                     AV38SesType = 3;
                  }
                  // The SSO REST repository defaults to the resolved repository GUID.
                  if ( String.IsNullOrEmpty(StringUtil.RTrim( AV49RepositorySSORest)) )
                  {
                     AV49RepositorySSORest = AV23GUIDRepository;
                  }
                  // The scope is expanded first and then checked against the application for
                  // "v20". The check may rewrite the scope through ref. Its errors are appended
                  // rather than replacing the list, so earlier errors remain.
                  new gamexpandscopefullcontrol(context ).execute(  AV15CacheRepository,  AV10Application,  "v20",  AV36Scope, out  AV36Scope) ;
                  new gamapplicationvalidscopes(context ).execute(  AV15CacheRepository,  AV10Application,  "v20", ref  AV36Scope, out  AV19GAMApplicationValidScopes_SDT, out  AV58ScopeErrors) ;
                  AV18Errors.AddRange(AV58ScopeErrors);
                  if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
                  {
                     context.StatusMessage( "GAMTrace-&ApplicationCliSecret:" + "********" );
                     context.StatusMessage( "GAMTrace-&Scope:" + AV36Scope );
                     context.StatusMessage( "GAMTrace-&UserAutTypeName:" + AV44UserAutTypeName );
                     context.StatusMessage( "GAMTrace-&InitialProperties:" + AV48InitialProperties );
                     context.StatusMessage( "GAMTrace-&RequestTokenType:" + AV35RequestTokenType );
                     context.StatusMessage( "GAMTrace-&GAMOauthAuthentication_in:" + AV21GAMOauthAuthentication_in.ToJSonString(false, true) );
                     context.StatusMessage( "GAMTrace-&RepositorySSORest:" + AV49RepositorySSORest );
                  }
               }
               else if ( StringUtil.StrCmp(AV22GrantType, "authorization_code") == 0 )
               {
                  // Only collects the secret, code and redirect URI. ValidClientApp checks the
                  // secret and ValidGrantType checks the code.
                  if ( ! AV26isEncryptedParameters )
                  {
                     AV12ApplicationCliSecret = AV24HttpRequest.GetValue("client_secret");
                     AV8AccessCode = AV24HttpRequest.GetValue("code");
                     AV32RedirectURL = AV24HttpRequest.GetValue("redirect_uri");
                  }
                  if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
                  {
                     context.StatusMessage( "GAMTrace-&ApplicationCliSecret:" + "********" );
                     context.StatusMessage( "GAMTrace-&RedirectURL:" + AV32RedirectURL );
                     context.StatusMessage( "GAMTrace-&AccessCode:" + "********" );
                  }
               }
               else if ( StringUtil.StrCmp(AV22GrantType, "refresh_token") == 0 )
               {
                  // ValidClientApp checks the secret and ValidGrantType checks the refresh token.
                  if ( ! AV26isEncryptedParameters )
                  {
                     AV34RefreshToken = AV24HttpRequest.GetValue("refresh_token");
                     AV12ApplicationCliSecret = AV24HttpRequest.GetValue("client_secret");
                  }
                  if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
                  {
                     context.StatusMessage( "GAMTrace-&ApplicationCliSecret:" + "********" );
                     context.StatusMessage( "GAMTrace-&RefreshToken:" + "********" );
                  }
               }
               else if ( StringUtil.StrCmp(AV22GrantType, "client_credentials") == 0 )
               {
                  // client_credentials authenticates by HTTP Basic: the header is split into the
                  // client id and the secret, which is kept in AV47UserPassword. A missing Basic
                  // header, a missing scope, or a scope that gamstsvalidscopes rejects sets status
                  // 400 with "invalid_request".
                  AV13Authorization = AV24HttpRequest.GetHeader("Authorization");
                  if ( StringUtil.StartsWith( AV13Authorization, "Basic ") )
                  {
                     new gamstsparsebasicheader(context ).execute(  AV13Authorization, out  AV11ApplicationCliId, out  AV47UserPassword) ;
                     AV36Scope = AV24HttpRequest.GetValue("scope");
                     if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV36Scope)) )
                     {
                        if ( ! new gamstsvalidscopes(context).executeUdp(  AV36Scope) )
                        {
                           AV39StatusCode = 400;
                           AV40StatusDsc = "invalid_request";
                        }
                     }
                     else
                     {
                        AV39StatusCode = 400;
                        AV40StatusDsc = "invalid_request";
                     }
                  }
                  else
                  {
                     AV39StatusCode = 400;
                     AV40StatusDsc = "invalid_request";
                  }
                  // The application is looked up only when the request shape passed. A failed
                  // lookup becomes 401 "invalid_client", and its errors in AV18Errors stop the
                  // later validation steps.
                  if ( AV39StatusCode == 0 )
                  {
                     new gamgetapplicationbyclientid(context).execute( AV15CacheRepository, AV11ApplicationCliId, out  AV10Application, out  AV18Errors) ;
                     if ( AV18Errors.Count > 0 )
                     {
                        AV39StatusCode = 401;
                        AV40StatusDsc = "invalid_client";
                     }
                  }
                  if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
                  {
                     context.StatusMessage( "GAMTrace-&Scope:" + AV36Scope );
                     context.StatusMessage( "GAMTrace-&ApplicationCliId:" + AV11ApplicationCliId );
                  }
               }
               else
               {
                  // An unrecognised grant type adds an error and returns, and GenerateResponse
                  // then answers 400. This includes an empty grant type that was not filled from
                  // "key".
                  AV17Error = new SdtErrorSDT(context);
                  AV17Error.gxTpr_Code = 292;
                  AV17Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code);
                  AV18Errors.Add(AV17Error, 0);
                  return;
               }
            }
         }
         else
         {
            // OPTIONS is answered with no body and no error, and returnInSub stops executePrivate
            // before anything is printed. Other methods get an error and a 400 from
            // GenerateResponse.
            if ( StringUtil.StrCmp(AV24HttpRequest.Method, "OPTIONS") == 0 )
            {
               context.nUserReturn = 1;
               if ( context.WillRedirect( ) )
               {
                  context.Redirect( context.wjLoc );
                  context.wjLoc = "";
               }
               returnInSub = true;
               return;
            }
            AV17Error = new SdtErrorSDT(context);
            AV17Error.gxTpr_Code = 48;
            AV17Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code);
            AV18Errors.Add(AV17Error, 0);
         }
      }

      /// <summary>
      /// Checks the client secret for the three grants that send it in the form or in "key". It
      /// compares exactly with the application's stored secret and appends an error on mismatch,
      /// which makes executePrivate skip ValidGrantType. client_credentials is not checked here;
      /// its secret goes to the token call instead.
      /// </summary>
      protected void ValidClientApp( )
      {
         returnInSub = false;
         if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
         {
            context.StatusMessage( "GAMTrace-==ValidClientApp ++++++" );
            context.StatusMessage( "GAMTrace-&Application:" + AV10Application.ToJSonString(false, true) );
         }
         if ( ( StringUtil.StrCmp(AV22GrantType, "password") == 0 ) || ( StringUtil.StrCmp(AV22GrantType, "authorization_code") == 0 ) || ( StringUtil.StrCmp(AV22GrantType, "refresh_token") == 0 ) )
         {
            if ( StringUtil.StrCmp(AV10Application.gxTpr_Clientsecret, AV12ApplicationCliSecret) != 0 )
            {
               AV17Error = new SdtErrorSDT(context);
               AV17Error.gxTpr_Code = 116;
               AV17Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code);
               AV18Errors.Add(AV17Error, 0);
            }
         }
      }

      /// <summary>
      /// Gets the token from the security procedure that matches the grant type. Each call returns
      /// its results in shared fields (AV20Oauth20AccessTokenSDT, AV37Session, AV39StatusCode) and
      /// replaces AV18Errors, which GenerateResponse then reads.
      /// </summary>
      protected void ValidGrantType( )
      {
         returnInSub = false;
         if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
         {
            context.StatusMessage( "GAMTrace-==ValidGrantType ++++++" );
            context.StatusMessage( "GAMTrace-&GrantType:" + AV22GrantType );
         }
         if ( StringUtil.StrCmp(AV22GrantType, "password") == 0 )
         {
            // Validates the authentication type name against the repository. The name is passed by
            // ref and may be replaced, and the returned type goes into the request object.
            new gamvalidrepositoryauthenticationtype(context ).execute(  AV15CacheRepository,  false, out  AV57MasterAuthRepositoryGUID, ref  AV44UserAutTypeName, out  AV55AuthenticationType, out  AV56isValidAuthType) ;
            if ( AV56isValidAuthType )
            {
               AV50GAMGetOauthAccessToken_IN.gxTpr_Authenticationtype = AV55AuthenticationType.gxTpr_Type;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Username = AV46UserName;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Userpassword = AV47UserPassword;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Scope = AV36Scope;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Sessiontype = AV38SesType;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Notusewebsession = false;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Login2steps = false;
               AV50GAMGetOauthAccessToken_IN.gxTpr_Repositoryssorest = AV49RepositorySSORest;
               new gamgetoauthaccesstoken(context ).execute(  AV15CacheRepository,  AV10Application,  AV21GAMOauthAuthentication_in,  AV50GAMGetOauthAccessToken_IN, out  AV33RedirURL, out  AV31OUT_AccessCode, out  AV37Session, out  AV20Oauth20AccessTokenSDT, out  AV27isOK, out  AV18Errors) ;
            }
            else
            {
               // An authentication type that fails validation is reported with the parameter name
               // filled into the message.
               AV17Error = new SdtErrorSDT(context);
               AV17Error.gxTpr_Code = 60;
               AV17Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV17Error.gxTpr_Code), "authentication_type_name", "", "", "", "", "", "", "", "");
               AV18Errors.Add(AV17Error, 0);
            }
         }
         else if ( StringUtil.StrCmp(AV22GrantType, "authorization_code") == 0 )
         {
            new gamoauth20validaccesscodeandactivetoken(context ).execute(  AV15CacheRepository,  AV10Application,  AV8AccessCode, out  AV20Oauth20AccessTokenSDT, out  AV18Errors) ;
         }
         else if ( StringUtil.StrCmp(AV22GrantType, "refresh_token") == 0 )
         {
            new gamvalidrefreshtokenandgetnewtoken(context ).execute(  AV15CacheRepository,  AV10Application,  AV34RefreshToken, out  AV37Session, out  AV20Oauth20AccessTokenSDT, out  AV18Errors) ;
         }
         else if ( StringUtil.StrCmp(AV22GrantType, "client_credentials") == 0 )
         {
            // The secret from the Basic header is passed as the password. The call also sets the
            // HTTP status code and description that GenerateResponse uses.
            new gamstsgetaccesstoken(context ).execute(  AV15CacheRepository,  AV10Application,  AV47UserPassword,  AV36Scope, out  AV39StatusCode, out  AV40StatusDsc, out  AV37Session, out  AV18Errors) ;
         }
         if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
         {
            context.StatusMessage( "GAMTrace-UserGUID:" + AV45UserGUID );
         }
      }

      /// <summary>
      /// Chooses the status and body from AV18Errors and the grant type. On error, only the first
      /// error is serialised: 401 for password and refresh_token, 417 for authorization_code and
      /// 400 for unknown grants. client_credentials sends an error object with the description and
      /// keeps the status set earlier. On success the status is 200 and the body is the token
      /// object, or for client_credentials a Bearer token built from the session.
      /// </summary>
      protected void GenerateResponse( )
      {
         returnInSub = false;
         if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
         {
            context.StatusMessage( "GAMTrace-==GenerateResponse ++++++" );
            context.StatusMessage( "GAMTrace-&Errors:" + AV18Errors.ToJSonString(false) );
         }
         if ( AV18Errors.Count > 0 )
         {
            if ( StringUtil.StrCmp(AV22GrantType, "password") == 0 )
            {
               AV39StatusCode = 401;
               AV41StringResponse = AV18Errors.Item(1).ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "authorization_code") == 0 )
            {
               AV39StatusCode = 417;
               AV41StringResponse = AV18Errors.Item(1).ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "refresh_token") == 0 )
            {
               AV39StatusCode = 401;
               AV41StringResponse = AV18Errors.Item(1).ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "client_credentials") == 0 )
            {
               AV43STSErrorSDT.gxTpr_Error = AV40StatusDsc;
               AV41StringResponse = AV43STSErrorSDT.ToJSonString(false, true);
            }
            else
            {
               AV39StatusCode = 400;
               AV41StringResponse = AV18Errors.Item(1).ToJSonString(false, true);
            }
         }
         else
         {
            AV39StatusCode = 200;
            if ( StringUtil.StrCmp(AV22GrantType, "password") == 0 )
            {
               AV41StringResponse = AV20Oauth20AccessTokenSDT.ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "authorization_code") == 0 )
            {
               AV41StringResponse = AV20Oauth20AccessTokenSDT.ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "refresh_token") == 0 )
            {
               AV41StringResponse = AV20Oauth20AccessTokenSDT.ToJSonString(false, true);
            }
            else if ( StringUtil.StrCmp(AV22GrantType, "client_credentials") == 0 )
            {
               AV42STSAuthorizationTokenSDT.gxTpr_Access_token = AV37Session.gxTpr_Token;
               AV42STSAuthorizationTokenSDT.gxTpr_Token_type = "Bearer";
               // Policy expiry is in minutes and the response field is in seconds, so 60 becomes
               // 3600. The product is narrowed to short.
               AV42STSAuthorizationTokenSDT.gxTpr_Expires_in = (short)(AV37Session.gxTpr_Securitypolicy.gxTpr_Oauthtokenexpire*60);
               AV42STSAuthorizationTokenSDT.gxTpr_Scope = AV37Session.gxTpr_Scope;
               AV41StringResponse = AV42STSAuthorizationTokenSDT.ToJSonString(false, true);
            }
            // For grants other than client_credentials whose application has a client encryption
            // key, the trimmed JSON is encrypted with that key and sent in encoded form instead of
            // plain JSON.
            if ( ( StringUtil.StrCmp(AV22GrantType, "client_credentials") != 0 ) && ! String.IsNullOrEmpty(StringUtil.RTrim( AV10Application.gxTpr_Clientencryptionkey)) )
            {
               AV41StringResponse = Encrypt64( StringUtil.Trim( AV41StringResponse), AV10Application.gxTpr_Clientencryptionkey);
            }
         }
      }

      /// <summary>
      /// Writes the prepared status and body to the HTTP response, and a status still at 0 becomes
      /// 200. Content-Type application/json is added only for non-Ajax requests. executePrivate
      /// calls it once, and LoadVars calls it early for repository errors.
      /// </summary>
      protected void PrintResponse( )
      {
         returnInSub = false;
         if ( AV39StatusCode == 0 )
         {
            AV39StatusCode = 200;
         }
         AV25HttpResponse.Response.StatusCode = AV39StatusCode;
         if ( ! context.isAjaxRequest( ) )
         {
            AV25HttpResponse.AppendHeader(context.GetMessage( "Content-Type", ""), context.GetMessage( "application/json", ""));
         }
         AV25HttpResponse.AddString(AV41StringResponse);
         if ( AV15CacheRepository.gxTpr_Enabletracing > 0 )
         {
            context.StatusMessage( "GAMTrace-&Response:" + AV41StringResponse );
            context.StatusMessage( "GAMTrace-&Errors..:" + AV18Errors.ToJSonString(false) );
            context.StatusMessage( "GAMTrace-==-GAMOauth20GetAccessToken_v20 ====== END ---" );
         }
      }

      /// <summary>
      /// Ends the request. Connections are closed only when this instance owns its context
      /// (IsMain), then ExitApp runs.
      /// </summary>
      public override void cleanup( )
      {
         CloseOpenCursors();
         base.cleanup( );
         if ( IsMain )
         {
            context.CloseConnections();
         }
         ExitApp();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Creates the HTTP request and response wrappers, the error list and the data objects, and
      /// empties the string fields. AV60Pgmname holds the procedure name used when logging an empty
      /// client_id.
      /// </summary>
      public override void initialize( )
      {
         GXKey = "";
         gxfirstwebparm = "";
         AV18Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
         AV8AccessCode = "";
         AV24HttpRequest = new GxHttpRequest( context);
         AV16ContentType = "";
         AV17Error = new SdtErrorSDT(context);
         AV11ApplicationCliId = "";
         AV23GUIDRepository = "";
         AV22GrantType = "";
         AV15CacheRepository = new SdtCacheRepository(context);
         AV41StringResponse = "";
         AV60Pgmname = "";
         AV10Application = new SdtApplicationSDT(context);
         AV29KeyParameters = "";
         AV12ApplicationCliSecret = "";
         AV36Scope = "";
         AV46UserName = "";
         AV47UserPassword = "";
         AV44UserAutTypeName = "";
         AV48InitialProperties = "";
         AV35RequestTokenType = "";
         AV9AdditionalParameters = "";
         AV32RedirectURL = "";
         AV34RefreshToken = "";
         AV53VarUseTwoFactorAuth = "";
         AV54VarOTPStep = "";
         AV49RepositorySSORest = "";
         AV21GAMOauthAuthentication_in = new SdtGAMOauthAuthentication_in(context);
         AV19GAMApplicationValidScopes_SDT = new SdtGAMApplicationValidScopes_SDT(context);
         AV13Authorization = "";
         AV40StatusDsc = "";
         AV57MasterAuthRepositoryGUID = "";
         AV55AuthenticationType = new SdtCacheRepository_Authentication(context);
         AV50GAMGetOauthAccessToken_IN = new SdtGAMGetOauthAccessToken_IN(context);
         AV33RedirURL = "";
         AV31OUT_AccessCode = "";
         AV37Session = new SdtSessionSDT(context);
         AV20Oauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context);
         AV45UserGUID = "";
         AV43STSErrorSDT = new SdtSTSErrorSDT(context);
         AV42STSAuthorizationTokenSDT = new SdtSTSAuthorizationTokenSDT(context);
         AV25HttpResponse = new GxHttpResponse( context);
         AV60Pgmname = "AGAMOauth20GetAccessToken_v20";
         /* GeneXus formulas. */
         AV60Pgmname = "AGAMOauth20GetAccessToken_v20";
         context.Gx_err = 0;
      }

      /// <summary>
      /// HTTP status to send. 0 means not chosen yet, and PrintResponse turns it into 200.
      /// </summary>
      private short AV39StatusCode ;
      private short AV52OTPStep ;
      /// <summary>
      /// Session type for password grants, set from request_token_type to 3 or 1.
      /// </summary>
      private short AV38SesType ;
      private short gxcookieaux ;
      private short nGotPars ;
      private short GxWebError ;
      private string GXKey ;
      private string gxfirstwebparm ;
      private string AV8AccessCode ;
      private string AV16ContentType ;
      private string AV11ApplicationCliId ;
      private string AV23GUIDRepository ;
      private string AV22GrantType ;
      private string AV41StringResponse ;
      private string AV60Pgmname ;
      private string AV29KeyParameters ;
      private string AV12ApplicationCliSecret ;
      private string AV47UserPassword ;
      private string AV44UserAutTypeName ;
      private string AV48InitialProperties ;
      private string AV35RequestTokenType ;
      private string AV9AdditionalParameters ;
      private string AV34RefreshToken ;
      private string AV49RepositorySSORest ;
      private string AV13Authorization ;
      private string AV40StatusDsc ;
      private string AV57MasterAuthRepositoryGUID ;
      private string AV31OUT_AccessCode ;
      private string AV45UserGUID ;
      private bool entryPointCalled ;
      private bool toggleJsOutput ;
      /// <summary>
      /// Set by a step that has finished the reply itself. executePrivate checks it after each step
      /// and stops.
      /// </summary>
      private bool returnInSub ;
      /// <summary>
      /// True when the grant parameters were decoded from the encrypted "key" value.
      /// </summary>
      private bool AV26isEncryptedParameters ;
      private bool AV51UseTwoFactorAuthentication ;
      private bool AV56isValidAuthType ;
      private bool AV27isOK ;
      private string AV36Scope ;
      private string AV46UserName ;
      private string AV32RedirectURL ;
      private string AV53VarUseTwoFactorAuth ;
      private string AV54VarOTPStep ;
      private string AV33RedirURL ;
      private GxHttpRequest AV24HttpRequest ;
      private GxHttpResponse AV25HttpResponse ;
      /// <summary>
      /// Shared error list. Several calls replace it through out parameters, while the scope check
      /// appends to it. At most its first entry reaches the response.
      /// </summary>
      private GXBaseCollection<SdtErrorSDT> AV18Errors;
      private GXBaseCollection<SdtErrorSDT> AV58ScopeErrors;
      private SdtApplicationSDT AV10Application ;
      private SdtCacheRepository AV15CacheRepository ;
      private SdtCacheRepository_Authentication AV55AuthenticationType ;
      private SdtErrorSDT AV17Error ;
      private SdtGAMApplicationValidScopes_SDT AV19GAMApplicationValidScopes_SDT ;
      private SdtGAMGetOauthAccessToken_IN AV50GAMGetOauthAccessToken_IN ;
      private SdtGAMOauthAuthentication_in AV21GAMOauthAuthentication_in ;
      private SdtOauth20AccessTokenSDT AV20Oauth20AccessTokenSDT ;
      private SdtSessionSDT AV37Session ;
      private SdtSTSAuthorizationTokenSDT AV42STSAuthorizationTokenSDT ;
      private SdtSTSErrorSDT AV43STSErrorSDT ;
   }

}
