/*
 * Finds the application whose client id belongs to the given repository, reading rows of the
 * "applications" table through DataStoreUtil. The first matching row is deserialized from its JSON
 * into the returned application. With no match, error 17 names the client id and the application
 * stays empty.
 */
using System;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamgetapplicationbyclientid : GXProcedure
   {
      public gamgetapplicationbyclientid( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( SdtCacheRepository aP0_Repository, string aP1_ClientId, out SdtApplicationSDT aP2_Application, out GXBaseCollection<SdtErrorSDT> aP3_Errors )
      {
         aP2_Application = new SdtApplicationSDT( context );
         aP3_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         foreach ( JsonNode AV5Row in DataStoreUtil.Table( "applications" ) )
         {
            // A blank client id never matches, so it always ends in error 17.
            if ( ! String.IsNullOrEmpty( StringUtil.RTrim( aP1_ClientId ) ) && ( StringUtil.StrCmp( (string)AV5Row["clientid"], aP1_ClientId ) == 0 ) && ( StringUtil.StrCmp( (string)AV5Row["repository"], aP0_Repository.gxTpr_Guid ) == 0 ) )
            {
               aP2_Application.FromJSonString( AV5Row.ToJsonString( ), null );
               return;
            }
         }
         gxdomaingamerrormessages.addError( context, aP3_Errors, 17, aP1_ClientId );
      }
   }
}
